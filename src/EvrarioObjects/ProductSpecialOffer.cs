using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// An offer of a product, shown at its locations once all its triggers hold, at most repeatCount
	/// more times (-1: always) with the cooldowns (milliseconds, boots, sessions) between showings.
	/// </summary>
	[Serializable]
	public class ProductSpecialOffer : ServerObjectDocument
	{
		public string productCode;
		/// <summary>
		/// A product that, when bought, also makes the offer void.
		/// </summary>
		public string oldProductCode;
		/// <summary>
		/// Relative to the offer image host.
		/// </summary>
		public string imageURL;
		public string[] locations;
		public int repeatCount;
		public long cooldownTimer;
		public int cooldownBoots;
		public int cooldownSessions;
		public Trigger[] triggers = new Trigger[0];

		/// <summary>
		/// A condition (boot_count, session_count, time_since_...) that must reach value.
		/// </summary>
		[Serializable]
		public class Trigger : ServerObjectBase
		{
			public string conditionType;
			public long value;

			protected override void AddMappings()
			{
				AddMapping("condition_type", () => conditionType);
				AddMapping("value", () => value);
			}
		}

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("product_code", () => productCode);
			AddMapping("old_product_code", () => oldProductCode);
			AddMapping("image_url", () => imageURL);
			AddMapping("locations", () => locations);
			AddMapping("repeat_count", () => repeatCount);
			AddMapping("cooldown_timer", () => cooldownTimer);
			AddMapping("cooldown_boots", () => cooldownBoots);
			AddMapping("cooldown_sessions", () => cooldownSessions);
			AddMapping("triggers", () => triggers);
		}
	}
}
