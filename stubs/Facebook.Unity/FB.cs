// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in is a service that cannot be
// had here, so this is plain: it initialises, and the player is never logged in unless a test's
// own call says so.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        /// <summary>For a test's own call only: makes the player logged in (or out).</summary>
        public static void SetLoggedInForTest(bool loggedIn) => IsLoggedIn = loggedIn;
    }
}
