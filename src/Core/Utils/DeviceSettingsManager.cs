using System;
using System.Globalization;

namespace Core.Utils
{
    /// <summary>
    /// What the game knows of the device: its language, and the country the network reports.
    /// </summary>
    public class DeviceSettings
    {
        public static event Action<string> RecievedCountryCodeNetwork;

        /// <summary>
        /// The system language as a two-letter code, for example "en".
        /// </summary>
        public string GetLanguageCode()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Tells the listeners the country code that the network reported.
        /// </summary>
        public void SetCountryCodeNetwork(string code)
        {
            if (RecievedCountryCodeNetwork != null)
            {
                RecievedCountryCodeNetwork(code);
            }
        }
    }

    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        public DeviceSettings Settings { get; private set; }

        protected override void Init()
        {
            Settings = new DeviceSettings();
        }
    }
}
