namespace Core.Utils
{
    /// <summary>
    /// A behaviour that sends server requests. The servers it owns (BaseServer) queue their requests
    /// under its request group.
    /// </summary>
    public class RequestBaseBehaviour : BaseBehaviour
    {
    }
}
