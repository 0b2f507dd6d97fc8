using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// The server's settings document for a game. Links and push notification texts use the game's
	/// own classes (PlinkoServerObject.GameSettings). gameID is mapped by the game's subclass.
	/// </summary>
	[Serializable]
	public class GameSettings : ServerObjectDocument
	{
		public string gameID;

		public XPSystemSettings xpSystemSettings = new XPSystemSettings();
		public CrossPromotionSettings crossPromotionSettings = new CrossPromotionSettings();
		public SlowDeviceCheckSettings slowDeviceCheckSettings = new SlowDeviceCheckSettings();
		public PlinkoServerObject.GameSettings.Links links = new PlinkoServerObject.GameSettings.Links();
		public PlinkoServerObject.GameSettings.PushNotificationInfo[] pushNotificationInfos;
		public PlinkoServerObject.GameSettings.PushNotificationInfo[] inProgressPushNotificationInfos;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("xp_system_settings", () => xpSystemSettings);
			AddMapping("cross_promotion_settings", () => crossPromotionSettings);
			AddMapping("slow_device_check_settings", () => slowDeviceCheckSettings);
			AddMapping("links", () => links);
			AddMapping("push_notification_infos", () => pushNotificationInfos);
			AddMapping("in_progress_push_notification_infos", () => inProgressPushNotificationInfos);
		}

		[Serializable]
		public class XPSystemSettings : ServerObjectBase
		{
			/// <summary>
			/// On until the server says otherwise: switched off, the saved item choices are wiped.
			/// </summary>
			public bool xpSystemOn = true;
			public float xpModifier;
			public int forceFTUEAfterXLevels;
			public CustomiseSetting[] customiseSettings;

			protected override void AddMappings()
			{
				AddMapping("xp_system_on", () => xpSystemOn);
				AddMapping("xp_modifier", () => xpModifier);
				AddMapping("force_ftue_after_x_levels", () => forceFTUEAfterXLevels);
				AddMapping("customise_settings", () => customiseSettings);
			}
		}

		/// <summary>
		/// One tab of the customise screen: an inventory category and its title's text key.
		/// </summary>
		[Serializable]
		public class CustomiseSetting : ServerObjectBase
		{
			public string customiseCategories;
			public string customiseCategoriesLocalisationName;

			protected override void AddMappings()
			{
				AddMapping("customise_categories", () => customiseCategories);
				AddMapping("customise_categories_localisation_name", () => customiseCategoriesLocalisationName);
			}
		}

		/// <summary>
		/// Times in milliseconds.
		/// </summary>
		[Serializable]
		public class CrossPromotionSettings : ServerObjectBase
		{
			public long maxAdDownloadTime;
			public long videoCacheExpireTime;

			protected override void AddMappings()
			{
				AddMapping("max_ad_download_time", () => maxAdDownloadTime);
				AddMapping("video_cache_expire_time", () => videoCacheExpireTime);
			}
		}

		/// <summary>
		/// A device is slow when its frame rate over slowDeviceFrameCountTest frames stays under the threshold.
		/// </summary>
		[Serializable]
		public class SlowDeviceCheckSettings : ServerObjectBase
		{
			public int slowDeviceFrameThreshold = 28;
			public int slowDeviceFrameCountTest = 100;

			protected override void AddMappings()
			{
				AddMapping("slow_device_frame_threshold", () => slowDeviceFrameThreshold);
				AddMapping("slow_device_frame_count_test", () => slowDeviceFrameCountTest);
			}
		}
	}
}
