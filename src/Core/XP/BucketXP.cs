/*
 * Declares an XP bucket that claims the experience, level and FTUE-seen keys and identifies itself
 * by its bucket key.
 */
using System.Collections.Generic;

namespace Core.XP
{
    public class BucketXP : BucketBase
    {
        private const string BUCKET_KEY = "BUCKET_XP";

        public const string EXPERIENCE = "experience";
        public const string LEVEL = "level";

        public const string HAS_SEEN_FTUE = "has_seen_ftue";

        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            // Dictionary.Add throws if any bucket has already registered one of these keys, so
            // each key maps to a single bucket.
            keyBucketDict.Add(EXPERIENCE, this);
            keyBucketDict.Add(LEVEL, this);
            keyBucketDict.Add(HAS_SEEN_FTUE, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
