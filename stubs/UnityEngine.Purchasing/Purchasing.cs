// Stands in for Unity IAP (UnityEngine.Purchasing): a store that initialises with the products it is given and answers unpaid, unless a test sets UnityPurchasing.TestPays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, DuplicateTransaction }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = ""; // no store, so no price to show
    }

    public class Product
    {
        internal Product(ProductDefinition definition, bool available) { this.definition = definition; availableToPurchase = available; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The module argument is ignored in this stub, and every builder starts empty. In Unity
        /// IAP, the module passed here chooses which store the configuration is built for.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set only by a test: purchases then go through and restores succeed. False by default and after every reset.</summary>
        public static bool TestPays;
        internal static readonly HashSet<string> owned = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d, true)).ToArray();
            var store = new Store(listener, new ProductCollection(products));
            // In this stub, OnInitialized is called synchronously, before Initialize returns, and
            // initialisation never fails. In Unity IAP, the listener is called back later, once
            // the store has answered.
            listener.OnInitialized(store, store);
        }

        internal static void Reset() { TestPays = false; owned.Clear(); }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; }

            public void InitiatePurchase(string productId) =>
                InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
                if (!TestPays) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); return; }
                if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
                Process(product);
            }

            void Process(Product product)
            {
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

            public void RestoreTransactions(Action<bool> callback)
            {
                if (!TestPays) { callback?.Invoke(false); return; }
                foreach (var p in products.all.Where(p => p.definition.type == ProductType.NonConsumable && owned.Contains(p.definition.id))) Process(p);
                callback?.Invoke(true);
            }
        }
    }
}
