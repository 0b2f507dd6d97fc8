/*
 * Singleton that holds the current GameSettings and refreshes them from the server on demand.
 * GetGameSettings returns the held object at once and sends a request when more than ten minutes
 * have passed since the last network success and no request is pending. A cached response marks
 * settings as present but leaves the timestamp unchanged. A network success also updates the
 * timestamp, writes out the server cache and raises the settings-updated event. A new player
 * invalidates the settings and requests them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvrarioObjects;
using Core.Debugging;
using Core.Utils;


namespace Evrario
{
	using Utils;

	public class GameSettingsManager : MonoSingleton<GameSettingsManager>
	{
		private const int GAME_SETTINGS_REQUEST_CACHE_TIME 			= 9*60*1000; //9 minutes
		private const int GAME_SETTINGS_REQUEST_DELAY 				= 10*60*1000; // 10 minutes
		private const int DEBUG_CATEGORY = (int)SharedSystems.Systems.GAME_SETTINGS;

		private long m_lastGameSettingsRequestTime = 0;
		private bool m_requestSent = false;
		private bool m_hasSettings = false;

		protected GameSettings m_gameSettings = new GameSettings();
		
		protected override void Init()
		{
			EvrarioEvents.NewPlayer += HandleNewPlayer;

			Initialize();
		}
		
		protected virtual void Initialize()
		{
			m_gameSettings = new GameSettings();
		}

		public void InvalidateSettings()
		{
			m_lastGameSettingsRequestTime = 0;
			m_hasSettings = false;
		}

		public bool HasSettings()
		{
			return m_hasSettings;
		}

		public GameSettings GetGameSettings()
		{
			// The timestamp starts at 0 and InvalidateSettings sets it back to 0, so the next call
			// always sends a request.
			long timeDiff = Date.GetEpochTimeMills() - m_lastGameSettingsRequestTime;
			if(timeDiff > GAME_SETTINGS_REQUEST_DELAY && !m_requestSent)
			{
				RequestGameSettings();
			}
			
			return m_gameSettings;
		}

		private void HandleNewPlayer(Player player)
		{
			Debugger.Log("HandleNewPlayer", DEBUG_CATEGORY);
			
			InvalidateSettings();
			RequestGameSettings();
		}
		
		private IEnumerator RepeatGameSettings()
		{
			while(m_requestSent){ yield return null; }
			GetGameSettings();
		}

		public void HandleGameSettingsRequestFail(Hashtable errorTable)
		{
			// Clearing the flag without moving the timestamp lets the next GetGameSettings call
			// retry at once.
			m_requestSent = false;
			Debugger.Warning("Game settings request failed", DEBUG_CATEGORY);			
		}
		
		public void HandleGameSettingsCacheSuccess(ResponseObjectHandler objHandler)
		{
			// Unlike the network success, this leaves m_requestSent set, so the request stays
			// pending until that success or the failure arrives.
			m_hasSettings = true;

			HandleResponse ("settings", objHandler);
		}
		
		public void HandleGameSettingsRequestSuccess(ResponseObjectHandler objHandler)
		{
			m_requestSent = false;
			m_hasSettings = true;
			m_lastGameSettingsRequestTime = Date.GetEpochTimeMills();

			HandleResponse ("settings", objHandler);
	
			Server.Instance.WriteOutCache();
			EvrarioEvents.SendGameSettingsUpdatedEvent();
		}

		private void HandleResponse(string key, ResponseObjectHandler objHandler)
		{	
			// Looks first among the helper objects and then among the hits. If neither holds the
			// key, m_gameSettings becomes null.
			m_gameSettings = objHandler.GetHelperObject<GameSettings>(key);
			
			if(m_gameSettings == null)
			{
				m_gameSettings = objHandler.GetHit<GameSettings>(key);
			}
		}

		private void RequestGameSettings()
		{
			Debugger.Log("Requesting game settings", DEBUG_CATEGORY);
			EvrarioRequests.BaseOptions options = new EvrarioRequests.BaseOptions();

			// Without settings, the cache is skipped (timeout 0). Otherwise the 9-minute cache
			// timeout is just under the 10-minute request interval.
			if(!m_hasSettings)
			{
				options.cacheTimeOut = 0;
			}
			else
			{
				options.cacheTimeOut = GAME_SETTINGS_REQUEST_CACHE_TIME;
			}

			m_requestSent = true;
			PlinkoRequest.GameSettings.RequestGameSettings(options, HandleGameSettingsRequestFail, HandleGameSettingsRequestSuccess, HandleGameSettingsCacheSuccess);
		}
	}
}
