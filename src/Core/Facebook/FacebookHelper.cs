/*
 * Wraps Facebook SDK calls in plain callbacks. The logins report only success or failure, and the
 * score query and post both go through the Graph path me/scores. Every result comes back through
 * the SDK's callback, so callers should not depend on onSuccess, onFail or onDone having run when
 * the method returns.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace Core.Facebook
{
    /// <summary>
    /// The game's calls to Facebook: sign-in, and the player's score on the app's leaderboard.
    /// </summary>
    public static class FacebookHelper
    {
        private const string SCORES_QUERY = "me/scores";

        public static bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public static void LoginRead(Action onFail, Action onSuccess, List<string> permissions)
        {
            FB.LogInWithReadPermissions(permissions, result => Answer(result, onFail, onSuccess));
        }

        public static void LoginPublish(Action onFail, Action onSuccess)
        {
            FB.LogInWithPublishPermissions(new List<string> { "publish_actions" }, result => Answer(result, onFail, onSuccess));
        }

        /// <summary>
        /// Gives the raw JSON of the player's scores, or calls onNoScore when there is none.
        /// </summary>
        public static void GetMyLeaderboardScore(Action<string> onSuccess, Action onNoScore)
        {
            FB.API(SCORES_QUERY, HttpMethod.GET, result =>
            {
                // A result with an error is not parsed. A parsed answer with an empty array, such
                // as {"data":[]}, counts as no score.
                FBLeaderboardData data = string.IsNullOrEmpty(result.Error) ? UnityEngine.JsonUtility.FromJson<FBLeaderboardData>(result.RawResult) : null;
                if (data != null && data.data != null && data.data.Length > 0)
                {
                    // The raw JSON is passed on unparsed, so the caller reads the score out of it
                    // itself.
                    onSuccess(result.RawResult);
                }
                else
                {
                    onNoScore();
                }
            });
        }

        public static void PostLeaderboardScore(int score, Action onDone)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "score", score.ToString() } };
            FB.API(SCORES_QUERY, HttpMethod.POST, result =>
            {
                // onDone runs whether the post succeeded or failed, and a null onDone is allowed.
                if (onDone != null)
                {
                    onDone();
                }
            }, form);
        }

        private static void Answer(IResult result, Action onFail, Action onSuccess)
        {
            // A cancelled login has no error but still counts as a failure.
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                onSuccess();
            }
            else
            {
                onFail();
            }
        }
    }

    /// <summary>
    /// The scores answer of the leaderboard: {"data":[{"score":n}]}.
    /// </summary>
    [Serializable]
    public class FBLeaderboardData
    {
        [Serializable]
        public class Entry
        {
            public int score;
        }

        /// <summary>
        /// JsonUtility maps fields by name, so these field names must match the JSON keys.
        /// </summary>
        public Entry[] data;
    }
}
