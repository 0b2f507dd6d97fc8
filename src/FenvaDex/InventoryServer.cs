/*
 * Fetches the player's inventory and the item catalogue for one IDelegate, each request in the
 * group that GetRequestGroup returns. The inventory answer is handed on untouched, and a cached
 * copy may come first to InventoryCacheSuccess. The catalogue answer is split before it reaches
 * SetInventoryItems: the items come from its hits, and the groups, categories and rarities from
 * its helper objects. Errors reach FailedInventory or FailedInventoryItems without the error
 * table.
 */
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using System.Collections.Generic;

namespace FenvaDex {
    
    /// <summary>
    /// Inventory server.
    /// Gets the item catalogue and the player's inventory from the FenvaDex.
    /// </summary>
    public class InventoryServer : BaseServer {
        
        /// <summary>
        /// Inventory Server Delegate Interface.
        /// </summary>
        public interface IDelegate {
            void InventorySuccess(Evrario.ResponseObjectHandler responseObjectHandler);
            
            /// <summary>
            /// An older answer from the cache, while the FenvaDex is asked.
            /// </summary>
            void InventoryCacheSuccess(Evrario.ResponseObjectHandler responseObjectHandler);
            void FailedInventory();
            void SetInventoryItems(List<InventoryItem> inventoryitems, List<InventoryGroup> inventoryGroups, List<InventoryCategory> inventoryCategories, List<ItemRarity> itemRarities);
            void FailedInventoryItems();
        }
        
        private IDelegate m_delegate;
        
        /// <summary>
        /// The same object goes to the base as a RequestBaseBehaviour; the as cast gives null when
        /// the delegate is not one.
        /// </summary>
        public InventoryServer(IDelegate myDelegate) : base( myDelegate as RequestBaseBehaviour ) {
            m_delegate = myDelegate;
        }
        
        public void GetInventory() {
            InventoryRequests.GetInventory(new BaseOptions { requestGroupId = GetRequestGroup() },
                                           errorTable => m_delegate.FailedInventory(),
                                           m_delegate.InventorySuccess,
                                           m_delegate.InventoryCacheSuccess);
        }
        
        /// <summary>
        /// Gets the catalogue: the items are the answer's hits, the groups, categories and rarities its helpers.
        /// </summary>
        public void GetInventoryItems() {
            // Unlike GetInventory, this passes no cache callback, so the delegate hears only the
            // live answer or the failure.
            InventoryRequests.GetInventoryItems(new BaseOptions { requestGroupId = GetRequestGroup() },
                                                errorTable => m_delegate.FailedInventoryItems(),
                                                objHandler => {
                                                    // Hits that GetHitFromIndex returns as null are left
                                                    // out, so the list can be shorter than GetNumHits;
                                                    // for example 5 hits with one null give 4 items.
                                                    List<InventoryItem> items = new List<InventoryItem>();
                                                    for (int i = 0; i < objHandler.GetNumHits(); i++) {
                                                        InventoryItem item = objHandler.GetHitFromIndex<InventoryItem>(i);
                                                        if (item != null) {
                                                            items.Add(item);
                                                        }
                                                    }
                                                    // The helper lists come straight from the answer,
                                                    // unfiltered, in the order SetInventoryItems
                                                    // declares: groups, categories, rarities.
                                                    m_delegate.SetInventoryItems(items,
                                                                                 objHandler.GetHelperObjects<InventoryGroup>(),
                                                                                 objHandler.GetHelperObjects<InventoryCategory>(),
                                                                                 objHandler.GetHelperObjects<ItemRarity>());
                                                });
        }
    }
}
