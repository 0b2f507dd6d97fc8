using Core.Debugging;
using Core.Utils;

namespace Core.Analytics
{
    /// <summary>
    /// The game's wrapper over the AppsFlyer attribution SDK. The SDK is a service that cannot be had
    /// here, so its part is plain: purchases are only logged.
    /// </summary>
    public class AppsFlyerSetup : MonoSingleton<AppsFlyerSetup>
    {
        protected override void Init()
        {
            Debugger.Log("AppsFlyer started", (int)SharedSystems.Systems.APPS_FLYER);
        }

        public void ProductPurchased(decimal price, string currencyCode, string name)
        {
            Debugger.Log("AppsFlyer purchase: " + name + " " + price + " " + currencyCode, (int)SharedSystems.Systems.APPS_FLYER);
        }
    }
}
