// Stand-in for the platform store (Google Play / App Store billing) behind the Unity IAP package:
// UnityPurchasing with its listener, controller and restore extension. Billing cannot be had here,
// so the store answers unpaid: every purchase fails. Only a test's own call
// (PlatformStore.SetPaysForTest(true)) makes purchases go through; a paid purchase gets a receipt
// whose payload the store can verify afterwards (PlatformStore.VerifyPayload), as a game server
// checks receipts with the store. The store answers on later frames, on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> m_products = new Dictionary<string, ProductType>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { m_products[id] = type; return this; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        /// <summary>
        /// Sends each non-consumable the store account owns to ProcessPurchase again.
        /// </summary>
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => PlatformStore.Connect(listener, builder);
    }

    /// <summary>
    /// The store and the device's store account; kept for the process, as a store keeps what an account bought.
    /// </summary>
    public sealed class PlatformStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private const string PRICE = "$0.99";
        private static bool s_pays;
        private static readonly Dictionary<string, string> s_paidPayloads = new Dictionary<string, string>();
        private static readonly List<Product> s_owned = new List<Product>();
        private static readonly Queue<Action> s_answers = new Queue<Action>();

        private readonly IStoreListener m_listener;
        private readonly Dictionary<string, ProductType> m_types;

        public ProductCollection products { get; }

        private PlatformStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            m_listener = listener;
            m_types = builder.m_products;
            products = new ProductCollection(m_types.Keys.Select(id => new Product(new ProductDefinition(id, id), new ProductMetadata(PRICE, 0.99m, "USD"))).ToArray());
        }

        /// <summary>
        /// For a test's own call: from now on purchases are paid (true) or fail unpaid (false).
        /// </summary>
        public static void SetPaysForTest(bool pays) => s_pays = pays;

        /// <summary>
        /// Forgets the test settings and what the account bought (a fresh store account).
        /// </summary>
        public static void ResetForTest()
        {
            s_pays = false;
            s_paidPayloads.Clear();
            s_owned.Clear();
            s_answers.Clear();
        }

        /// <summary>
        /// The product id a receipt payload was issued for by a paid purchase, or null.
        /// </summary>
        public static string VerifyPayload(string payload)
        {
            lock (s_paidPayloads) return payload != null && s_paidPayloads.TryGetValue(payload, out string id) ? id : null;
        }

        internal static void Connect(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (Object.FindObjectOfType(typeof(StoreAnswers)) == null) new GameObject("PlatformStore").AddComponent<StoreAnswers>();
            var store = new PlatformStore(listener, builder);
            if (builder.m_products.Count == 0) Later(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
            else Later(() => listener.OnInitialized(store, store));
        }

        private static void Later(Action answer) => s_answers.Enqueue(answer);

        public void InitiatePurchase(string productId)
        {
            Product product = products.all.FirstOrDefault(p => p.definition.id == productId);
            if (product == null || !s_pays)
            {
                Later(() => m_listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined));
                return;
            }
            string transaction = Guid.NewGuid().ToString("N"), payload = Guid.NewGuid().ToString("N");
            lock (s_paidPayloads) s_paidPayloads[payload] = productId;
            var bought = new Product(product.definition, product.metadata)
            {
                receipt = "{\"Store\":\"PlatformStore\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"" + payload + "\"}"
            };
            if (m_types[productId] == ProductType.NonConsumable) s_owned.Add(bought);
            Later(() => m_listener.ProcessPurchase(new PurchaseEventArgs(bought)));
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product owned in s_owned.Where(p => m_types.ContainsKey(p.definition.id)).ToList())
                Later(() => m_listener.ProcessPurchase(new PurchaseEventArgs(owned)));
            Later(() => { if (callback != null) callback(true); });
        }

        /// <summary>
        /// Hands out the store's answers, one a frame.
        /// </summary>
        private sealed class StoreAnswers : MonoBehaviour
        {
            private void Update()
            {
                if (s_answers.Count > 0) s_answers.Dequeue()();
            }
        }
    }
}
