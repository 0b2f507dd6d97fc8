/*
 * Products bucket that registers one key in the shared key-to-bucket map, after the base class
 * adds its own keys.
 */
using System.Collections.Generic;

namespace Core
{
	public class BucketProducts : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_PRODUCTS";
		
		public const string UPGRADE_RESTORE_REQUIRED = "upgrade_restore_required";

		public BucketProducts() : base()
		{
		}
		
		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			
			keyBucketDict.Add(UPGRADE_RESTORE_REQUIRED, this);
		}
	}
}
