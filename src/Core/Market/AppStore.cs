using System.Collections.Generic;
using Core.Debugging;
using UnityEngine.Purchasing;

namespace Core.Market
{
    /// <summary>
    /// The game's side of the platform store (Unity IAP): it fetches the store's products and prices,
    /// buys and restores, and tells the delegate each result. Whether a purchase is paid is the store's
    /// answer alone.
    /// </summary>
    public class AppStore : IStoreListener
    {
        public interface IDelegate
        {
            void OnFetchedAppStoreProducts(ProductCollection appStoreProducts);
            /// <summary>
            /// A paid purchase, or a restored one, with its receipt.
            /// </summary>
            void OnAppStorePurchasedComplete(Product product);
            void OnAppStorePurchasedFailed();
        }

        private IDelegate m_delegate;
        private IStoreController m_storeController;
        private IExtensionProvider m_storeExtensions;

        public void Initialise(IDelegate appStoreDelegate)
        {
            m_delegate = appStoreDelegate;
        }

        /// <summary>
        /// Connects to the store with these products; the store answers with their prices.
        /// </summary>
        public void FetchProducts(List<string> nonConsumable, List<string> consumable)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string productId in nonConsumable)
            {
                builder.AddProduct(productId, ProductType.NonConsumable);
            }
            foreach (string productId in consumable)
            {
                builder.AddProduct(productId, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyProductID(string productId)
        {
            if (m_storeController == null)
            {
                Debugger.Log("BuyProductID " + productId + ": the store is not connected", Debugger.Channel.Evrario);
                m_delegate.OnAppStorePurchasedFailed();
                return;
            }
            m_storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// The store sends each product the account owns to ProcessPurchase again.
        /// </summary>
        public void RestorePurchases()
        {
            if (m_storeExtensions != null)
            {
                m_storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debugger.Log("RestoreTransactions " + result, Debugger.Channel.Evrario));
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_storeController = controller;
            m_storeExtensions = extensions;
            m_delegate.OnFetchedAppStoreProducts(controller.products);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debugger.Log("Store initialisation failed: " + error, Debugger.Channel.Evrario);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            m_delegate.OnAppStorePurchasedComplete(e.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debugger.Log("Purchase failed: " + reason, Debugger.Channel.Evrario);
            m_delegate.OnAppStorePurchasedFailed();
        }
    }
}
