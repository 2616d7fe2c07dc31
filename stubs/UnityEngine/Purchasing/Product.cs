// Stand-in for Unity IAP's products (UnityEngine.Purchasing): a store product as the billing
// stand-in offers it, always available, priced "$0.99".
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata("$0.99");
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }

        /// <summary>Set when a purchase is paid (see StandInBilling.PaidReceipt).</summary>
        public string receipt { get; internal set; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    /// <summary>
    /// Only the price string is offered, whereas Unity IAP's metadata also carries the store's
    /// localized title, description, decimal price and ISO currency code.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string priceString)
        {
            localizedPriceString = priceString;
        }

        public string localizedPriceString { get; private set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return System.Array.Find(all, p => p.definition.id == id);
        }
    }
}
