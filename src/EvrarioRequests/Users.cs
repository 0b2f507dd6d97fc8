using System;
using System.Collections;
using Evrario;
using EvrarioObjects;

namespace EvrarioRequests
{
	/// <summary>
	/// Requests about players: create one, get some, update the current one.
	/// </summary>
	public static class Users
	{
		public class UsersOptions : BaseOptions
		{
			private readonly string[] m_playerIds;

			public UsersOptions(string[] playerIds)
			{
				m_playerIds = playerIds;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["ids"] = m_playerIds;
			}
		}

		/// <summary>
		/// The fields to change on the current player; null leaves a field as it is.
		/// </summary>
		public class UpdateOptions : BaseOptions
		{
			private readonly Hashtable m_fields = new Hashtable();

			public UpdateOptions(string countryCode, string name, string email, string facebookId, string avatarUrl, string notificationToken)
			{
				Add("country_code", countryCode);
				Add("name", name);
				Add("email", email);
				Add("facebook_id", facebookId);
				Add("avatar_url", avatarUrl);
				Add("notification_token", notificationToken);
			}

			private void Add(string key, string value)
			{
				if (value != null)
				{
					m_fields[key] = value;
				}
			}

			public override void UpdateArgs(Hashtable args)
			{
				foreach (DictionaryEntry field in m_fields)
				{
					args[field.Key] = field.Value;
				}
			}
		}

		public class UpdatePlayerAcquisitionDataOptions : BaseOptions
		{
			private readonly string m_playerId;
			private readonly Player.Acquisition m_acquisition;

			public UpdatePlayerAcquisitionDataOptions(string playerId, Player.Acquisition acquisition)
			{
				m_playerId = playerId;
				m_acquisition = acquisition;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["player_id"] = m_playerId;
				args["acquisition"] = new Hashtable { { "campaign", m_acquisition.campaign } };
			}
		}

		/// <summary>
		/// Creates a player; the answer's hit is the player and it carries the player's auth.
		/// </summary>
		public static void CreateUser(string countryCode, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
		{
			// Sent before there is a player, in a group of its own so that no waiting request holds it up.
			Request request = new Request { method = "POST", endpoint = "users", requiresAuth = false };
			request.requestData.args["country_code"] = countryCode;
			Server.Instance.QueueRequest(request, "users", errorCallback, successCallback, cacheCallback, 0);
		}

		public static void GetUsers(UsersOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "users", errorCallback, successCallback);
		}

		public static void UpdateUser(UpdateOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "users/me", errorCallback, successCallback);
		}

		public static void UpdatePlayerAcquisitionData(UpdatePlayerAcquisitionDataOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "users/acquisition", errorCallback, successCallback);
		}
	}
}
