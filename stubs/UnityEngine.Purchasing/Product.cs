// Stand-in for the Unity IAP package (UnityEngine.Purchasing): the product types the game reads.
// The platform store behind them is billing and is not here; see the store stand-in.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public ProductMetadata(string priceString, decimal price, string currencyCode)
        {
            localizedPriceString = priceString;
            localizedPrice = price;
            isoCurrencyCode = currencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// This stub offers every product for purchase, while in Unity IAP the store sets
        /// availableToPurchase to false for products it could not retrieve.
        /// </summary>
        public bool availableToPurchase { get; internal set; } = true;
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public string receipt { get; internal set; }
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public ProductCollection(Product[] all) { this.all = all; }
    }
}
