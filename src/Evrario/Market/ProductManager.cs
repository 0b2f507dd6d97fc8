/*
 * Loads product definitions from ProductServer and hands the codes of those needing a store
 * receipt to AppStore. Products the store returns have their localized price and currency copied
 * over and are marked store-verified. BuyProduct sends receipt products through AppStore and
 * completes other products at once through BankManager, InventoryItemManager and
 * MutationHistoryManager. Store completions go with their receipt to PurchaseServer, or are saved
 * as JSON in PlayerPrefs when no player is authenticated and replayed later. m_purchaseInProgress
 * allows one purchase at a time, and Finish reports the result to the stored callback and resets
 * it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using EvrarioObjects;
using FenvaDex;
using Evrario.Utils;

using Core.Analytics;
using Core.Events;
using Core.Market;
using Core.Utils;
using Core.Debugging;

namespace Evrario.Market
{
    public class ProductManager : MonoSingleton<ProductManager>, AppStore.IDelegate, ProductServer.IDelegate, PurchaseServer.IDelegate
    {
		private const int PRODUCTS_REQUEST_CACHE_TIME = 540000;

		/// <summary>
		/// SUCCESS comes from a local purchase or a confirmed store purchase; CANNOT_AFFORD comes
		/// only from the local path; ERROR comes from store or purchase failures or a missing
		/// no-ads product.
		/// </summary>
		public enum PurchaseResult
		{
			SUCCESS, CANNOT_AFFORD, ERROR
		}

        Products m_products;

        private AppStore m_appStore;
        /// <summary>
        /// Set by BuyProduct and RestorePurchases and invoked by Finish. It is not cleared
        /// afterwards, so later Finish calls reuse it until it is replaced.
        /// </summary>
        private Action<Product, PurchaseResult> m_finishedCallback;

		private ProductServer m_productServer;
		private PurchaseServer m_purchaseServer;

		private bool m_evrarioProductsReady;
		/// <summary>
		/// The subset of m_evrarioProducts that the store returned as available; a receipt product
		/// can be bought only if it is in this list.
		/// </summary>
		private List<Product> m_storeVerifiedProducts = new List<Product>();
		/// <summary>
		/// Every product from the latest server response, rebuilt on each fetch; store-verified
		/// products are moved to its end.
		/// </summary>
		private List<Product> m_evrarioProducts = new List<Product>();
        /// <summary>
        /// Null when idle. Besides blocking overlapping purchases, it decides whether a store
        /// completion is sent as a restore: no purchase in progress means restore.
        /// </summary>
        private Product m_purchaseInProgress;
        /// <summary>
        /// Store completions that could not be sent yet, mirrored in PlayerPrefs under
        /// RESTORE_PREFS_KEY.
        /// </summary>
        private RestoreProductsData m_productsToRestore;

        const string RESTORE_PREFS_KEY = "products_restore";

        #region RestoreProductsData class
        /// <summary>
        /// One saved store completion, holding the arguments later passed to
        /// PurchaseServer.PurchaseAppStoreProduct; restore is true when it arrived with no purchase
        /// in progress.
        /// </summary>
        [Serializable]
        public class ProductData
        {
            public string productDefID; // code
            public string receipt;
            public bool restore;
            public string localisedPrice;
            public string currencyCode;
        }

        /// <summary>
        /// Wraps the list because JsonUtility serializes objects, not a bare list at the top level.
        /// </summary>
        [Serializable]
        public class RestoreProductsData
        {
            public List<ProductData> products = new List<ProductData>();
        }
        #endregion

        /// <summary>
        /// Saved restores are loaded first so the replay at the end has them. That replay runs only
        /// when a player is already authenticated; otherwise it waits for the new-player event.
        /// </summary>
        protected override void Init()
        {
            if (PlayerPrefs.HasKey(RESTORE_PREFS_KEY))
            {
                string productDataString = PlayerPrefs.GetString(RESTORE_PREFS_KEY, string.Empty);
                m_productsToRestore = JsonUtility.FromJson<RestoreProductsData>(productDataString);
            }

            m_productServer = new ProductServer(this);
			m_purchaseServer = new PurchaseServer(this);

			m_products = new Products();
            m_appStore = new AppStore();
            m_appStore.Initialise(this);
				
			GetServerProducts();

            EvrarioEvents.NewPlayer += HandleNewPlayer;
            EvrarioEvents.PlayerSwappedAccount += HandleSwappedAccount;

            if (PlayerHandler.Instance.HasAuthPlayer())
            {
                TryToRestoreSavedRestores();
            }
        }

        /// <summary>
        /// Starts a restore with no callback and sets the upgrade_restore_required flag. While the
        /// flag is set, each store product fetch restores again, until a store completion clears
        /// it.
        /// </summary>
        public void RestorePurchasesOnInitialised()
        {
            RestorePurchases(null);
            SaveDataManager.SetBool("upgrade_restore_required", true);
        }

        private void HandleNewPlayer(Player player)
        {
            GetServerProducts();
            TryToRestoreSavedRestores();
        }

        /// <summary>
        /// Only refreshes products; saved restores are replayed on the new-player path and at Init.
        /// </summary>
        private void HandleSwappedAccount(Player player)
        {
            GetServerProducts();
        }

        private void GetServerProducts(int time = 0)
        {
			m_productServer.GetProducts(time);
        }

		/// <summary>
		/// Special offers go to SpecialOfferManager before the loop. Every non-null product is kept
		/// in m_evrarioProducts, but only those requiring a store receipt are passed to AppStore,
		/// split by consumable, with the product code as the store ID. m_storeVerifiedProducts
		/// stays as it is until the store answers.
		/// </summary>
		private void TryFetchProducts(ResponseObjectHandler objHandler)
		{
			Debugger.Log("TryFetchProducts ", Debugger.Channel.Evrario);
			m_evrarioProducts.Clear();

			SpecialOfferManager.Instance.SetSpecialOffers(objHandler.GetHelperObjects<ProductSpecialOffer>());

			List<string> validNonConsumable = new List<string>();
			List<string> validConsumable = new List<string>();

			for (int i = 0, numhits = objHandler.GetNumHits(); i < numhits; i++)
			{
				Product product = objHandler.GetHitFromIndex<Product>(i);
				if (product != null)
				{
					product.Print("Evrario product: " + product.code + " ", Debugger.Channel.Evrario);

					if (product.requiresStoreReceipt)
					{
						if (product.consumable)
						{
							validConsumable.Add(product.code);
						}
						else
						{
							validNonConsumable.Add(product.code);
						}
					}

					m_evrarioProducts.Add(product);

				}
			}
			m_appStore.FetchProducts(validNonConsumable, validConsumable);
        }

		public void RegisterProducts(Products products)
        {
            m_products = products;
        }

        /// <summary>
        /// The no-ads product is found by client ID from the registered Products. It counts as
        /// bought when InventoryItemManager reports a positive balance for any of its item codes,
        /// and the result is false when the ID is empty or no product matches.
        /// </summary>
        public bool HasPurchasedNoAds()
        {
			bool hasPurchased = false;

			string noAdsProductID = m_products.GetNoAdsProduct();

            if (!string.IsNullOrEmpty(noAdsProductID))
            {
				Product noAdsProduct = GetProductWithClientID(noAdsProductID);

				if (noAdsProduct != null)
				{
				    hasPurchased = InventoryItemManager.Instance.HasPurchasedProduct(noAdsProduct);
				}
            }

			return hasPurchased;
        }

        public Product GetNoAdsProduct()
        {
			Product noAdsProduct = null;

			string noAdsProductID = m_products.GetNoAdsProduct();

			if (!string.IsNullOrEmpty(noAdsProductID))
			{
                noAdsProduct = GetProductWithClientID(noAdsProductID);
			}

			return noAdsProduct;
        }

        /// <summary>
        /// When no no-ads product exists, the callback receives null and ERROR, so finishedCallback
        /// must be non-null in that case.
        /// </summary>
        public void BuyNoAds(Action<Product, PurchaseResult> finishedCallback)
        {
			Product noAdsProduct = GetNoAdsProduct();

            if (noAdsProduct != null)
            {
                BuyProduct(noAdsProduct, finishedCallback);
            }
            else
            {
                finishedCallback.Invoke(noAdsProduct, PurchaseResult.ERROR);
            }
        }

        /// <summary>
        /// Keeps the order of m_evrarioProducts, so store-verified products come after the rest.
        /// </summary>
        public List<Product> GetAllShopProducts()
        {
			List<Product> shopProducts = new List<Product>();

			foreach (Product product in m_evrarioProducts)
			{
				if (product.showInShop)
				{
					shopProducts.Add(product);
				}
			}

			return shopProducts;
        }

        public Product GetProductWithClientID(string clientID)
        {
			foreach (Product product in m_evrarioProducts)
			{
				if (product.clientID == clientID)
				{
					return product;
				}
			}
            return null;
        }

		/// <summary>
		/// Returns the first product whose code matches, or null.
		/// </summary>
		private Product GetEvrarioProduct(string productCode)
		{
            Product foundProduct = null;

			if (m_evrarioProducts != null)
            {
				foundProduct = m_evrarioProducts.Find(
                    delegate (Product item)
                    {
                        return item.code == productCode;
                    });                
			} 

			return foundProduct;
		}

		public Product GetProductFromProductCode(string productCode)
		{
            return GetEvrarioProduct(productCode);
		}

		private Product GetStoreVerifiedProduct(string productCode)
		{
            Product foundProduct = null;

			if (m_storeVerifiedProducts != null)
			{
				foundProduct = m_storeVerifiedProducts.Find(
					delegate (Product item)
					{
						return item.code == productCode;
					});
			}
			return foundProduct;
		}

        /// <summary>
        /// Does nothing for a null product or while another purchase is in progress. A receipt
        /// product that is not in m_storeVerifiedProducts starts no purchase either. In all these
        /// cases the callback is not invoked.
        /// </summary>
        public void BuyProduct(Product product, Action<Product, PurchaseResult> finishedCallback)
        {
			if (product != null)
			{
                Debugger.Log("BuyProduct " + product.code, Debugger.Channel.Evrario);

                if (m_purchaseInProgress == null)
                {
                    m_finishedCallback = finishedCallback;

                    // see if product requires apple validation
					if (product.requiresStoreReceipt)
					{
						// Attempt to find corresponding product in list of verified store products
						Product storeVerifiedProduct = GetStoreVerifiedProduct(product.code);
						if (storeVerifiedProduct != null)
						{
							m_purchaseInProgress = product;
							Debugger.Log("app store buy product id: " + product.code, Debugger.Channel.Evrario);
							m_appStore.BuyProductID(product.code);
						}
					}
					// else simple inventory item to purchase
					else
					{
						// Local purchase: side effects are recorded, the cost is booked as a
						// negative bank mutation, and Finish runs synchronously, so
						// m_purchaseInProgress is set only within this call. Example: a cost of 30
						// records a mutation of -30 in the product's cost currency.
						if (BankManager.Instance.CanAffordProduct(product))
						{
							m_purchaseInProgress = product;

							InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(m_purchaseInProgress);

							MutationHistoryManager.Instance.DoBankTransaction(product.GetCostCurrency(), -product.GetCost());

							Finish(PurchaseResult.SUCCESS);
						}
						else
						{
							Finish(PurchaseResult.CANNOT_AFFORD);
						}
					}
				}
            }
        }

        /// <summary>
        /// Looks the product up by code; an unknown code gives null, which BuyProduct ignores.
        /// </summary>
        public void BuyProduct(string productID, Action<Product, PurchaseResult> finishedCallback)
        {
            Product product = GetEvrarioProduct(productID);
            BuyProduct(product, finishedCallback);
        }

        public Product GetProduct(string productID)
        {
            Product product = GetEvrarioProduct(productID);

            return product;
        }

        /// <summary>
        /// Ignored while a purchase is in progress. The callback is kept for a later Finish call,
        /// and restored store completions arrive through OnAppStorePurchasedComplete.
        /// </summary>
        public void RestorePurchases(Action<Product, PurchaseResult> finishedCallback)
        {
            if (m_purchaseInProgress == null)
            {
                m_finishedCallback = finishedCallback;
                m_appStore.RestorePurchases();
            }
        }

		/// <summary>
		/// The callback receives the in-progress product, which is null for restores, before the
		/// guard is cleared.
		/// </summary>
		private void Finish(PurchaseResult result)
		{
			if (m_finishedCallback != null)
			{
				m_finishedCallback.Invoke(m_purchaseInProgress, result);
			}

            m_purchaseInProgress = null;
		}

        #region IFenvaDex.ProductServer.IDelegate Methods

        /// <summary>
        /// Each purchase in the response has its code removed from the saved restores.
        /// </summary>
        public void PurchaseSuccess(ResponseObjectHandler objHandler)
        {
            int numHits = objHandler.GetNumHits();
            for (int i = 0; i < numHits; i++)
            {
                Purchase purchase = objHandler.GetHitFromIndex<Purchase>(i);

                if (purchase != null)
                {
					// product has purchased, remove from restore, if saved
                    RemoveProductDataFromRestore(purchase.productCode);
                }
            }

			// Attribution and analytics are sent only for a purchase started by BuyProduct, and
			// only in the live environment, using the store price copied in
			// OnFetchedAppStoreProducts.
			if (m_purchaseInProgress != null && Server.Instance.IsCurrentEnvironmentLive())
			{
				AppsFlyerSetup.Instance.ProductPurchased(m_purchaseInProgress.price, m_purchaseInProgress.currencyCode, m_purchaseInProgress.name);

				List<Dispatcher.Param> paramList = new List<Dispatcher.Param>();
				paramList.Add(new Dispatcher.Param("cost_value", m_purchaseInProgress.price));
				paramList.Add(new Dispatcher.Param("cost_code", m_purchaseInProgress.currencyCode));
				paramList.Add(new Dispatcher.Param("name", m_purchaseInProgress.name));

				Dispatcher.SendEvent("appsflyer_product_purchased", paramList.ToArray());
			}

            // Finish runs before the products-fetched event is raised.
            Finish(PurchaseResult.SUCCESS);
            MarketEvents.SendProductsFetchedEvent();

			// Players are often in a rush to purchase and leave the game, so ensure when a purchase is made that the mutations get sent to server ASAP.
			Server.Instance.WriteOutCache();
        }

        public void PurchaseFail()
        {
            Finish(PurchaseResult.ERROR);
        }

        public void GetProductsSuccess(ResponseObjectHandler objHandler)
        {
			TryFetchProducts(objHandler);
        }

        /// <summary>
        /// Cached and live product responses are handled the same way.
        /// </summary>
        public void GetProductsCacheSuccess(ResponseObjectHandler objHandler)
        {
			TryFetchProducts(objHandler);
        }

        public void GetProductsFail()
        {
		}
        #endregion

        #region IFenvaDex.ProductServer.IDelegate AppStore Methods
        /// <summary>
        /// A pending upgrade restore is started first. The verified list is then rebuilt from
        /// scratch. Each available store product whose definition id equals a product code has its
        /// localized price string, ISO currency and numeric price copied onto that product, which
        /// is then added to m_storeVerifiedProducts. Store products with no matching code are
        /// skipped, and the products-fetched event fires once at the end.
        /// </summary>
        public void OnFetchedAppStoreProducts(UnityEngine.Purchasing.ProductCollection appStoreProducts)
        {
			if (SaveDataManager.GetBool("upgrade_restore_required", false))
			{
                RestorePurchases(null);
			}

            Debugger.Log("Found app store products, total: " + appStoreProducts.all.Length, Debugger.Channel.Evrario);

            m_storeVerifiedProducts.Clear();

            for (int i = 0; i < appStoreProducts.all.Length; i++)
            {
                UnityEngine.Purchasing.Product appStoreProduct = appStoreProducts.all[i];

                Debugger.Log("id: " + appStoreProduct.definition.storeSpecificId, Debugger.Channel.Evrario);
                Debugger.Log("has receipt: " + appStoreProduct.hasReceipt, Debugger.Channel.Evrario);
                Debugger.Log("availableToPurchase: " + appStoreProduct.availableToPurchase, Debugger.Channel.Evrario);

                if (appStoreProduct.availableToPurchase)
                {
                    //find shop item data corresponding to product ID
                    Product evrarioProduct = m_evrarioProducts.Find(
                        delegate (Product item)
                    {
                        return item.code == appStoreProduct.definition.id;
                    });

                    if (evrarioProduct != null)
                    {
                        evrarioProduct.localizedPrice = appStoreProduct.metadata.localizedPriceString;
                        evrarioProduct.currencyCode = appStoreProduct.metadata.isoCurrencyCode;
                        evrarioProduct.price = appStoreProduct.metadata.localizedPrice;

                        Debugger.Log("added to m_storeVerifiedProducts, id: " + appStoreProduct.definition.storeSpecificId + ", evrarioProduct.localizedPrice: " + evrarioProduct.localizedPrice, Debugger.Channel.Evrario);

						m_storeVerifiedProducts.Add(evrarioProduct);

                        // move product to end of list
                        m_evrarioProducts.Remove(evrarioProduct);
						m_evrarioProducts.Add(evrarioProduct);

                    }
                }
            }

            MarketEvents.SendProductsFetchedEvent();
        }

		/// <summary>
		/// Submits every saved entry to PurchaseServer without removing it. Entries leave the list
		/// only when PurchaseSuccess names their code, so calling this again submits the remaining
		/// ones again.
		/// </summary>
		private void TryToRestoreSavedRestores()
        {
            Debugger.Log("TryToRestoreSavedRestores", Debugger.Channel.Evrario);
			if (m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count > 0)
            {
				for (int i = 0; i < m_productsToRestore.products.Count; i++)
                {
                    ProductData data = m_productsToRestore.products[i];
                    Debugger.Log("TryToRestoreSavedRestores data: " + data.productDefID, Debugger.Channel.Evrario);

                    m_purchaseServer.PurchaseAppStoreProduct(data.productDefID, data.receipt, data.restore, data.localisedPrice, data.currencyCode);
                }
            }
        }

        /// <summary>
        /// Removes only the first entry with that code; the break also ends the loop right after
        /// the list changes. PlayerPrefs is then rewritten, or the key is deleted once the list is
        /// empty. Example: with entries A and B, success for A saves JSON holding only B, and
        /// success for B then deletes the key.
        /// </summary>
        private void RemoveProductDataFromRestore(string code)
        {
            Debugger.Log("RemoveProductDataFromRestore code: " + code, Debugger.Channel.Evrario);

            bool removed = false;

			if (m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count > 0)
            {
				for (int i = 0; i < m_productsToRestore.products.Count; i++)
                {
                    ProductData data = m_productsToRestore.products[i];
                    if (data.productDefID == code)
                    {
                        Debugger.Log("RemoveProductDataFromRestore code: " + code + " removed", Debugger.Channel.Evrario);
                        removed = true;
                        m_productsToRestore.products.Remove(data);
                        break;
                    }
                }
            }

            if (removed && m_productsToRestore != null && m_productsToRestore.products != null && m_productsToRestore.products.Count == 0)
            {
                PlayerPrefs.DeleteKey(RESTORE_PREFS_KEY);
            }
            else if (removed && m_productsToRestore != null && m_productsToRestore.products != null)
            {
				string dataString = JsonUtility.ToJson(m_productsToRestore);
                PlayerPrefs.SetString(RESTORE_PREFS_KEY, dataString);
            }
        }

		/// <summary>
		/// Any store completion clears the upgrade flag, and restore is true when no purchase is in
		/// progress. With an authenticated player the receipt goes straight to PurchaseServer.
		/// Otherwise the completion is appended to the saved restores and the whole list is written
		/// to PlayerPrefs.
		/// </summary>
		public void OnAppStorePurchasedComplete(UnityEngine.Purchasing.Product product)
		{
			Debugger.Log("OnAppStorePurchasedComplete" + product.definition.storeSpecificId, Debugger.Channel.Evrario);

            if (SaveDataManager.GetBool("upgrade_restore_required", false))
            {
                SaveDataManager.SetBool("upgrade_restore_required", false);
            }

			if (PlayerHandler.Instance.HasAuthPlayer())
			{
				Debugger.Log("OnAppStorePurchasedComplete has auth", Debugger.Channel.Evrario);
                m_purchaseServer.PurchaseAppStoreProduct(product.definition.id, product.receipt, m_purchaseInProgress == null, product.metadata.localizedPrice.ToString(), product.metadata.isoCurrencyCode);
			}
			else
			{
				Debugger.Log("OnAppStorePurchasedComplete NO auth", Debugger.Channel.Evrario);
				if (m_productsToRestore == null)
				{
					m_productsToRestore = new RestoreProductsData();
				}

				ProductData data = new ProductData();

				data.productDefID = product.definition.id;
				data.receipt = product.receipt;
                data.restore = (m_purchaseInProgress == null);
				data.localisedPrice = product.metadata.localizedPrice.ToString();
				data.currencyCode = product.metadata.isoCurrencyCode;

				m_productsToRestore.products.Add(data);
				string dataString = JsonUtility.ToJson(m_productsToRestore);
				PlayerPrefs.SetString(RESTORE_PREFS_KEY, dataString);

                Debugger.Log("OnAppStorePurchasedComplete jsonString: " + dataString, Debugger.Channel.Evrario);
			}
		}

		/// <summary>
		/// Reports ERROR through the stored callback and clears the guard so another purchase can
		/// start.
		/// </summary>
		public void OnAppStorePurchasedFailed()
		{
			Debugger.Log("OnAppStorePurchasedFailed", Debugger.Channel.Evrario);

			Finish(PurchaseResult.ERROR);
		}
        #endregion
    }
}
