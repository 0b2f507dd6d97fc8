using Core.Utils;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Whether the player may be asked to rate the app: never again once rated, and after "not now"
	/// only when enough sessions have passed (ratingsessionsSinceNotNow). Each start is a session.
	/// </summary>
	public class RateAppManager : MonoSingleton<RateAppManager>
	{
		private const string RATED_KEY = "rate_app_rated";
		private const string SESSIONS_KEY = "rate_app_sessions";
		private const string NOT_NOW_SESSION_KEY = "rate_app_not_now_session";

		public PlinkoServerObject.GameSettings.RatingsSettings Settings { get; private set; }

		protected override void Init()
		{
			Settings = new PlinkoServerObject.GameSettings.RatingsSettings();
			PlayerPrefs.SetInt(SESSIONS_KEY, PlayerPrefs.GetInt(SESSIONS_KEY, 0) + 1);
		}

		public bool CanAskForRating()
		{
			if (PlayerPrefs.GetInt(RATED_KEY, 0) == 1)
			{
				return false;
			}
			int notNowSession = PlayerPrefs.GetInt(NOT_NOW_SESSION_KEY, -1);
			return notNowSession < 0 || PlayerPrefs.GetInt(SESSIONS_KEY, 0) - notNowSession >= Settings.ratingsessionsSinceNotNow;
		}

		public void SetRated()
		{
			PlayerPrefs.SetInt(RATED_KEY, 1);
			PlayerPrefs.Save();
		}

		public void SetNotNow()
		{
			PlayerPrefs.SetInt(NOT_NOW_SESSION_KEY, PlayerPrefs.GetInt(SESSIONS_KEY, 0));
			PlayerPrefs.Save();
		}
	}
}
