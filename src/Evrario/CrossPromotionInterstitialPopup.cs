using System;
using Core.Ads;
using Core.Utils;

namespace Evrario
{
	/// <summary>
	/// Cross-promotion as a full-screen popup: in place of an interstitial ad, when AdsManager asks
	/// through the delegates that ConfigureCrossPromotionAds sets, and once a boot on the home screen.
	/// The popup's prefab carries a PopupBase and a CrossPromotion.
	/// </summary>
	public static class CrossPromotionInterstitialPopup
	{
		public const string PREFAB_NAME = "Prefabs/PopUps/CrossPromotionInterstitial";

		private static string s_interstitialLocation;
		private static string s_bootLocation;
		/// <summary>
		/// The boot location's settings of the boot that showed it: each boot has its own.
		/// </summary>
		private static CrossPromotionLocation s_bootShownAt;
		private static long s_lastShownTime;

		public static void ConfigureCrossPromotionAds(string interstitialLocation, string bootLocation)
		{
			s_interstitialLocation = interstitialLocation;
			s_bootLocation = bootLocation;
			MonoSingleton<AdsManager>.Instance.SetCrossPromotionInterstialDelegates(Show, CanShow, OtherAdShown, IsCoolingDown);
		}

		/// <summary>
		/// Shows the boot location's ad at most once a boot, when its rules allow.
		/// </summary>
		public static void TryShowBootPromotionInterstitial()
		{
			CrossPromotionLocation location = CrossPromotion.GetShowableLocation(s_bootLocation);
			if (location != null && location != s_bootShownAt && location.CanShow_BootsBetween() && location.CanShow_TimeBefore())
			{
				s_bootShownAt = location;
				ShowPopup(s_bootLocation, null);
			}
		}

		private static bool CanShow()
		{
			CrossPromotionLocation location = CrossPromotion.GetShowableLocation(s_interstitialLocation);
			return location != null && location.CanShow_AdsBetween();
		}

		private static void OtherAdShown()
		{
			CrossPromotionLocation location = CrossPromotionManager.Instance.GetLocationSettings(s_interstitialLocation);
			if (location != null)
			{
				location.IncreaseAdsBetweenCounter();
			}
		}

		/// <summary>
		/// The location's coolDown (milliseconds) has not passed since the last cross-promotion popup.
		/// </summary>
		private static bool IsCoolingDown()
		{
			CrossPromotionLocation location = CrossPromotionManager.Instance.GetLocationSettings(s_interstitialLocation);
			return location != null && Date.GetEpochTimeMills() - s_lastShownTime < location.GetIntParam(CrossPromotionLocation.EXTRAPARAM_COOLDOWN);
		}

		/// <param name="adLocation">The interstitial's placement in the game (not a cross-promotion location).</param>
		private static void Show(Action closeCallback, string adLocation)
		{
			ShowPopup(s_interstitialLocation, closeCallback);
		}

		private static void ShowPopup(string location, Action closeCallback)
		{
			s_lastShownTime = Date.GetEpochTimeMills();
			PopupBase popup = PopupBase.ShowPopup<PopupBase>(PREFAB_NAME, button =>
			{
				if (closeCallback != null)
				{
					closeCallback();
				}
			});
			CrossPromotion crossPromotion = popup.GetComponent<CrossPromotion>();
			crossPromotion.Initialize(location, null);
			crossPromotion.PlayAd(null, () => popup.Close(0), false);
		}
	}
}
