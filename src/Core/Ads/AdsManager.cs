/*
 * Wraps the IronSource SDK for rewarded video, interstitial and banner ads. It also routes
 * interstitials and banners to cross-promotion ads that the game supplies through delegates. Ads
 * are enabled or disabled from the no-ads purchase state, which is applied on Start and again
 * whenever products or inventory are fetched. Ads are also held back while a free no-ads window is
 * running. SDK callbacks subscribed in OnEnable drive the rest: full-screen ads mute audio and
 * then restore it, caller callbacks fire once and are cleared, and failed banner loads retry with
 * a doubling delay. Init must set the default delegates before any banner load, because LoadBanner
 * calls the cross-promo check without a null test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Debugging;
using Core.Utils;
using Core.Events;
using Evrario.Market;
using UnityEngine;

namespace Core.Ads
{
	public class AdsManager : MonoSingleton<AdsManager>
	{
		/// <summary>
		/// Seconds to wait after a rewarded video closes without a reward before reporting it as
		/// skipped. This gives a late reward event time to arrive.
		/// </summary>
		private const float REWARD_FAILED_WAIT = 2f;
		/// <summary>
		/// Seconds before retrying a failed interstitial load, and also the first banner retry
		/// delay.
		/// </summary>
		private const float AD_RELOAD_WAIT_TIME = 5f;
		private const int ERROR_CODE_NO_INTERNET = 520;

		/// <summary>
		/// The caller's rewarded-video result handler; it is cleared after one result is delivered.
		/// </summary>
		private Action<VideoResult> m_userRequestedVideoCallback;
		/// <summary>
		/// The caller's onFinish for an IronSource interstitial, invoked on close, load failure or
		/// show failure and then cleared.
		/// </summary>
		private Action m_interstitialCallback;
		/// <summary>
		/// Audio setting saved by OnAdStarted and restored by OnAdFinished.
		/// </summary>
		private bool m_wasAudioEnabled;
		private bool m_adStarted;
		private string m_currentInterstitialLocation;
		/// <summary>
		/// These two flags let the reward and close events arrive in either order: the first one to
		/// arrive sets its flag, and the second delivers Finished.
		/// </summary>
		private bool m_rewardAdRewarded;
		private bool m_rewardAdClosed;
		private bool m_crossPromotionInterstitialActive;
		private string m_currentAdRewardLocation;
		/// <summary>
		/// End of the free no-ads window, in Date.GetEpochTimeMills units; zero or less means no
		/// window is running.
		/// </summary>
		private long m_freeNoAdsEndTime;
		/// <summary>
		/// True from a banner request until it fails, its cross-promo callback fires or it is
		/// destroyed. It stops LoadBanner from issuing overlapping requests.
		/// </summary>
		private bool m_bannerLoadingOrShowing;
		private bool m_bannerLoaded;

		private CanShowIntersitialAtLocation m_canShowIntersitialAtLocation;
		private ShowCrossPromotionInterisital m_showCrossPromotionIntersitial;
		private CanShowCrossPromotionInterisital m_canShowCrossPromotionIntersitial;
		private CrossPromotionInterstitialOtherAdsShown m_crossPromotionIntersitialOtherAddShown;
		private IsCrossPromoInterstitialCoolingDown m_isCrossPromotionInterstittialCoolingDown;
		private ShowCrossPromotionBanner m_showCrossPromotionBanner;
		private CanShowCrossPromotionBanner m_canShowCrossPromotionBanner;
		private DestroyCrossPromotionBanner m_destroyCrossPromotionBanner;

		private IronSourceBannerSize m_bannerSize = IronSourceBannerSize.BANNER;
		private IronSourceBannerPosition m_bannerPosition = IronSourceBannerPosition.TOP;
		private ScreenOrientation m_lastOrientation = ScreenOrientation.Portrait;
		private bool m_adsEnabled = true;
		private bool m_bannerAdsEnabled = true;
		/// <summary>
		/// Banner retry delay. It doubles after each retry (5, 10, 20 seconds…) and resets to
		/// AD_RELOAD_WAIT_TIME when a banner loads.
		/// </summary>
		private float m_adReloadTime = AD_RELOAD_WAIT_TIME;
		private Coroutine m_waitLoadBannerCoroutine;

		/// <summary>
		/// Until this is set the delegate is null, and TryToShowInterstitial never shows an
		/// interstitial.
		/// </summary>
		public void SetCanShowIntersitialAtLocationDelegate(CanShowIntersitialAtLocation canShowIntersitialAtLocationDelegate)
		{
			m_canShowIntersitialAtLocation = canShowIntersitialAtLocationDelegate;
		}

		public void SetCrossPromotionInterstialDelegates(ShowCrossPromotionInterisital showCrossPromotionDelegate, CanShowCrossPromotionInterisital canShowCrossPromotionInterstitial, CrossPromotionInterstitialOtherAdsShown otherAdShown, IsCrossPromoInterstitialCoolingDown isCrossPromotionInterstitialCoolingDown)
		{
			m_showCrossPromotionIntersitial = showCrossPromotionDelegate;
			m_canShowCrossPromotionIntersitial = canShowCrossPromotionInterstitial;
			m_crossPromotionIntersitialOtherAddShown = otherAdShown;
			m_isCrossPromotionInterstittialCoolingDown = isCrossPromotionInterstitialCoolingDown;
		}

		public void SetCrossPromotionBannerDelegates(ShowCrossPromotionBanner showCrossPromoBanner, CanShowCrossPromotionBanner canShowCrossPromoBanner, DestroyCrossPromotionBanner destroyCrossPromoBanner)
		{
			m_showCrossPromotionBanner = showCrossPromoBanner;
			m_canShowCrossPromotionBanner = canShowCrossPromoBanner;
			m_destroyCrossPromotionBanner = destroyCrossPromoBanner;
		}

		#region INIT
		protected override void Init()
		{
			// These defaults return false and keep the cross-promotion paths off. The show
			// delegates are called without null checks, so they are only reached once real
			// delegates are set.
			m_canShowCrossPromotionIntersitial = DefaultCrossPromotionCall;
			m_isCrossPromotionInterstittialCoolingDown = DefaultCrossPromotionCall;
			m_canShowCrossPromotionBanner = DefaultCrossPromotionCall;

			// The IronSourceEvents static events subscribed in OnEnable are raised through this
			// component.
			gameObject.AddComponent<IronSourceEvents>();
			IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

			MarketEvents.ProductsFetched += HandleProductsFetched;
			InventoryEvents.InventoryFetched += HandleInventoryFetched;

		}

		private bool DefaultCrossPromotionCall()
		{
			return false;
		}

		void HandleProductsFetched()
		{
			Debugger.Log("HandleProductsFetched()", CoreChannel.ADS);
			// Purchase state is reapplied whenever products or inventory arrive, and then the
			// banner is loaded or destroyed to match.
			SetAdsEnabled(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
			LoadBanner();
		}

		void HandleInventoryFetched()
		{
			Debugger.Log("HandleInventoryFetched()", CoreChannel.ADS);
			SetAdsEnabled(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
			LoadBanner();
		}
		protected override void Start()
		{
			base.Start();
			// Start applies purchase state without loading the banner; the fetch handlers do both.
			SetAdsEnabled(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
		}
		
		public void EnableBannerAds(bool enabled)
		{
			Debugger.Log("EnableBannerAds() enabled: " + enabled, CoreChannel.ADS);
			// Only a real change triggers LoadBanner, which loads a banner when enabled and
			// destroys it when disabled.
			if (enabled != m_bannerAdsEnabled)
			{
				Debugger.Log("EnableBannerAds() set", CoreChannel.ADS);
				m_bannerAdsEnabled = enabled;
				LoadBanner();
			}
		}

		public bool AreBannerAdsEnabled()
		{
			return m_bannerAdsEnabled;
		}

		/// <summary>
		/// Every handler subscribed here is removed in OnDisable, so a disabled manager receives no
		/// SDK callbacks.
		/// </summary>
		protected override void OnEnable()
		{
			IronSourceEvents.onInterstitialAdReadyEvent += InterstitialReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
			IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
			IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
			IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

			IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
			IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
			IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
			IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
			IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
			IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

			IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoStartEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoEndEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		}

		protected override void OnDisable()
		{
			IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialShowSuccessEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialShowFailEvent;
			IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
			IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
			IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;

			IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
			IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
			IronSourceEvents.onBannerAdClickedEvent -= BannerAdClickedEvent;
			IronSourceEvents.onBannerAdScreenPresentedEvent -= BannerAdScreenPresentedEvent;
			IronSourceEvents.onBannerAdScreenDismissedEvent -= BannerAdScreenDismissedEvent;
			IronSourceEvents.onBannerAdLeftApplicationEvent -= BannerAdLeftApplicationEvent;

			IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoStartEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoEndEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
		}
		#endregion INIT

		protected override void Awake()
		{
			base.Awake();
			// Turns landscape autorotation off and restores m_lastOrientation, which starts as
			// Portrait.
			LockScreen();
		}

		public bool IsCrossPromotionInterstitialActive()
		{
			return m_crossPromotionInterstitialActive;
		}

		public void LoadInterstitial()
		{
			Debugger.Log("LoadInterstitial()", CoreChannel.ADS);
			// Skips the request when an interstitial is already ready, so a loaded one is not
			// replaced.
			if (!IronSource.Agent.isInterstitialReady())
			{
				Debugger.Log("LoadInterstitial() performing", CoreChannel.ADS);
				IronSource.Agent.loadInterstitial();
			}
		}

		public bool IsInterstitialReady()
		{
			return IronSource.Agent.isInterstitialReady();
		}

		/// <summary>
		/// Returns true when an ad was started; onFinish is then called later from that ad's close
		/// path. Returns false and calls onFinish at once when nothing can be shown.
		/// </summary>
		public bool TryToShowInterstitial(string location, Action onFinish = null)
		{
			Debugger.Log("TryToShowInterstitial() location: " + location, CoreChannel.ADS);
			Debugger.Log("TryToShowInterstitial() interstitial ready = " + IronSource.Agent.isInterstitialReady(), CoreChannel.ADS);
			// An ad is shown only if ads are enabled, a location filter is set and accepts this
			// location, and no free no-ads window is running.
			if (m_adsEnabled && m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location) && !DoesUserHaveFreeAdTime())
			{
				Debugger.Log("TryToShowInterstitial() - can show at location: " + location, CoreChannel.ADS);
				// An empty location skips the IronSource placement cap check.
				if (string.IsNullOrEmpty(location) || !IronSource.Agent.isInterstitialPlacementCapped(location))
				{
					Debugger.Log("TryToShowInterstitial() ad ready: " + IronSource.Agent.isInterstitialPlacementCapped(location), CoreChannel.ADS);
					m_currentInterstitialLocation = location;
					bool canShowCrossPromo = m_canShowCrossPromotionIntersitial();
					bool ironSourceReady = IronSource.Agent.isInterstitialReady();
					Debugger.Log("TryToShowInterstitial() canShowCrossPromo: " + canShowCrossPromo, CoreChannel.ADS);
					Debugger.Log("TryToShowInterstitial() ironSourceReady: " + ironSourceReady, CoreChannel.ADS);
					if (canShowCrossPromo || ironSourceReady)
					{
						// Decide under what circumstances to show the ads
						if (canShowCrossPromo && !m_isCrossPromotionInterstittialCoolingDown())
						{
							Debugger.Log("TryToShowInterstitial() show cross promo: " + ironSourceReady, CoreChannel.ADS);

							m_crossPromotionInterstitialActive = true;
							AdEvents.SendCrossPromotionAdStartedShowEvent();
							// onFinish is wrapped so that the active flag is cleared and the shown
							// event sent before the caller's callback runs.
							m_showCrossPromotionIntersitial(() => { CrossPromotionFinished(onFinish); }, location);
						}
						else
						{
							Debugger.Log("TryToShowInterstitial() show iron source ad: " + ironSourceReady, CoreChannel.ADS);

							// Stored for the interstitial close, load-fail or show-fail handlers
							// to invoke.
							m_interstitialCallback = onFinish;
							IronSource.Agent.showInterstitial(location);
							if (m_crossPromotionIntersitialOtherAddShown != null)
							{
								m_crossPromotionIntersitialOtherAddShown(); 
							}
						}
						AdEvents.SendAdStartedShowEvent();
						return true;
					}
				}
			}
			Debugger.Log("interstitial could not be shown at location: " + location, CoreChannel.ADS);
			// A missing load is reported only when the ad was otherwise allowed and IronSource had
			// no interstitial ready.
			if (m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location) && m_adsEnabled && !DoesUserHaveFreeAdTime() && !IronSource.Agent.isInterstitialReady())
			{
				Dispatcher.SendEvent("ad_interstitial_not_loaded", "location", location);
			}
			if (onFinish != null)
			{
				onFinish();
			}
			return false;
		}

		private void CrossPromotionFinished(Action action)
		{
			m_crossPromotionInterstitialActive = false;
			AdEvents.SendCrossPromotionAdShownEvent();
			if (action != null)
			{
				action();
			}
		}

		public bool CanShowUserRequestedAd(string location)
		{
			// The assert only reports. An empty location still falls through to the availability
			// check, with no cap test.
			Debugger.Assert(!string.IsNullOrEmpty(location), "CanShowUserRequestedAd() - no location passed in, this is required");
			if (string.IsNullOrEmpty(location) || !IronSource.Agent.isRewardedVideoPlacementCapped(location))
			{
				return IronSource.Agent.isRewardedVideoAvailable();
			}
			return false;
		}

		/// <summary>
		/// OnAdStarted is called before showing so audio is muted at once; the opened event's later
		/// call is ignored by the m_adStarted guard.
		/// </summary>
		public void ShowUserRequestedAd(Action<VideoResult> onFinish, string location)
		{
			m_currentAdRewardLocation = location;

			Dispatcher.SendEvent ("ad_reward_displayed", "location", m_currentAdRewardLocation);

			OnAdStarted();
			m_userRequestedVideoCallback = onFinish;

			AdEvents.SendAdStartedShowEvent();
			IronSource.Agent.showRewardedVideo (location);
		}

		private void OnApplicationPause(bool isPaused)
		{
			Debugger.Log("OnApplicationPause(" + isPaused + ")", CoreChannel.ADS);
			IronSource.Agent.onApplicationPause(isPaused);
		}

		public bool GetAdsEnabled()
		{
			return m_adsEnabled;
		}

		/// <summary>
		/// Disabling destroys the banner, but enabling does not load one, so callers follow with
		/// LoadBanner where needed.
		/// </summary>
		private void SetAdsEnabled(bool enabled)
		{
			Debugger.Log("SetAdsEnabled() enabled: " + enabled, CoreChannel.ADS);
			m_adsEnabled = enabled;
			AdEvents.SendAdsAvailableEvent(m_adsEnabled);
			if (!m_adsEnabled)
			{
				Debugger.Log("SetAdsEnabled() destroyBanner", CoreChannel.ADS);
				DestroyBanner();
			}
		}

		public void OnPurchasedNoAds()
		{
			SetAdsEnabled(false);
		}

		public void OnAdStarted()
		{
			// The guard keeps a second call from saving the already-muted state, which would leave
			// audio off after OnAdFinished.
			if (m_adStarted)
			{
				Debugger.Log("OnAdStarted() called multiple times", CoreChannel.ADS);
				return;
			}
			m_adStarted = true;
			m_wasAudioEnabled = MonoSingleton<AudioManager>.Instance.AudioEnabled;
			MonoSingleton<AudioManager>.Instance.SetAudioEnable(false);
		}

		public void OnAdFinished()
		{
			if (!m_adStarted)
			{
				Debugger.Log("OnAdFinished() called multiple times", CoreChannel.ADS);
				return;
			}
			m_adStarted = false;
			// Restores the saved audio setting and unpauses the voice bus.
			MonoSingleton<AudioManager>.Instance.SetAudioEnable(m_wasAudioEnabled);
			MonoSingleton<AudioManager>.Instance.UnpauseChannel(AudioBusses.VOICE);
		}
		/// <summary>
		/// Records the current orientation so LockScreen can return to it after landscape
		/// autorotation was allowed.
		/// </summary>
		public void UnlockScreen()
		{
			m_lastOrientation = Screen.orientation;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToLandscapeLeft = true;
		}

		public void LockScreen()
		{
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.orientation = m_lastOrientation;
		}

		/// <summary>
		/// Loads a banner only when ads and banner ads are enabled and no free window is running;
		/// otherwise it tears down any banner.
		/// </summary>
		private void LoadBanner()
		{
			Debugger.Log("LoadBanner() m_adsEnabled: " + m_adsEnabled, CoreChannel.ADS);
			Debugger.Log("LoadBanner() m_bannerAdsEnabled: " + m_bannerAdsEnabled, CoreChannel.ADS);
			if (m_adsEnabled && m_bannerAdsEnabled && !DoesUserHaveFreeAdTime())
			{
				Debugger.Log("LoadBanner() m_bannerLoadingOrShowing: " + m_bannerLoadingOrShowing, CoreChannel.ADS);
				if (!m_bannerLoadingOrShowing)
				{
					Debugger.Log("LoadBanner() m_bannerLoaded: " + m_bannerLoaded, CoreChannel.ADS);
					// An already loaded banner is destroyed first. DestroyBanner also clears
					// m_bannerLoadingOrShowing, which is set again below.
					if (m_bannerLoaded)
					{
						DestroyBanner();
					}
					bool canShowCrossPromoBanner = m_canShowCrossPromotionBanner();
					Debugger.Log("LoadBanner() m_canShowCrossPromotionBanner: " + canShowCrossPromoBanner, CoreChannel.ADS);
					// The cross-promo banner calls back when it is done or has failed. Both
					// callbacks clear the in-progress flag and call LoadBanner again, so banners
					// keep cycling.
					if (canShowCrossPromoBanner)
					{
						Debugger.Log("Cross Promo Banner Loading", CoreChannel.ADS);
						m_showCrossPromotionBanner(BannerDisplayedSuccess, FailedLoadCrossPromoBanner);
					}
					else 
					{
						Debugger.Log("IronSource Banner Loading at position: " + m_bannerPosition.ToString(), CoreChannel.ADS);
						IronSource.Agent.loadBanner(m_bannerSize, m_bannerPosition);	
					}
					m_bannerLoadingOrShowing = true;
				}
			}
			else
			{
				DestroyBanner();
			}
		}

		public void SetBannerPosition(IronSourceBannerPosition pos)
		{
			m_bannerPosition = pos;
		}

		/// <summary>
		/// Destroys the IronSource banner and, when set, the cross-promo banner, then clears both
		/// banner flags so the next LoadBanner can start fresh.
		/// </summary>
		private void DestroyBanner()
		{
			Debugger.Log("DestroyBanner()", CoreChannel.ADS);
			IronSource.Agent.destroyBanner();
			m_bannerLoaded = false;
			if (m_destroyCrossPromotionBanner != null)
			{
				m_destroyCrossPromotionBanner();
			}
			m_bannerLoadingOrShowing = false;
		}
		#region LOADING LOGIC
		/// <summary>
		/// Clearing the flag before LoadBanner lets it request the next banner; without this,
		/// LoadBanner would return without doing anything.
		/// </summary>
		private void BannerDisplayedSuccess()
		{
			m_bannerLoadingOrShowing = false;

			Debugger.Log("Banner displayed sucess", CoreChannel.ADS);
			LoadBanner();
		}

		private void FailedLoadCrossPromoBanner()
		{
			m_bannerLoadingOrShowing = false;

			Debugger.Log("Fail Load Cross Promo Banner", CoreChannel.ADS);
			LoadBanner();
		}

		private void FailedLoadBanner()
		{
			m_bannerLoadingOrShowing = false;

			Debugger.Log("Fail Load Banner", CoreChannel.ADS);
			// Stopping any pending retry keeps at most one WaitLoadBanner running.
			if (m_waitLoadBannerCoroutine != null)
			{
				StopCoroutine(m_waitLoadBannerCoroutine);
			}
			m_waitLoadBannerCoroutine = StartCoroutine(WaitLoadBanner());
		}

		private IEnumerator WaitLoadInterstitial()
		{
			yield return new WaitForSeconds(AD_RELOAD_WAIT_TIME);
			LoadInterstitial();
		}

		private IEnumerator WaitLoadBanner()
		{
			Debugger.Log("Wait Load Banner() - m_adReloadTime: " + m_adReloadTime, CoreChannel.ADS);
			yield return new WaitForSeconds(m_adReloadTime);
			// Doubling happens after the wait, so failures retry at 5, 10, then 20 seconds and so
			// on.
			m_adReloadTime *= 2;
			LoadBanner();
		}

		private IEnumerator WaitRewardAdSkipped()
		{
			yield return new WaitForSeconds(REWARD_FAILED_WAIT);
			// If the reward event arrived during the wait, it has already delivered Finished and
			// cleared these flags, so nothing happens here.
			if (m_rewardAdClosed && m_userRequestedVideoCallback != null)
			{
				m_userRequestedVideoCallback(VideoResult.Skipped);
				m_userRequestedVideoCallback = null;
				m_rewardAdRewarded = false;
				m_rewardAdClosed = false;
				Dispatcher.SendEvent ("ad_reward_skipped", "location", m_currentAdRewardLocation);
			}
		}
		#endregion

		/// <summary>
		/// Extends an active window from its stored end. Otherwise it starts a window at now plus
		/// timeToAdd, the stored value then being zero or less. Example: now is 1000 and 60 is
		/// added, giving 1060; a further 30 gives 1090.
		/// </summary>
		public void GiveFreeNoAdsTime(long timeToAdd)
		{
			if (m_freeNoAdsEndTime > 0)
			{
				m_freeNoAdsEndTime += timeToAdd;
			}
			else
			{
				m_freeNoAdsEndTime = timeToAdd + m_freeNoAdsEndTime + Date.GetEpochTimeMills();
			}
			// With the window now active, LoadBanner destroys any banner.
			LoadBanner();
		}

		/// <summary>
		/// Sets the end time directly without touching the banner; the next DoesUserHaveFreeAdTime
		/// or LoadBanner call applies it.
		/// </summary>
		public void SetFreeNoAdsTime(long time)
		{
			m_freeNoAdsEndTime = time;
		}

		public long GetFreeNoAdsTime()
		{
			return m_freeNoAdsEndTime;
		}

		/// <summary>
		/// This check has side effects: an expired window is reset to zero, and LoadBanner brings
		/// the banner back. The nested check inside LoadBanner then returns false at the first
		/// test.
		/// </summary>
		public bool DoesUserHaveFreeAdTime()
		{
			if (m_freeNoAdsEndTime <= 0)
			{
				return false;
			}
			else if (Date.GetEpochTimeMills() <= m_freeNoAdsEndTime)
			{
				return true;
			}
			m_freeNoAdsEndTime = 0;
			LoadBanner();
			return false;
		}

		#region LISTENERS
		#region Interstitial Delegates
		private void InterstitialReadyEvent()
		{
			AdEvents.SendInterstitialAdAvailabilityEvent(true);
			Debugger.Log("Interstitial - READY", CoreChannel.ADS);
		}

		/// <summary>
		/// Releases any waiting caller, then retries the load after AD_RELOAD_WAIT_TIME.
		/// </summary>
		private void InterstitialLoadFailedEvent(IronSourceError error)
		{
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}
			StartCoroutine(WaitLoadInterstitial());
			Debugger.Log("Interstitial - load fail " + error.getDescription(), CoreChannel.ADS);
		}

		private void InterstitialShowSuccessEvent()
		{
			Debugger.Log("Interstitial - show success", CoreChannel.ADS);
			Dispatcher.SendEvent("ad_interstitial_displayed", "location", m_currentInterstitialLocation);
		}

		private void InterstitialShowFailEvent(IronSourceError error)
		{
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}
			// After a show failure the reload is requested immediately, not after a delay.
			LoadInterstitial();
			Debugger.Log("Interstitial - show fail " + error.getDescription(), CoreChannel.ADS);
			Dispatcher.SendEvent("ad_interstitial_show_failed", "location", m_currentInterstitialLocation);
		}

		private void InterstitialAdClickedEvent()
		{
			Debugger.Log("Interstitial - clicked m_currentInterstitialLocation: " + m_currentInterstitialLocation, CoreChannel.ADS);
			Dispatcher.SendEvent("ad_interstitial_clicked", "location", m_currentInterstitialLocation);
		}

		private void InterstitialAdOpenedEvent()
		{
			Debugger.Log("Interstitial - opened", CoreChannel.ADS);
			OnAdStarted();
		}

		private void InterstitialAdClosedEvent()
		{
			// Audio is restored before the caller's callback runs, and then the next interstitial
			// is requested.
			OnAdFinished();
			if (m_interstitialCallback != null)
			{
				m_interstitialCallback();
				m_interstitialCallback = null;
			}
			Debugger.Log("Interstitial - closed", CoreChannel.ADS);
			Dispatcher.SendEvent("ad_interstitial_closed", "location", m_currentInterstitialLocation);
			AdEvents.SendInterstitialAdShownEvent();
			AdEvents.SendAdShownEvent();
			LoadInterstitial();
		}
		#endregion

		#region Banner Delegates
		private void BannerAdLoadedEvent()
		{	
			Debugger.Log("BannerAdLoadedEvent", CoreChannel.ADS);
			m_bannerLoaded = true;
			// A successful load resets the retry backoff.
			m_adReloadTime = AD_RELOAD_WAIT_TIME;
			// Ads or banners may have been disabled, or free time given, while this one was loading,
			// so it is discarded.
			if (!m_adsEnabled || !m_bannerAdsEnabled || DoesUserHaveFreeAdTime())
			{
				IronSource.Agent.destroyBanner();
				m_bannerLoaded = false;
			}
		}

		private void BannerAdLoadFailedEvent(IronSourceError error)
		{
			Debugger.Log("BannerAdLoadFailedEvent " + error, CoreChannel.ADS);
			FailedLoadBanner();
		}

		private void BannerAdClickedEvent()
		{
			Debugger.Log("BannerAdClickedEvent", CoreChannel.ADS);
			Dispatcher.SendEvent("ad_banner_clicked");
		}

		private void BannerAdScreenPresentedEvent()
		{
			Debugger.Log("BannerAdScreenPresentedEvent", CoreChannel.ADS);
		}

		private void BannerAdScreenDismissedEvent()
		{
			Debugger.Log("BannerAdScreenDismissedEvent", CoreChannel.ADS);
			// Dismissing the banner's full screen is treated like a finished display: the
			// in-progress flag is cleared and a new banner is loaded.
			BannerDisplayedSuccess();
		}

		private void BannerAdLeftApplicationEvent()
		{
			Debugger.Log("BannerAdLeftApplicationEvent", CoreChannel.ADS);
		}
		#endregion

		#region Rewarded Video Delegates
		private void RewardedVideoAdOpenedEvent()
		{
			Debugger.Log("Rewarded - openend event", CoreChannel.ADS);
			OnAdStarted();
		}

		private void RewardedVideoAdClosedEvent()
		{
			Debugger.Log("Rewarded - close event", CoreChannel.ADS);
			OnAdFinished();
			Dispatcher.SendEvent("ad_reward_closed", "location", m_currentAdRewardLocation);
			// If the reward already arrived, Finished is delivered now. Otherwise the close is
			// recorded, and WaitRewardAdSkipped decides between a late reward and Skipped.
			if (m_userRequestedVideoCallback != null)
			{
				if (m_rewardAdRewarded)
				{
					m_userRequestedVideoCallback(VideoResult.Finished);
					m_userRequestedVideoCallback = null;
					m_rewardAdRewarded = false;
				}
				else
				{
					m_rewardAdClosed = true;
					StartCoroutine(WaitRewardAdSkipped());
				}
			}
			AdEvents.SendRewardAdShownEvent();
			AdEvents.SendAdShownEvent();
		}
		private void RewardedVideoStartEvent()
		{
			Debugger.Log("Video start", CoreChannel.ADS);
		}

		private void RewardedVideoEndEvent()
		{
			Debugger.Log("Video end", CoreChannel.ADS);
		}

		private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
		{
			Debugger.Log("Rewarded - Rewarded", CoreChannel.ADS);
			Dispatcher.SendEvent("ad_reward_rewarded", "location", m_currentAdRewardLocation);
			// If the close already arrived, Finished is delivered here; otherwise the reward is
			// recorded for the close handler.
			if (m_userRequestedVideoCallback != null)
			{
				if (m_rewardAdClosed)
				{
					m_userRequestedVideoCallback(VideoResult.Finished);
					m_userRequestedVideoCallback = null;
					m_rewardAdClosed = false;
				}
				else
				{
					m_rewardAdRewarded = true;
				}
			}
		}

		private void RewardedVideoAdShowFailedEvent(IronSourceError error)
		{
			Debugger.Log("Rewarded - Failed: " + error.getErrorCode() + ", desc: " + error.getDescription(), CoreChannel.ADS);
			OnAdFinished();

			Dispatcher.SendEvent ("ad_reward_failed", new Dispatcher.Param[] { new Dispatcher.Param("location", m_currentAdRewardLocation), new Dispatcher.Param("message", error.getErrorCode() + error.getDescription()) });
			if (m_userRequestedVideoCallback != null)
			{
				// The ERROR_CODE_NO_INTERNET code maps to FailedNoInternet, so the caller can tell
				// it apart from other failures.
				if (error.getErrorCode() == ERROR_CODE_NO_INTERNET)
				{
					m_userRequestedVideoCallback(VideoResult.FailedNoInternet);
				}
				else
				{
					m_userRequestedVideoCallback(VideoResult.Failed);
				}
				m_userRequestedVideoCallback = null;
			}
			Debugger.Log("Reward Video Show Failed - " + error.getDescription(), CoreChannel.ADS);
		}
		#endregion

		private void RewardedVideoAvailabilityChangedEvent(bool available) 
		{	
			Debugger.Log("RewardedVideoAvailabilityChangedEvent " + available, CoreChannel.ADS);
			AdEvents.SendRewardAdAvailabilityEvent(available);
		}
		#endregion LISTENERS

		#region DELEGATES
		/// <summary>
		/// Delegates through which the game supplies interstitial filtering and the cross-promotion
		/// ad implementation.
		/// </summary>
		public delegate bool CanShowIntersitialAtLocation(string location);
		public delegate void CrossPromotionInterstitialOtherAdsShown();
		public delegate void ShowCrossPromotionInterisital(Action closeCallback, string location);
		public delegate bool CanShowCrossPromotionInterisital();
		public delegate bool IsCrossPromoInterstitialCoolingDown();
		public delegate void ShowCrossPromotionBanner(Action finishCallback, Action failCallback);
		public delegate bool CanShowCrossPromotionBanner();
		public delegate void DestroyCrossPromotionBanner();
		#endregion

		/// <summary>
		/// Result passed to the ShowUserRequestedAd callback; it is delivered at most once before
		/// the callback is cleared.
		/// </summary>
		public enum VideoResult
		{
			Failed = 0,
			FailedNoInternet = 1,
			Skipped = 2,
			Finished = 3,
		}
	}
}
