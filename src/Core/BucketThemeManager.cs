/*
 * Theme bucket that registers the theme save-data key after the base keys, and reports that it
 * does not allow cloud save.
 */
using System.Collections.Generic;

namespace Core
{
	public class BucketThemeManager : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_THEME_MANAGER";

		public const string CURRENT_THEME_SAVE_DATA = "theme_save_data";

		public BucketThemeManager() : base()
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

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			
			keyBucketDict.Add(CURRENT_THEME_SAVE_DATA, this);
		}
	}
}
