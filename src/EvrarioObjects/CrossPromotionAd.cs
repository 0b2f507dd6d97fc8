using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// One cross-promotion ad for another game, shown at the location whose objectID is locationId.
	/// </summary>
	[Serializable]
	public class CrossPromotionAd : ServerObjectDocument
	{
		public string locationId;
		/// <summary>
		/// "Empty" marks a slot of the rotation that shows nothing.
		/// </summary>
		public string status;
		public string videoUrl;
		/// <summary>
		/// The image's name on the cross-promotion host.
		/// </summary>
		public string backupImageUrl;
		/// <summary>
		/// Where a press on the ad leads (the other game's store page).
		/// </summary>
		public string actionUrl;
		/// <summary>
		/// How long one showing lasts, in milliseconds; 0 lasts until it is closed.
		/// </summary>
		public long timer;
		public int loopCount;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("location_id", () => locationId);
			AddMapping("status", () => status);
			AddMapping("video_url", () => videoUrl);
			AddMapping("backup_image_url", () => backupImageUrl);
			AddMapping("action_url", () => actionUrl);
			AddMapping("timer", () => timer);
			AddMapping("loop_count", () => loopCount);
		}
	}
}
