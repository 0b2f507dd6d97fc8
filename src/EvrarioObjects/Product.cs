using System;
using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// Something the player can buy: with currency (its costs) or through the platform store (it
	/// requires a store receipt). Its side effects are the inventory items it grants.
	/// </summary>
	[Serializable]
	public class Product : ServerObjectDocument
	{
		public string code;
		public string clientID;
		public string name;
		public bool consumable;
		public bool requiresStoreReceipt;
		public bool showInShop;
		public Cost[] costs;
		public SideEffect[] sideEffects;

		/// <summary>
		/// The store's price, set from the store's products (not sent by the server).
		/// </summary>
		public decimal price;
		public string localizedPrice;
		public string currencyCode;

		[Serializable]
		public class Cost : ServerObjectBase
		{
			/// <summary>
			/// "currency" for a price in a currency of the bank.
			/// </summary>
			public string relatedObjectType;
			public string relatedCode;
			public int value;

			protected override void AddMappings()
			{
				AddMapping("related_object_type", () => relatedObjectType);
				AddMapping("related_code", () => relatedCode);
				AddMapping("value", () => value);
			}
		}

		[Serializable]
		public class SideEffect : ServerObjectBase
		{
			public string relatedCode;
			public int quantity;

			protected override void AddMappings()
			{
				AddMapping("related_code", () => relatedCode);
				AddMapping("quantity", () => quantity);
			}
		}

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("code", () => code);
			AddMapping("client_id", () => clientID);
			AddMapping("name", () => name);
			AddMapping("consumable", () => consumable);
			AddMapping("requires_store_receipt", () => requiresStoreReceipt);
			AddMapping("show_in_shop", () => showInShop);
			AddMapping("costs", () => costs);
			AddMapping("side_effects", () => sideEffects);
		}

		/// <summary>
		/// The codes of the inventory items the product grants.
		/// </summary>
		public List<string> GetInventoryItemCodes()
		{
			List<string> codes = new List<string>();
			foreach (SideEffect sideEffect in sideEffects ?? new SideEffect[0])
			{
				codes.Add(sideEffect.relatedCode);
			}
			return codes;
		}

		/// <summary>
		/// The price in currency: the first currency cost, or 0 when there is none.
		/// </summary>
		public int GetCost()
		{
			Cost cost = GetCurrencyCost();
			return cost != null ? cost.value : 0;
		}

		/// <summary>
		/// The currency of GetCost, or an empty string when there is none.
		/// </summary>
		public string GetCostCurrency()
		{
			Cost cost = GetCurrencyCost();
			return cost != null ? cost.relatedCode : string.Empty;
		}

		private Cost GetCurrencyCost()
		{
			return Array.Find(costs ?? new Cost[0], cost => cost.relatedObjectType == "currency");
		}
	}
}
