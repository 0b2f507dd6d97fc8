/*
 * Bank bucket that registers two currency keys in the shared key-to-bucket map. On server data it
 * defers to the base class first, then compares the currency amount key.
 */
using System.Collections;
using System.Collections.Generic;


namespace Core
{
	public class BucketBank : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_BANK";

		public const string BANK_CURRENCY_AMMOUNT = "bank_currency_ammount";
		public const string BANK_CURRENCY_GIFT_REGISTRATION = "bank_currency_gift_registration";

		public BucketBank() : base()
		{
		}
		
		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}
		
		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);

			// Dictionary.Add throws on a duplicate key, so these keys must not be registered by
			// any other bucket.
			keyBucketDict.Add(BANK_CURRENCY_AMMOUNT, this);
			keyBucketDict.Add(BANK_CURRENCY_GIFT_REGISTRATION, this);
		}

		public override void HandleBucketServerData(Hashtable data)
		{
			base.HandleBucketServerData(data);

			HandleServerData(data);
		}

		private void HandleServerData(Hashtable data)
		{
			// The loop runs once, with i = 0, so CompareKeysGreater receives the amount key and
			// the string "0".
			for(int i = 0; i < 1; i++)
			{
				// local value greater?
				CompareKeysGreater(data, BANK_CURRENCY_AMMOUNT, i.ToString());
			}
		}
	}
}
