using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	public static class InventoryRequests
	{
		/// <summary>
		/// The player's inventory: the answer's hit is the Inventory.
		/// </summary>
		public static void GetInventory(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
		{
			options.Queue("GET", "inventory", errorCallback, successCallback, cacheCallback);
		}

		/// <summary>
		/// The item catalogue: the answer's hits are the items, its helpers the groups, categories and rarities.
		/// </summary>
		public static void GetInventoryItems(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "inventory/items", errorCallback, successCallback);
		}
	}
}
