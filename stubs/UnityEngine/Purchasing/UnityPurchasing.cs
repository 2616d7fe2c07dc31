// Stand-in for Unity IAP (UnityEngine.Purchasing) on Google Play: a billing service that does not
// reach Google Play. Initialize offers the products the builder names (price "$0.99") and calls
// OnInitialized on the next frame. Every purchase is answered unpaid (OnPurchaseFailed,
// PaymentDeclined) unless a test called StandInBilling.PayNextPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder._products);
            ServiceCallbacks.NextFrame(() => listener.OnInitialized(controller, controller));
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> _products = new List<Product>();

        /// <summary>
        /// The module argument is ignored, and every builder gets a fresh, empty product list.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped, whereas Unity IAP keeps it on the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new Product(id));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener _listener;

        internal StoreController(IStoreListener listener, List<Product> products)
        {
            _listener = listener;
            this.products = new ProductCollection(products.ToArray());
        }

        public ProductCollection products { get; private set; }

        /// <summary>Answers on the next frame, as the store's purchase dialog would.</summary>
        public void InitiatePurchase(Product product)
        {
            bool paid = StandInBilling.TakePayment();
            Console.WriteLine("[device] Purchase " + product.definition.id + (paid ? " paid (marked by a test)" : " declined"));
            ServiceCallbacks.NextFrame(() =>
            {
                if (paid)
                {
                    product.receipt = StandInBilling.PaidReceipt(product.definition.storeSpecificId);
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }
    }
}
