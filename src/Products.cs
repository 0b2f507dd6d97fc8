/// <summary>
/// Overridable defaults reporting no ad-free purchase and a null product id.
/// </summary>
public class Products {

	public virtual bool HasPurchasedNoAds() {
		return false;
	}

	public virtual string GetNoAdsProduct() {
		return null;
	}
}
