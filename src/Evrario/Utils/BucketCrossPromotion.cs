using System.Collections.Generic;

namespace Evrario.Utils
{
	/// <summary>
	/// What cross-promotion keeps per location: the interstitial's boot counters, and each location's
	/// ad index, ad-list hash and day. They stay on the device.
	/// </summary>
	public class BucketCrossPromotion : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_CROSS_PROMOTION";

		public const string INTERSTITIAL_BOOT_COUNTER = "interstitial_boot_counter";
		public const string INTERSTITIAL_BOOT_FIRST = "interstitial_boot_first";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add(INTERSTITIAL_BOOT_COUNTER, this);
			keyBucketDict.Add(INTERSTITIAL_BOOT_FIRST, this);
			foreach (string location in new[] { CrossPromotionLocations.AMBIENT, CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS,
				CrossPromotionLocations.SETTINGS, CrossPromotionLocations.BANNER, CrossPromotionLocations.FEATURE })
			{
				keyBucketDict.Add("CrossPromotionLocIndex" + location, this);
				keyBucketDict.Add("CrossPromotionLocHash" + location, this);
				keyBucketDict.Add("CrossPromotionLocDay" + location, this);
			}
		}

		public override bool GetAllowsCloudSave()
		{
			return false;
		}
	}
}
