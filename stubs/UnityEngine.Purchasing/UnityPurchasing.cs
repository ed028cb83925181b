// Stand-in for Unity IAP (UnityEngine.Purchasing): products, the configuration builder and a store.
// There is no store on this machine: Initialize answers OnInitializeFailed(PurchasingUnavailable), so
// nothing is ever paid. Only a test's own call (UnityPurchasing.ApproveNextPurchase, made before the
// store is initialised) opens a store with the configured products (no prices) whose next purchase is
// paid (ProcessPurchase); its other purchases answer failed. Everything answers at once, inside the call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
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
    }

    public class ProductCollection
    {
        readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products) { m_Products = products; }

        public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules given are ignored, and each call returns a new empty builder, unlike Unity
        /// IAP, where the module decides which store the configuration is built for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!m_Products.Any(p => p.id == id)) m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>
    /// Empty in this stub, so the extensions passed to OnInitialized offer nothing, unlike Unity
    /// IAP, whose provider hands out store extensions through GetExtension.
    /// </summary>
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class UnityPurchasing
    {
        static int s_ApprovedPurchases;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (s_ApprovedPurchases == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            if (builder.m_Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new Store(listener, new ProductCollection(builder.m_Products.Select(d => new Product(d)).ToList()));
            listener.OnInitialized(store, store);
        }

        // Test hook: the next purchase is paid (ProcessPurchase) instead of declined.
        public static void ApproveNextPurchase() { s_ApprovedPurchases++; }

        internal static void Reset() { s_ApprovedPurchases = 0; }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener m_Listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (s_ApprovedPurchases == 0)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                s_ApprovedPurchases--;
                // The result of ProcessPurchase is ignored, so Pending counts as Complete and the
                // purchase is never delivered again, unlike Unity IAP, which keeps a pending
                // purchase until ConfirmPendingPurchase.
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
