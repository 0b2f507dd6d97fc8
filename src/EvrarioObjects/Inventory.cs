using System;
using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// The player's inventory on the server: how many of each item, by item code.
	/// </summary>
	[Serializable]
	public class Inventory : ServerObjectDocument
	{
		public Dictionary<string, int> balances = new Dictionary<string, int>();

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("balances", () => balances);
		}

		/// <summary>
		/// 0 for an item the player has never had.
		/// </summary>
		public int GetInventoryItemBalance(string itemCode)
		{
			int balance;
			return balances.TryGetValue(itemCode, out balance) ? balance : 0;
		}
	}
}
