// Stand-in for Unity's in-app purchasing (UnityEngine.Purchasing): a store that answers unpaid. It
// initialises at once, lists every added product as available at "$0.99" with no receipt, and fails
// every purchase with PaymentDeclined. Only a test's own call (StandInStore.Approve) confirms one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize fills a new controller with one Product for each added definition and keeps it as
    /// the current store, so Approve reaches the listener passed to the latest Initialize.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }

    public interface IPurchasingModule { }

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
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get { return "$0.99"; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> mProducts = new List<Product>();

        public Product WithID(string id) { return mProducts.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule sInstance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return sInstance; }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> mProducts = new List<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored; the real builder uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            mProducts.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Controller controller = new StandInStore.Controller(listener);
            foreach (ProductDefinition d in builder.mProducts)
                controller.products.mProducts.Add(new Product(d));
            StandInStore.sCurrent = controller;
            listener.OnInitialized(controller, new StandInStore.Extensions());
        }
    }

    public static class StandInStore
    {
        internal static Controller sCurrent;

        internal class Extensions : IExtensionProvider { }

        internal class Controller : IStoreController
        {
            internal IStoreListener mListener;
            ProductCollection mProducts = new ProductCollection();

            internal Controller(IStoreListener listener) { mListener = listener; }

            public ProductCollection products { get { return mProducts; } }

            // The store answers unpaid: every purchase fails.
            public void InitiatePurchase(Product product)
            {
                bool known = product != null && mProducts.mProducts.Contains(product);
                mListener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
            }
            public void InitiatePurchase(string productId) { InitiatePurchase(mProducts.WithID(productId)); }
        }

        // Test-only: only tests call this. The store confirms the product's purchase to the initialised
        // listener (ProcessPurchase), as a store does after the user paid. Nothing else marks a product bought.
        public static void Approve(string productId)
        {
            if (sCurrent == null)
                throw new InvalidOperationException("The store isn't initialised.");
            Product p = sCurrent.products.WithID(productId);
            if (p == null)
                throw new ArgumentException("No product " + productId + " was added to the store.");
            p.hasReceipt = true;
            // The returned PurchaseProcessingResult is ignored; a real store would deliver a
            // Pending purchase again until it is confirmed.
            sCurrent.mListener.ProcessPurchase(new PurchaseEventArgs(p));
        }
    }
}
