using System.Collections.Generic;

namespace Evrario.Utils
{
	/// <summary>
	/// The cross-promotion interstitial's boot counters, per location. They stay on the device.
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
		}

		public override bool GetAllowsCloudSave()
		{
			return false;
		}
	}
}
