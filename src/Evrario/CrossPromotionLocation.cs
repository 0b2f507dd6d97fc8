/*
 * Keeps the ad rotation for one cross-promotion location. It holds an ordered ad list, the current
 * index (saved through SaveDataManager under a per-name key), and the current ad that the getters
 * read. Init must run after the ads are filled. It restores the saved index, wraps it into range,
 * resets it when the ads' hash changes or a daily reset is due, and caches the current ad's video.
 * Callers move on with BumpIndex and then UpdateAd, while CacheNext preloads the next ad's video.
 * The CanShow_ methods decide whether to show, using extra parameters from the location info and
 * counters saved per location.
 */
using UnityEngine;
using System.Collections.Generic;
using EvrarioObjects;
using Core.Utils;

namespace Evrario
{
	public class CrossPromotionLocation
	{
		private List<CrossPromotionAd> m_ads;
		private CrossPromotionAd m_currentAd;
		private CrossPromotionLocationInfo m_locationInfo;
		/// <summary>
		/// Position in m_ads of the current ad. CheckIndexInLimits wraps it to 0 once it reaches
		/// the ad count and writes it to save data under "CrossPromotionLocIndex" plus the name.
		/// </summary>
		private int    m_index  = 0;
		private string m_name;
		private CrossPromotionCache m_cache;
		
		public const string EXTRAPARAM_BOOTSBETWEEN = "bootsBetween";
		public const string EXTRAPARAM_BOOTSBEFOREFIRST = "bootsBeforeFirst";
		public const string EXTRAPARAM_ADSBETWEEN = "adsBetween";
		public const string EXTRAPARAM_TIMEBEFORE = "timeBefore";
		public const string EXTRAPARAM_ADSBEFOREFIRST = "adsBeforeFirst";
		public const string EXTRAPARAM_COOLDOWN = "coolDown";
		public const string EXTRAPARAM_MINIMUNADSBEFOREPERSESSION = "minimumAdsBeforePerSession";

		/// <summary>
		/// Makes CanShow_BootsBetween update the boot counter only once per instance; the next
		/// field keeps its result for later calls.
		/// </summary>
		public bool m_hasCounterIncreased;
		public bool m_canShowCrossPromotionBootsBetween;

		//-------------------------------
		//Number of crosspromo ads shown for this location in the current session
		public int m_adsThisSession;

		//-------------------------------
		//CONSTRUCTOR
		public CrossPromotionLocation(string name, CrossPromotionLocationInfo info, List<CrossPromotionAd> ads, CrossPromotionCache cache)
		{
			m_name = name;
			m_locationInfo = info;
			m_ads = ads;
			m_cache = cache;
		}

		public int AdsCount
		{
			get {return m_ads.Count;}
		}

		public bool ShowAds
		{
			get {return m_locationInfo.showAds;}
		}
		
		//-------------------------------
		//PROPERTIES
		public string Name
		{
			get {return m_name;}
		}
		
		public int Index
		{
			get {return m_index;}
		}

		public bool Muted
		{
			get {return m_locationInfo.mute;}
		}

		public void Init()
		{
			string key = "CrossPromotionLocIndex" + m_name;
			// Steps run in order: load the saved index, wrap it if the list is now shorter than
			// when it was saved, let CheckExpiracy reset it, then read the ad. m_ads needs at
			// least one ad at this point.
			m_index = SaveDataManager.GetInt(key, 0);
			CheckIndexInLimits();
			CheckExpiracy();
			m_currentAd = m_ads[m_index];
			m_cache.CacheVideo(m_currentAd.videoUrl);
		}

		public void AddAd(CrossPromotionAd ad)
		{
			m_ads.Add(ad);
		}

		public void ClearAds()
		{
			m_ads.Clear();
		}
		//-------------------------------
		//GETTERS
		public CrossPromotionAd GetAd()
		{
			return m_currentAd;
		}

		public bool IsEmptyAd()
		{
			// The ad counts as empty only when its status is exactly the string "Empty".
			return m_currentAd.status == "Empty";
		}

		public int GetLoopCount()
		{
			return m_currentAd.loopCount;
		}
		
		
		public long GetTimer()
		{
			return m_currentAd.timer;
		}

		public string GetActionUrl()
		{
			return m_currentAd.actionUrl;
		}
		//-------------------------------
		//METHODS
		public void CacheNext()
		{
			// Targets the ad after m_index and wraps at the end: with 3 ads and index 2, it caches
			// ads[0].
			int cacheIndex = m_index + 1;
			if(cacheIndex >= m_ads.Count)
			{
				cacheIndex = 0; 
			}
			m_cache.CacheVideo(m_ads[cacheIndex].videoUrl);
		}

		public string GetVideo()
		{
			string videoUrl = m_currentAd.videoUrl;
			// Only a non-empty video URL is passed to the cache; otherwise the method returns
			// null.
			if(!string.IsNullOrEmpty(videoUrl))
			{
				return m_cache.GetVideo(m_currentAd.videoUrl);
			}
			return null;
		}
		
		public string GetImage()
		{
			string image = m_currentAd.backupImageUrl;
			if(!string.IsNullOrEmpty(image))
			{
				// The backup image field holds a path relative to the fixed host prefix added
				// here; null or empty gives null.
				return "crosspromo-cdn.example/" + image;
			}
			return null;
		}
		
		/// <summary>
		/// Resets the index, and its saved value, when the MD5 of the serialized ads differs from
		/// the last stored hash, or on a new day when dailyReset is set.
		/// </summary>
		public void CheckExpiracy()
		{
			string key = "CrossPromotionLocIndex" + m_name;
			string hashKey = "CrossPromotionLocHash" + m_name;
			string previousHash = SaveDataManager.GetString(hashKey, null);
			string json = string.Empty;
			// Concatenates the JsonUtility form of every ad in list order, so a change to any
			// serialized field, or to the order, changes the hash.
			foreach (CrossPromotionAd ad in m_ads)
			{
				json += JsonUtility.ToJson(ad);
			}
			string adHash = StringExtensions.CalculateMD5Hash(json);
			// On the first run no hash is saved, so the index resets. Because || short-circuits,
			// IsNewDay, which also saves today's day, is called only when the hashes match and
			// dailyReset is set.
			if(previousHash != adHash || (m_locationInfo.dailyReset && IsNewDay()))
			{
				// Ads are new, reset index
				SaveDataManager.SetString(hashKey, adHash);
				//Reset index
				m_index = 0;
				SaveDataManager.SetInt(key, 0);
			}
		}
		
		private bool IsNewDay()
		{
			string key = "CrossPromotionLocDay" + Name;
			// Uses only the day of the year of local time, so the same day number in another year
			// counts as the same day.
			int day = System.DateTime.Now.DayOfYear;
			int savedDay = SaveDataManager.GetInt(key, -1);
			
			// The first call records today and reports no new day.
			if(savedDay == -1)
			{
				savedDay = day;
				SaveDataManager.SetInt(key, day);
			}
			
			if(day != savedDay)
			{
				SaveDataManager.SetInt(key, day);
				return true;
			}
			return false;
		}
		
		public void UpdateAd()
		{
			// Must follow BumpIndex for the getters to see the new ad.
			m_currentAd = m_ads[m_index];
		}
		
		public int BumpIndex()
		{
			// Increments, wraps and saves the index: with 3 ads, 2 becomes 3, which wraps to 0.
			m_index++;
			CheckIndexInLimits();
			return m_index;
		}
		
		private void CheckIndexInLimits()
		{
			if(m_index >= m_ads.Count)
			{
				m_index = 0; 
			}
			string key = "CrossPromotionLocIndex" + m_name;
			SaveDataManager.SetInt(key, m_index);
		}
		
		//-------------------------------
		//WOW PARAMETERS
		public int GetIntParam(string param)
		{
			// Parameters missing from the location info count as 0.
			return CrossPromotionLocationExtension.GetIntParam(m_locationInfo, param, 0);
		}

		//-------------------------------
		//CONDITIONS
		public bool CanShow()
		{
			if(AdsCount > 0 && ShowAds)
			{
				return true;
			}
			return false;
		}

		public bool CanShow_TimeBefore()
		{
			long timeLimit = GetIntParam(EXTRAPARAM_TIMEBEFORE);
			
			// timeBefore is compared in milliseconds since app start: a value of 30000 lets this
			// pass after 30 seconds. With the default of 0 it passes at once.
			float  time = Time.realtimeSinceStartup * 1000f;
			if(time > timeLimit)
			{
				return true;
			}
			return false;
		}

		//---------------------------------------------------------------
		public bool CanShow_BootsBetween()
		{
			string loc = Name;
			
			// The boot counter is saved per location. Until the first show it must reach
			// bootsBeforeFirst, and after that bootsBetween. It resets to 0 on a pass and
			// otherwise goes up by one. With bootsBetween 2, the counter runs 0, 1, 2 over three
			// boots, and the third boot passes.
			if(!m_hasCounterIncreased)
			{
				int counter = SaveDataManager.GetInt ("interstitial_boot_counter", loc, 0);
				bool canHave = false;
				
				if(!SaveDataManager.GetBool("interstitial_boot_first", loc, false))
				{
					if(counter >= GetIntParam(EXTRAPARAM_BOOTSBEFOREFIRST))
					{
						SaveDataManager.SetBool("interstitial_boot_first", loc, true);
						canHave = true;
					}
				}
				else if(counter >= GetIntParam(EXTRAPARAM_BOOTSBETWEEN))
				{
					canHave = true;
				}
				
				if (canHave)
				{
					m_canShowCrossPromotionBootsBetween = true;
					counter = 0;
				}
				else
				{
					counter++;
				}
				
				SaveDataManager.SetInt ("interstitial_boot_counter", loc, counter);
				m_hasCounterIncreased = true;
			}
			
			return m_canShowCrossPromotionBootsBetween;
		}

		public void IncreaseAdsBetweenCounter()
		{
			string loc = Name;

			// Adds to both the saved "banner_counter" and the in-memory count for this session,
			// which CanShow_AdsBetween checks.
			int counter = SaveDataManager.GetInt ("banner_counter", loc, 0);

			SaveDataManager.SetInt ("banner_counter", loc, counter + 1);	

			IncreaseAdsThisSession();
		}

		/// <summary>
		/// A passing call also zeroes the saved counter, so each true result uses up the count. The
		/// per-session minimum applies only after the first show.
		/// </summary>
		public bool CanShow_AdsBetween()
		{
			string loc = Name;

			bool canHave = false;
			int counter = SaveDataManager.GetInt ("banner_counter", loc, 0);
			
			if (!SaveDataManager.GetBool ("banner_first", loc, false))
			{
				if(counter >= GetIntParam(EXTRAPARAM_ADSBEFOREFIRST))
				{
					SaveDataManager.SetBool ("banner_first", loc, true);
					SaveDataManager.SetInt ("banner_counter", loc, 0);
					canHave = true;
				}
			}
			else
			{
				int adsBetween = CrossPromotionLocationExtension.GetIntParam(m_locationInfo, EXTRAPARAM_ADSBETWEEN, 0);
				int minAdsThisSession = CrossPromotionLocationExtension.GetIntParam(m_locationInfo, EXTRAPARAM_MINIMUNADSBEFOREPERSESSION, 0);
				
				// With adsBetween 3 and a minimum of 2, it needs a saved counter of 3 or more and
				// at least two IncreaseAdsBetweenCounter calls this session.
				if(counter >= adsBetween && GetAdsThisSession() >= minAdsThisSession)
				{
					canHave = true;
					SaveDataManager.SetInt ("banner_counter", loc, 0);
				}
			}
			
			return canHave;
		}
		
		//---------------------------------------------------------------

		void IncreaseAdsThisSession()
		{
			m_adsThisSession++;
		}
		
		int GetAdsThisSession()
		{
			return m_adsThisSession;
		}
	}
}
