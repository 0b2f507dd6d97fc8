/*
 * Maps the local notifications key to this bucket in a shared key-to-bucket map and reports the
 * bucket's own key.
 */
using System.Collections.Generic;

using Core.Utils;


namespace Core.Notifications {

	public class BucketNotifications : BucketBase {
		const string BUCKET_KEY = "NOTIFICATIONS";
		public const string LOCAL_NOTIFICATIONS = "local_notifications";
                
		public override void AddKeys( Dictionary<string, BucketBase> keyBucketDict ) {
			base.AddKeys( keyBucketDict );
			//REGISTER NEW KEYS HERE
			keyBucketDict.Add( LOCAL_NOTIFICATIONS, this );
		}
        
		public override string GetBucketKey() {
			return BUCKET_KEY;
		}
	}
}
