using System;
using System.Collections;
using UnityEngine;

namespace Evrario
{
	/// <summary>
	/// Who the requests are sent for: the player id and token that the server gave when it created
	/// the player, kept in PlayerPrefs so that later starts reuse them.
	/// </summary>
	public class AuthDetails
	{
		private const string PLAYER_ID_KEY = "auth_player_id";
		private const string TOKEN_KEY = "auth_token";
		private const string GAME_ID_KEY = "auth_game_id";

		public string authPlayerId;
		public string authToken;
		public string authGameId;

		private readonly Action m_onNewAuth;

		/// <param name="onNewAuth">Runs when a new auth arrives, before it is saved.</param>
		public AuthDetails(Action onNewAuth)
		{
			m_onNewAuth = onNewAuth;
			authPlayerId = PlayerPrefs.GetString(PLAYER_ID_KEY, null);
			authToken = PlayerPrefs.GetString(TOKEN_KEY, null);
			authGameId = PlayerPrefs.GetString(GAME_ID_KEY, null);
		}

		/// <summary>
		/// Takes the auth from the answer to a player creation and saves it.
		/// </summary>
		public void SaveAuth(ResponseObjectHandler response)
		{
			Hashtable auth = (Hashtable)response.Data["auth"];
			authPlayerId = (string)auth["playerId"];
			authToken = (string)auth["token"];
			authGameId = auth["gameId"] as string;
			m_onNewAuth();

			PlayerPrefs.SetString(PLAYER_ID_KEY, authPlayerId);
			PlayerPrefs.SetString(TOKEN_KEY, authToken);
			PlayerPrefs.SetString(GAME_ID_KEY, authGameId);
			PlayerPrefs.Save();
		}
	}
}
