/// <summary>
/// Exposes a static review request that does nothing when called.
/// </summary>
public class NativeReviewRequest {
    public static void RequestReview() {
    }
}
