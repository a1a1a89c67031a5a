// Stands in for Unity IAP (UnityEngine.Purchasing, .Extension, .Security), a billing service: it initializes with the products it is given and answers unpaid; no receipt passes its validator.
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable }

    /// <summary>What the game asks the store for: an id, the same id in the store, and its kind.</summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    /// <summary>What the store says of a product. This store has no catalogue: no price, the id as title.</summary>
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }

        public decimal localizedPrice { get; }
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>The receipt of the last purchase; null while the product has not been bought.</summary>
        public string receipt { get; internal set; }
        /// <summary>The store's id of the last purchase; null while the product has not been bought.</summary>
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> _byId;

        internal ProductCollection(IEnumerable<Product> products)
        {
            _byId = products.ToDictionary(p => p.definition.id);
        }

        /// <summary>The product of that id, or null.</summary>
        public Product WithID(string id) => id != null && _byId.TryGetValue(id, out var product) ? product : null;
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    /// <summary>The game's side of the store: told of initialization and of each purchase's outcome.</summary>
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>The store-specific extensions; this store has none.</summary>
    public interface IExtensionProvider { }

    /// <summary>The products the game will sell, gathered before initializing.</summary>
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module) { Module = module; }

        internal IPurchasingModule Module { get; }
        internal IReadOnlyList<ProductDefinition> Products => _products;

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder(module);

        /// <summary>Adds a product whose store id is its id; a second product of the same id replaces the first.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("A product needs an id.", nameof(id));
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Starts the store; the listener hears on a later frame: OnInitialized with the products, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            var definitions = builder.Products.ToList();
            Debug.Log($"UnityPurchasing: initializing with {definitions.Count} product(s)");
            Engine.Later(() => BillingStore.Initialized(listener, definitions));
        }
    }

    /// <summary>The billing service of this stand-in: there is no payment here, so every purchase it is asked for fails.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() => Module;

        /// <summary>
        /// For tests only (nothing in the game or a start may call it): the store reports a paid purchase of the
        /// product with this receipt, on a later frame, through the listener's ProcessPurchase; a purchase of it
        /// that the game started then does not fail. The store must be initialized. Without a transaction id a new one is made.
        /// </summary>
        public static void TestCompletePurchase(string productId, string receipt, string transactionId = null) =>
            BillingStore.CompleteForTest(productId, receipt, transactionId ?? Guid.NewGuid().ToString("N"));

        /// <summary>The ids of the purchases delivered and left Pending by the game, not yet confirmed.</summary>
        public static IReadOnlyList<string> PendingPurchases => BillingStore.Pending.Select(p => p.definition.id).ToList();
    }

    internal static class BillingStore
    {
        private sealed class Controller : IStoreController, IExtensionProvider
        {
            public Controller(IStoreListener listener, ProductCollection products)
            {
                Listener = listener;
                this.products = products;
            }

            public IStoreListener Listener { get; }
            public ProductCollection products { get; }
            public Product Purchasing;
            public IDisposable Refusal;

            public void InitiatePurchase(Product product)
            {
                if (!ReferenceEquals(_current, this))
                {
                    Fail(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                var known = product == null ? null : products.WithID(product.definition.id);
                if (known == null)
                {
                    Fail(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (Purchasing != null)
                {
                    Fail(known, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                Debug.Log($"UnityPurchasing: purchase of \"{known.definition.id}\" asked; no payment here");
                Purchasing = known;
                Refusal = Engine.Later(() =>
                {
                    Purchasing = null;
                    Listener.OnPurchaseFailed(known, PurchaseFailureReason.PurchasingUnavailable);
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product == null) throw new ArgumentNullException(nameof(product));
                if (Pending.Remove(product)) Debug.Log($"UnityPurchasing: purchase of \"{product.definition.id}\" confirmed");
            }

            private void Fail(Product product, PurchaseFailureReason reason) =>
                Engine.Later(() => Listener.OnPurchaseFailed(product, reason));
        }

        private static Controller _current;
        internal static readonly List<Product> Pending = new List<Product>();

        internal static void Initialized(IStoreListener listener, List<ProductDefinition> definitions)
        {
            if (definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var products = definitions.Select(d => new Product(d, new ProductMetadata("", d.id, "", "", 0m)));
            _current = new Controller(listener, new ProductCollection(products));
            Pending.Clear();
            Debug.Log("UnityPurchasing: initialized");
            listener.OnInitialized(_current, _current);
        }

        internal static void CompleteForTest(string productId, string receipt, string transactionId)
        {
            var controller = _current ?? throw new InvalidOperationException("The store is not initialized.");
            var product = controller.products.WithID(productId) ?? throw new ArgumentException($"No product \"{productId}\".", nameof(productId));
            if (ReferenceEquals(controller.Purchasing, product))
            {
                controller.Refusal.Dispose();
                controller.Purchasing = null;
            }
            Engine.Later(() =>
            {
                product.receipt = receipt;
                product.transactionID = transactionId;
                var result = controller.Listener.ProcessPurchase(new PurchaseEventArgs(product));
                if (result == PurchaseProcessingResult.Pending && !Pending.Contains(product)) Pending.Add(product);
            });
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    /// <summary>A store a ConfigurationBuilder is made with.</summary>
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
        DateTime purchaseDate { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }

        public string productID { get; }
        public string transactionID { get; }
        public string packageName { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }
    }

    /// <summary>Checks receipts against the stores' keys. This stand-in holds no key a receipt could be checked with, so it refuses every receipt.</summary>
    public class CrossPlatformValidator
    {
        private readonly string _appId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _appId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt) =>
            throw new IAPSecurityException($"The receipt cannot be validated for \"{_appId}\": no store key is held here.");
    }

    /// <summary>The Google Play key the validator would check with: none here.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    /// <summary>The Apple root certificate the validator would check with: none here.</summary>
    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
