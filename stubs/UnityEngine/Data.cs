// Stand-in for the Unity engine: PlayerPrefs (a JSON file under Application.persistentDataPath),
// JsonUtility (Newtonsoft.Json with Unity's field rules) and Resources (data from the game's
// Resources folder, prefabs registered by the host, blank placeholders for art and sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// PlayerPrefs reads its JSON file once for each persistentDataPath and writes it only on Save,
    /// which Engine.Quit calls. JsonUtility fills objects through Newtonsoft with a resolver that
    /// takes Unity-style serialized fields. Resources.Load looks at registered prefabs first, then
    /// JSON or text files, and then hands out blank assets.
    /// </summary>
    public class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;
        private static string s_path;

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_values == null || s_path != path)
                {
                    s_path = path;
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(path))
                        foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                            s_values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                                : p.Value.Type == JTokenType.Float ? p.Value.Value<float>() : p.Value.Value<string>();
                }
                return s_values;
            }
        }

        /// <summary>
        /// Forgets what is held in memory, so the file is read again (a new start of the app).
        /// </summary>
        public static void Reload() => s_values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float ? (float)v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string ? (string)v : defaultValue;

        public static void Save()
        {
            if (s_values == null) return;
            File.WriteAllText(s_path, JsonConvert.SerializeObject(s_values));
        }
    }

    public static class JsonUtility
    {
        private sealed class UnityContract : DefaultContractResolver
        {
            /// <summary>
            /// Fields holding UnityEngine.Object references are left out entirely, unlike Unity's
            /// JsonUtility, which writes them as instance IDs.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialization.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                // Unity builds a class without a parameterless constructor without running one.
                if (c.DefaultCreator == null && !objectType.IsAbstract) c.DefaultCreator = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? () => Activator.CreateInstance(objectType, true) : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object result = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    /// <summary>
    /// A blank texture: pixels are not kept (nothing renders here).
    /// </summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    /// <summary>
    /// A blank sprite.
    /// </summary>
    public sealed class Sprite : Object { }

    /// <summary>
    /// A silent clip with a length, so playing it takes time.
    /// </summary>
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, whatever its source; in Unity the length comes from
        /// the audio data.
        /// </summary>
        public float length { get; internal set; } = 1f;
    }

    public static class Resources
    {
        /// <summary>
        /// The game's data folder: "Resources" beside the program, or the setting PLINKO_RESOURCES.
        /// </summary>
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PLINKO_RESOURCES");
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "Resources") : folder;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            GameObject prefab = Engine.FindPrefab(path);
            if (prefab != null && type.IsInstanceOfType(prefab)) return prefab;
            if (prefab != null && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            string file = Path.Combine(Folder, path + ".json");
            string name = Path.GetFileName(path);
            if (type != typeof(Object) && type != typeof(TextAsset) && type.GetConstructor(Type.EmptyTypes) != null && File.Exists(file))
            {
                var so = (Object)Activator.CreateInstance(type, true);
                Serialization.InitDefaults(so);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = name;
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string candidate in new[] { file, Path.Combine(Folder, path + ".txt"), Path.Combine(Folder, path) })
                    if (File.Exists(candidate)) return new TextAsset { text = File.ReadAllText(candidate), name = name };
                return null;
            }
            // Sprites, textures and clips come back for any path, whether or not a file exists,
            // unlike Unity, which returns null for an asset it cannot find.
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            return null;
        }
    }
}
