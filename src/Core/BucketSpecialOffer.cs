using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Offer tracking keys. They are stored in this bucket and are not cloud saved.
	/// </summary>
	public class BucketSpecialOffer : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_SPECIAL_OFFER";
		
		// KEYS
		public const string SESSION_COUNT 							= "session_count";							// the total number of times the app had a session
		public const string BOOT_COUNT 								= "boot_count";								// the total number of times the app has been booted
		
		public const string INSTALL_TIME 							= "install_time";							// the time the app was installed
		
		public const string SESSION_START_TIME 						= "session_start_time";						// the time the last session started
		public const string LAST_OFFER_TIME 						= "last_offer_time";						// the last time a offer was shown

		/// <summary>
		/// These are copies of the boot count, session count and time taken when the offer was last
		/// shown. They sit beside the running totals above.
		/// </summary>
		public const string REPEAT_COOLDOWN_BOOTS_AT_LAST_SHOWN 	= "repeat_cooldown_boots_at_last_shown";	// the number of boots at the time of the last time the offer was shown
		public const string REPEAT_COOLDOWN_SESSIONS_AT_LAST_SHOWN	= "repeat_cooldown_sessions_at_last_shown";	// the number of sessions at the time of the last time the offer was shown
		public const string REPEAT_COOLDOWN_LAST_SHOWN_TIME		 	= "repeat_cooldown_last_shown_time";		// the time of the last time the offer was shown
		public const string REPEAT_SHOWN_COUNT						= "repeat_shown_count";						// the number of times the offer has been shown

		public BucketSpecialOffer() : base()
		{
		}
		
		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override bool GetAllowsCloudSave()
		{
			return false;
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so no key name may be registered by more than
		/// one bucket.
		/// </summary>
		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			
			keyBucketDict.Add(SESSION_COUNT, this);
			keyBucketDict.Add(BOOT_COUNT, this);
			
			keyBucketDict.Add(INSTALL_TIME, this);
			
			keyBucketDict.Add(SESSION_START_TIME, this);
			keyBucketDict.Add(LAST_OFFER_TIME, this);
			
			keyBucketDict.Add(REPEAT_COOLDOWN_BOOTS_AT_LAST_SHOWN, this);
			keyBucketDict.Add(REPEAT_COOLDOWN_SESSIONS_AT_LAST_SHOWN, this);
			keyBucketDict.Add(REPEAT_COOLDOWN_LAST_SHOWN_TIME, this);
			keyBucketDict.Add(REPEAT_SHOWN_COUNT, this);
		}
	}
}
