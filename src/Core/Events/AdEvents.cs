
/*
 * Static ad events that any code can subscribe to. The availability events carry a bool, and the
 * shown and started-show events carry nothing. Each Send method raises its event synchronously on
 * the caller's thread. When nothing is subscribed the event is null, so the check skips the call
 * instead of throwing NullReferenceException. Subscribers stay registered until they remove
 * themselves, because the events are static.
 */
namespace Core.Events
{
	public class AdEvents
	{
		public delegate void AvailabilityEvent(bool available);
		public delegate void BasicEvent();
		
		public static event AvailabilityEvent RewardAdAvailability;
		public static event AvailabilityEvent InterstitialAdAvailability;
		/// <summary>
		/// AdsAvailability has its own Send method and is raised separately from the reward and
		/// interstitial availability events.
		/// </summary>
		public static event AvailabilityEvent AdsAvailability;

		public static event BasicEvent RewardAdShown;
		public static event BasicEvent InterstitialAdShown;
		public static event BasicEvent CrossPromotionAdShown;
		public static event BasicEvent CrossPromotionAdStartedShow;

		/// <summary>
		/// AdShown and AdStartedShow are separate from the cross-promotion events, so raising one
		/// does not raise the other.
		/// </summary>
		public static event BasicEvent AdShown;
		public static event BasicEvent AdStartedShow;

		public static void SendRewardAdAvailabilityEvent(bool available)
		{
			if(RewardAdAvailability != null)
			{
				RewardAdAvailability(available);
			}
		}

		public static void SendInterstitialAdAvailabilityEvent(bool available)
		{
			if(InterstitialAdAvailability != null)
			{
				InterstitialAdAvailability(available);
			}
		}

		public static void SendAdsAvailableEvent(bool available)
		{
			if(AdsAvailability != null)
			{
				AdsAvailability(available);
			}
		}

		public static void SendRewardAdShownEvent()
		{
			if(RewardAdShown != null)
			{
				RewardAdShown();
			}
		}

		public static void SendInterstitialAdShownEvent()
		{
			if(InterstitialAdShown != null)
			{
				InterstitialAdShown();
			}
		}

		public static void SendCrossPromotionAdShownEvent()
		{
			if(CrossPromotionAdShown != null)
			{
				CrossPromotionAdShown();
			}
		}

		public static void SendCrossPromotionAdStartedShowEvent()
		{
			if(CrossPromotionAdStartedShow != null)
			{
				CrossPromotionAdStartedShow();
			}
		}

		public static void SendAdShownEvent()
		{
			if(AdShown != null)
			{
				AdShown();
			}
		}

		public static void SendAdStartedShowEvent()
		{
			if(AdStartedShow != null)
			{
				AdStartedShow();
			}
		}
	}
}
