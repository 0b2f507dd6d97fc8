// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in is a service that cannot be
// had here, so this is plain: it initialises, and a login the game asks for succeeds (the player
// accepts the dialog) unless a test's own call makes the player turn it down. Graph calls need a
// login; with one, posted scores are kept in memory and read back.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; } = "";
    }

    public sealed class FB
    {
        private static int? s_score;
        private static bool s_refusesLogin;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        /// <summary>
        /// For a test's own call only: a new account, logged in (or out), and whether the player turns
        /// the login dialog down.
        /// </summary>
        public static void SetLoggedInForTest(bool loggedIn, bool refusesLogin = false)
        {
            s_score = null;
            IsLoggedIn = loggedIn;
            s_refusesLogin = refusesLogin;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => Login(callback);

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => Login(callback);

        private static void Login(FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn |= !s_refusesLogin;
            if (callback != null) callback(IsLoggedIn ? new Result() : new Result { Cancelled = true });
        }

        /// <summary>
        /// "me/scores": GET gives {"data":[{"score":n}]} (empty before a post), POST keeps formData["score"].
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            if (!IsLoggedIn)
            {
                if (callback != null) callback(new Result { Error = "Not logged in" });
                return;
            }
            if (method == HttpMethod.POST && formData != null && formData.TryGetValue("score", out string score)) s_score = int.Parse(score);
            var data = new List<object>();
            if (s_score.HasValue) data.Add(new { score = s_score.Value });
            if (callback != null) callback(new Result { RawResult = JsonConvert.SerializeObject(new { data }) });
        }
    }
}
