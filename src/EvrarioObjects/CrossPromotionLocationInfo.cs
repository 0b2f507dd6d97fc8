using System;
using System.Collections;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// A place in the game where cross-promotion shows (its name is one of CrossPromotionLocations),
	/// with its switches and the extra parameters of its rules (see CrossPromotionLocation.EXTRAPARAM_*).
	/// </summary>
	[Serializable]
	public class CrossPromotionLocationInfo : ServerObjectDocument
	{
		public string name;
		public bool showAds;
		public bool mute;
		/// <summary>
		/// The rotation starts again from the first ad each day.
		/// </summary>
		public bool dailyReset;
		public Hashtable extraParams;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("name", () => name);
			AddMapping("show_ads", () => showAds);
			AddMapping("mute", () => mute);
			AddMapping("daily_reset", () => dailyReset);
			AddMapping("extra_params", () => extraParams);
		}
	}
}
