/*
 * Groups server-driven settings types. GameSettings has no members of its own, only nested
 * classes. Each nested ServerObjectBase subclass declares public fields and, in AddMappings, pairs
 * each server key string with the field picked by the lambda. The keys are matched as written, so
 * renaming a field leaves its key unchanged.
 */
using System;
using System.Linq.Expressions;
using Evrario;

namespace PlinkoServerObject
{
	public class GameSettings
	{
		[Serializable]
		public class RatingsSettings : ServerObjectBase
		{
			/// <summary>
			/// Fields with initialisers hold these values on a new instance, before any mapped data
			/// is applied.
			/// </summary>
			public int ratingReviewThreshold = 2;
			public int ratingSessionsSinceUpdate = 5;
			public int ratingsessionsSinceNotNow = 5;
			public int ratingTimesHighScoreBeaten = 4;

			protected override void AddMappings ()
			{
				AddMapping<int>("rating_review_threshold", () => ratingReviewThreshold);
				AddMapping<int>("rating_sessions_since_update", () => ratingSessionsSinceUpdate);
				AddMapping<int>("rating_sessions_since_not_now", () => ratingsessionsSinceNotNow);
				AddMapping<int>("rating_times_high_score_beaten", () => ratingTimesHighScoreBeaten);
			}
		}

		[Serializable]
		public class AdSettings : ServerObjectBase
		{
			/// <summary>
			/// Fields without initialisers start at 0 until mapped.
			/// </summary>
			public int maxGamesBetweenInterstitials;
			public int maxChallengesBetweenInterstitials;
			public long interstitialStartDelay;
			public int minTimeBetweenInterstitialChallenges;
			public long rewardAdInterstitialCooldown;
			public long timeSinceLastEndlessRoundInterstitial;
			public long timeSinceStartEndlessRoundInterstitial;
			public long interstitialGlobalCooldown;
			public int firstTimeInterstitialStartDelay;

			protected override void AddMappings()
			{
				// The keys here mix casing: the first two and the last two are camelCase, and the
				// rest are snake_case. Each must equal the server's key exactly.
				AddMapping<long>("timeSinceLastEndlessRoundInterstitial", () => timeSinceLastEndlessRoundInterstitial);
				AddMapping<long>("timeSinceStartEndlessRoundInterstitial", () => timeSinceStartEndlessRoundInterstitial);
				AddMapping<int>("max_games_between_interstitials", () => maxGamesBetweenInterstitials);
				AddMapping<int>("max_challenges_between_interstitials", () => maxChallengesBetweenInterstitials);
				AddMapping<long>("interstitial_start_delay", () => interstitialStartDelay);
				AddMapping<int>("min_time_between_interstitial_challenges", () => minTimeBetweenInterstitialChallenges);
				AddMapping<long>("reward_ad_interstitial_cooldown", () => rewardAdInterstitialCooldown);
				AddMapping<long>("interstitialGlobalCooldown", () => interstitialGlobalCooldown);
				AddMapping<int>("firstTimeInterstitialStartDelay", () => firstTimeInterstitialStartDelay);
			}
		}

		[Serializable]
		public class IntersitialLocation : ServerObjectBase
		{
			/// <summary>
			/// A named location paired with a show flag. Both start as null and false.
			/// </summary>
			public string location;
			public bool canShow;

			protected override void AddMappings()
			{
				AddMapping<string>("location", () => location);
				AddMapping<bool>("canShow", () => canShow);
			}
		}

		[Serializable]
		public class Links : ServerObjectBase
		{
			/// <summary>
			/// Store link fields start as empty strings rather than null, so code reading an
			/// unmapped link gets "".
			/// </summary>
			public string appstoreAmazonURL = string.Empty;
			public string appstoreIOSURL = string.Empty;
			public string appstoreAndroidURL = string.Empty;
			public string appstoreURL = string.Empty;

			protected override void AddMappings()
			{
				AddMapping<string>("appstore_amazon_URL", () => appstoreAmazonURL);
				AddMapping<string>("appstore_IOS_URL", () => appstoreIOSURL);
				AddMapping<string>("appstore_android_URL", () => appstoreAndroidURL);
				AddMapping<string>("appstore_URL", () => appstoreURL);
			}
		}

		[Serializable]
		public class PushNotificationInfo : ServerObjectBase
		{
			/// <summary>
			/// Stored as a long, so values past the int limit fit. In milliseconds that limit is
			/// about 24.8 days.
			/// </summary>
			public long timeInMilliSeconds;
			public string title;
			public string message;

			protected override void AddMappings()
			{
				AddMapping<long>("time_in_milli_seconds", () => timeInMilliSeconds);
				AddMapping<string>("title", () => title);
				AddMapping<string>("message", () => message);				
			}
		}
	}
}
