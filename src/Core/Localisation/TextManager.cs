using System.Collections.Generic;
using Core.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Localisation
{
    /// <summary>
    /// The game's texts by key, from Resources/Localisation/&lt;language&gt; (a JSON object of key to
    /// text). The device language is used when there is a file for it, else English. A key with no
    /// text gives the key itself.
    /// </summary>
    public static class TextManager
    {
        private const string FOLDER = "Localisation/";
        private const string DEFAULT_LANGUAGE = "en";

        private static Dictionary<string, string> s_texts;

        public static void Initialize()
        {
            string language = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
            TextAsset file = Resources.Load<TextAsset>(FOLDER + language) ?? Resources.Load<TextAsset>(FOLDER + DEFAULT_LANGUAGE);
            s_texts = file == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
        }

        public static string Get(string key)
        {
            if (s_texts == null)
            {
                Initialize();
            }
            string text;
            return key != null && s_texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
