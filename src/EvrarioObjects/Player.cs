using System;
using Evrario;

namespace EvrarioObjects
{
	[Serializable]
	public class Player : ServerObjectDocument
	{
		/// <summary>
		/// The country the server holds for the player.
		/// </summary>
		public string countryCode;

		/// <summary>
		/// Where the player came from (the ad campaign that brought the install).
		/// </summary>
		[Serializable]
		public class Acquisition
		{
			public string campaign;
		}

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("country_code", () => countryCode);
		}
	}
}
