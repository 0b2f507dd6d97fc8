// Stand-in for the Unity engine: Application, Debug, Screen, attributes and the platform enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Portrait }

    public static class Application
    {
        /// <summary>
        /// Folder for saved data: the setting PLINKO_DATA_PATH, else a folder in the user's local data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLINKO_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Plinko");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Set by the host or a test to go offline.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The last URL the game asked the device to open (no browser here).
        /// </summary>
        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static bool quiet = Environment.GetEnvironmentVariable("PLINKO_QUIET") == "1";
        public static void Log(object message) { if (!quiet) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (!quiet) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public sealed class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
