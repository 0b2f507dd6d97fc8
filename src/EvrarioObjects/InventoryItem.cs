using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// An item of the catalogue; clientID names the game's local data for it.
	/// </summary>
	[Serializable]
	public class InventoryItem : ServerObjectDocument
	{
		public string code;
		public string clientID;
		public string categoryID;
		public string itemRarityID;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("code", () => code);
			AddMapping("client_id", () => clientID);
			AddMapping("category_id", () => categoryID);
			AddMapping("item_rarity_id", () => itemRarityID);
		}
	}
}
