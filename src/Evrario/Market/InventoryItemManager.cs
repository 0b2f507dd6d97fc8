/*
 * Holds inventory item definitions (items, groups, categories and rarities) and the player's
 * latest inventory response from InventoryServer. It answers ownership and quantity questions by
 * combining cached balances with MutationHistoryManager values. Init creates the server, requests
 * definitions and inventory, and subscribes to new-player and account-swap events that repeat both
 * requests. SetInventoryItems rebuilds the definition lookups, while the inventory callbacks
 * replace the stored response handler, and each path raises its own fetched event.
 * PurchaseInventoryItemsFromProduct records a product's side effects as inventory mutations and
 * sends one spend analytics event per cost.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Core.Analytics;
using Core.Events;
using Core.Utils;
using Core.Debugging;

using EvrarioObjects;
using FenvaDex;
using Evrario.Utils;

namespace Evrario.Market
{
    public class InventoryItemManager : MonoSingleton<InventoryItemManager>, InventoryServer.IDelegate
    {
        private const int INVENTORY_REQUEST_CACHE_TIME = 540000;

        InventoryServer m_inventoryServer;

        List<InventoryItem> m_inventoryItems;
        Dictionary<string, InventoryItem> m_inventoryItemsByCode;
        Dictionary<string, InventoryGroup> m_inventoryGroups;
        Dictionary<string, InventoryCategory> m_inventoryCategories;
        List<ItemRarity> m_itemRarities;

        InventoryItems m_inventoryItemControl;

        // ResponseObjectHandler responsible for passing data when server call returns
        private ResponseObjectHandler m_responseObjectHandler;

        public InventoryItemManager()
        {
        }

        protected override void Init()
        {
            m_inventoryServer = new InventoryServer(this);
            m_inventoryServer.GetInventoryItems();
            m_inventoryServer.GetInventory();

            EvrarioEvents.NewPlayer += HandleNewPlayer;
            EvrarioEvents.PlayerSwappedAccount += HandleSwappedAccount;
        }

        /// <summary>
        /// A null argument is ignored, so an existing override stays in place.
        /// </summary>
        public void SetInventoryItemControlOverride(InventoryItems items)
        {
            if (items != null)
            {
                m_inventoryItemControl = items;
            }
        }

        public InventoryItems GetInventoryItemControl()
        {
            return m_inventoryItemControl;
        }

        private void HandleNewPlayer(Player player)
        {
            m_inventoryServer.GetInventoryItems();
            m_inventoryServer.GetInventory();
        }

        private void HandleSwappedAccount(Player player)
        {
            m_inventoryServer.GetInventoryItems();
            m_inventoryServer.GetInventory();
        }

        /// <summary>
        /// Same lookup as for the bank: the first hit of the stored response, else the helper
        /// object, else null when no response has arrived yet.
        /// </summary>
        private Inventory GetInventoryObjectFromCache()
        {
            Inventory playerInventory = null;

            if (m_responseObjectHandler != null)
            {
				playerInventory = m_responseObjectHandler.GetHitFromIndex<Inventory>(0);

				// Fallback in case hit in handler failed
				if (playerInventory == null)
				{
					playerInventory = m_responseObjectHandler.GetHelperObject<Inventory>();
				}
            }

            return playerInventory;
        }

        /// <summary>
        /// Returns true as soon as any of the product's item codes has a positive balance in either
        /// the cached inventory or MutationHistoryManager. A product with no codes, or no cached
        /// inventory yet, gives false.
        /// </summary>
        public bool HasPurchasedProduct(Product product)
        {
            List<string> inventoryItemCodes = product.GetInventoryItemCodes();
            Inventory playerInventory = GetInventoryObjectFromCache();

            if (playerInventory != null && inventoryItemCodes != null && inventoryItemCodes.Count > 0)
            {
                foreach(string invItemCode in inventoryItemCodes)
                {
					if (playerInventory.GetInventoryItemBalance(invItemCode) > 0
						|| MutationHistoryManager.Instance.GetInventoryItemBalance(invItemCode) > 0)
					{
						return true;
					}
                }
            }

            return false;
        }

        /// <summary>
        /// Categories are keyed by code but items reference them by objectID, so the code is first
        /// resolved to a category whose objectID is compared with each item's categoryID. The code
        /// must name a loaded category, because the indexer throws for a missing key; before
        /// definitions load, an empty list is returned.
        /// </summary>
        public List<InventoryItem> GetInventoryItemsByCategory(string categoryCode)
        {
			List<InventoryItem> invItems = new List<InventoryItem>();

			if (m_inventoryItems != null)
			{
				var categoryItem = m_inventoryCategories[categoryCode];

				foreach (var inventoryItem in m_inventoryItems)
				{
					if (inventoryItem.categoryID == categoryItem.objectID)
					{
						invItems.Add(inventoryItem);
					}
				}
			}

            return invItems;
        }

        /// <summary>
        /// Reverse lookup by linear scan with no break, so if several categories share an ID the
        /// last one enumerated wins. An empty string means no match or no data.
        /// </summary>
        public string GetCategoryCode(string categoryID)
        {
            string code = string.Empty;

            if (m_inventoryCategories == null)
            {
                return code;
            }

            foreach (KeyValuePair<string, InventoryCategory> kvp in m_inventoryCategories)
            {
                InventoryCategory cat = kvp.Value;
                if (cat.objectID == categoryID)
                {
                    code = cat.code;
                }
            }

            return code;
        }

        /// <summary>
        /// Returns the first item with that clientID, or null if none matches or definitions have
        /// not loaded.
        /// </summary>
        public InventoryItem GetInventoryItemWithClientID(string clientID)
		{
			if (m_inventoryItems != null)
			{
				foreach (var inventoryItem in m_inventoryItems)
				{
					if (inventoryItem.clientID == clientID)
					{
						return inventoryItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Cached balance plus the mutation, with no clamping. Example: cached 2 and mutation 1
		/// give 3, and an item missing from the cache counts as 0. invItem must be non-null.
		/// </summary>
		public int GetPlayerInventoryQuantityOfInventoryItem(InventoryItem invItem)
        {
			int quantity = 0;
			Inventory playerInventory = GetInventoryObjectFromCache();

			if (playerInventory != null && playerInventory.balances.ContainsKey(invItem.code))
			{
				quantity = playerInventory.balances[invItem.code];
			}

			quantity += MutationHistoryManager.Instance.GetInventoryMutation(invItem.code);

			return quantity;
        }

		public InventoryItem GetInventoryItem(string code)
		{
			if (m_inventoryItemsByCode != null && m_inventoryItemsByCode.ContainsKey(code))
			{
				return m_inventoryItemsByCode[code];
			}
			return null;
		}

		/// <summary>
		/// For each item with a matching clientID, scans the rarities for its itemRarityID and
		/// returns the first hit. If a matching item has no rarity, later items with the same
		/// clientID are still tried.
		/// </summary>
		public ItemRarity GetInventoryItemRarietyWithClientID(string clientID)
		{
			if (m_inventoryItems != null)
			{
				foreach (var inventoryItem in m_inventoryItems)
				{
					if (inventoryItem.clientID == clientID)
					{
						foreach (var itemRarity in m_itemRarities)
						{
							if (inventoryItem.itemRarityID == itemRarity.objectID)
							{
								return itemRarity;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the stored list itself; a caller holding it keeps the old list after
		/// SetInventoryItems replaces it.
		/// </summary>
		public List<InventoryItem> GetInventoryItems()
		{
			return m_inventoryItems;
		}

		/// <summary>
		/// Records inventory only; the currency cost is booked separately by
		/// ProductManager.BuyProduct. Nothing happens, analytics included, when sideEffects is
		/// null.
		/// </summary>
		public void PurchaseInventoryItemsFromProduct(Product product)
        {
			if (product.sideEffects != null)
			{
				// Each non-null side effect is recorded as a local inventory mutation; the costs
				// are reported once for the whole purchase.
				for (int i = 0; i < product.sideEffects.Length; i++)
				{
					var sideEffect = product.sideEffects[i];

					if (sideEffect != null)
					{
						// for now can't determine inventory item type, so assuming it is an inventory item
						// only option at the moment
						MutationHistoryManager.Instance.DoInventoryTransaction(sideEffect.relatedCode, sideEffect.quantity);
					}
				}
				SendPurchaseAnalyticEvent(product);
			}
		}

        /// <summary>
        /// Sends one event per cost, and every event of one call carries the same fresh GUID as
        /// purchase_id. For these purchases is_cash_spend is false and cost_value_usd is 0.
        /// </summary>
        private void SendPurchaseAnalyticEvent(Product product)
        {
            if(product == null || product.costs == null)
            {
                return;
            }
			Guid uniqueGUID = Guid.NewGuid();
			string guidString = uniqueGUID.ToString();

			foreach(Product.Cost currentCost in product.costs)
            {
				Dispatcher.Param p1 = new Dispatcher.Param { name = "product_code", value = product.code };
				Dispatcher.Param p2 = new Dispatcher.Param { name = "purchase_id", value = guidString };
				Dispatcher.Param p3 = new Dispatcher.Param { name = "is_cash_spend", value = false };
				Dispatcher.Param p4 = new Dispatcher.Param { name = "cost_code", value = currentCost.relatedCode };
				Dispatcher.Param p5 = new Dispatcher.Param { name = "cost_type", value = currentCost.relatedObjectType };
				Dispatcher.Param p6 = new Dispatcher.Param { name = "cost_value", value = currentCost.value };
				Dispatcher.Param p7 = new Dispatcher.Param { name = "cost_value_usd", value = 0 };

				Dispatcher.SendEvent("evrario_purchase_spend", p1, p2, p3, p4, p5, p6, p7);
            }
        }

        #region InventoryServer.IDelegate
        /// <summary>
        /// Live and cached inventory responses are handled the same way: both replace the handler
        /// and raise the inventory-fetched event.
        /// </summary>
        public void InventorySuccess(ResponseObjectHandler responseObjectHandler)
        {
            m_responseObjectHandler = responseObjectHandler;
            InventoryEvents.SendInventoryFetchedEvent();
        }

        public void InventoryCacheSuccess(ResponseObjectHandler responseObjectHandler)
        {
            m_responseObjectHandler = responseObjectHandler;
            InventoryEvents.SendInventoryFetchedEvent();
        }

		public void FailedInventory()
		{
		}

        /// <summary>
        /// Rebuilds every lookup from scratch and drops null entries. Items and categories are
        /// keyed by code, groups by objectID, and rarities are kept as the passed list. All four
        /// lists must be non-null, and a duplicate key makes Dictionary.Add throw. The fetched
        /// event is raised only after all lookups are built.
        /// </summary>
        public void SetInventoryItems(List<InventoryItem> inventoryitems, List<InventoryGroup> inventoryGroups, List<InventoryCategory> inventoryCategories, List<ItemRarity> itemRarities)
        {
			m_inventoryItems = new List<InventoryItem>();
			m_inventoryItemsByCode = new Dictionary<string, InventoryItem>();
			for (int i = 0; i < inventoryitems.Count; i++)
			{
				InventoryItem invItem = inventoryitems[i];
				if (invItem != null)
				{
					m_inventoryItems.Add(invItem);
					m_inventoryItemsByCode.Add(invItem.code, invItem);
				}
			}

			m_inventoryGroups = new Dictionary<string, InventoryGroup>();
			for (int j = 0; j < inventoryGroups.Count; j++)
			{
				InventoryGroup group = inventoryGroups[j];
				if (group != null)
				{
					m_inventoryGroups.Add(group.objectID, group);
				}
			}

			m_inventoryCategories = new Dictionary<string, InventoryCategory>();
			for (int k = 0; k < inventoryCategories.Count; k++)
			{
				InventoryCategory category = inventoryCategories[k];
				if (category != null)
				{
					m_inventoryCategories.Add(category.code, category);
				}
			}

			m_itemRarities = itemRarities;

            EvrarioEvents.SendInventoryItemsFetchedEvent();
        }

		public void FailedInventoryItems()
		{
		}
        #endregion
    }
}
