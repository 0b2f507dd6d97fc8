using System;
using Core.Ads;
using Core.Utils;
using UI;
using UnityEngine;

namespace Evrario
{
	/// <summary>
	/// Cross-promotion in place of a banner ad: AdsManager asks through the delegates that
	/// ConfigureCrossPromotionBannerAds sets. The banner's prefab carries a CrossPromotion.
	/// </summary>
	public static class CrossPromotionBanner
	{
		public const string PREFAB_NAME = "Prefabs/CrossPromotionBanner";

		private static string s_bannerLocation;
		private static CrossPromotion s_banner;

		public static void ConfigureCrossPromotionBannerAds(string bannerLocation)
		{
			s_bannerLocation = bannerLocation;
			MonoSingleton<AdsManager>.Instance.SetCrossPromotionBannerDelegates(Show, CanShow, Destroy);
		}

		private static bool CanShow()
		{
			CrossPromotionLocation location = CrossPromotion.GetShowableLocation(s_bannerLocation);
			return location != null && location.CanShow_AdsBetween();
		}

		/// <summary>
		/// finishCallback runs when the banner has had its time, failCallback when it cannot show.
		/// </summary>
		private static void Show(Action finishCallback, Action failCallback)
		{
			GameObject prefab = Resources.Load<GameObject>(PREFAB_NAME);
			Canvas canvas = MonoSingleton<ScreenManager>.Instance.GetCanvas();
			if (prefab == null || canvas == null)
			{
				failCallback();
				return;
			}
			Destroy();
			s_banner = UnityEngine.Object.Instantiate(prefab, canvas.transform).GetComponent<CrossPromotion>();
			s_banner.Initialize(s_bannerLocation, null);
			s_banner.PlayAd(null, () =>
			{
				Destroy();
				finishCallback();
			}, false);
		}

		private static void Destroy()
		{
			if (s_banner != null)
			{
				UnityEngine.Object.Destroy(s_banner.gameObject);
				s_banner = null;
			}
		}
	}
}
