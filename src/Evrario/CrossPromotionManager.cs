/*
 * Singleton that fetches cross-promotion ads from the server at Init, for a new player and when
 * the server receives a country code. It groups the results into CrossPromotionLocation objects
 * keyed by location name, all sharing one CrossPromotionCache. Each successful response clears
 * every location's ads and refills them in the server's hit order. It then initializes the cache
 * and calls Init on each location the response named. Init also reads the maximum ad download time
 * from game settings.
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

	public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
	{
		private const int DEBUG_CATEGORY = (int)SharedSystems.Systems.CROSS_PROMOTION;

		static long s_maxWaitTime;
		Dictionary<string, CrossPromotionLocation> m_locations = new Dictionary<string, CrossPromotionLocation>();
		CrossPromotionCache    m_cache = new CrossPromotionCache();

		public static long MaxWaitTime
		{
			get{ return s_maxWaitTime; }
		}
		
		protected override void Init()
		{
			RequestCrossPromotion();

			EvrarioEvents.NewPlayer += HandleNewPlayer;
			EvrarioEvents.ServerRecievedCountryCode += HandleServerRecievedCountryCode;

			GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
			GameSettings.CrossPromotionSettings crossPromotionSettings = gameSettings.crossPromotionSettings;

			// Integer division truncates: a setting of 2500 gives 2.
			s_maxWaitTime = crossPromotionSettings.maxAdDownloadTime / 1000L;
		}

		private void HandleNewPlayer(Player player)
		{
			Debugger.Log("HandleNewPlayer", DEBUG_CATEGORY);
			RequestCrossPromotion();
		}

		private void HandleServerRecievedCountryCode()
		{
			Debugger.Log("HandleServerRecievedCountryCode", DEBUG_CATEGORY);
			RequestCrossPromotion();
		}

		private void RequestCrossPromotion()
		{
			EvrarioRequests.BaseOptions options = new EvrarioRequests.BaseOptions();
			// The success handler fills both success slots, so a cached response also rebuilds the
			// locations.
			EvrarioRequests.CrossPromotion.RequestCrossPromotion(options, HandleRequestFail, HandleRequestSuccess, HandleRequestSuccess);
		}
		
		//-------------------------------
		//GETTERS
		public CrossPromotionLocation GetLocationSettings(string location)
		{
			if(m_locations.ContainsKey(location))
			{
				return m_locations[location];
			}
			// Unknown names give null, which CanShowCrossPromotionAtLocation treats as not
			// showable.
			return null;
		}
		//-------------------------------
		//LOCATION INFO FROM OBJECT
		private void ClearLocationAds()
		{
			foreach(KeyValuePair<string, CrossPromotionLocation> location in m_locations)
			{
				location.Value.ClearAds();
			}
		}

		private void AddLocation(string location, CrossPromotionLocationInfo info, CrossPromotionAd ad)
		{
			if(!m_locations.ContainsKey(location))
			{
				// A location takes its info from the first hit that names it. Later hits, and
				// later responses, only add ads to it and keep that info.
				List<CrossPromotionAd> ads = new List<CrossPromotionAd>();
				ads.Add(ad);
				CrossPromotionLocation newLocation = new CrossPromotionLocation(location, info, ads, m_cache);
				m_locations.Add(location, newLocation);
			}
			else
			{
				m_locations[location].AddAd(ad);
			}
		}
		//-------------------------------
		//SERVER REQUESTS
		public void HandleRequestFail(Hashtable errorTable)
		{
		}

		public void HandleRequestSuccess(ResponseObjectHandler objHandler)
		{
			int numHits = objHandler.GetNumHits();
			string[] order = objHandler.GetOrder();
			
			List<string> locations = new List<string>();
			
			// A location absent from the new response keeps an empty list and is not
			// re-initialized, so its CanShow returns false.
			ClearLocationAds();

			for(int i = 0; i < numHits; i++)
			{
				string key = order[i];
				CrossPromotionAd crossPromotionAd = objHandler.GetHit<CrossPromotionAd>(key);
				string locationId = crossPromotionAd.locationId;
				CrossPromotionLocationInfo locationInfo = objHandler.GetHelperObject<CrossPromotionLocationInfo>(locationId);
				string loc = locationInfo.name;
				// Collects distinct names in first-seen order, so each location gets one Init.
				if(!locations.Contains(loc))
				{
					locations.Add(loc);
				}
				AddLocation(loc, locationInfo, crossPromotionAd);
			}

			// The cache is initialized before the locations because each location's Init calls
			// CacheVideo.
			m_cache.Init();

			for(int i = 0; i < locations.Count; i++)
			{
				string location = locations[i];
				m_locations[location].Init();
			}
		}

		public bool CanShowCrossPromotionAtLocation(string location)
		{
			CrossPromotionLocation loc = CrossPromotionManager.Instance.GetLocationSettings(location);
			return loc != null && loc.CanShow();
		}
	}
}
