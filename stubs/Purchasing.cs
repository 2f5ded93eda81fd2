// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security), a billing service that is not
// rebuilt and answers unpaid: products are available without receipts, every purchase fails, and
// the receipt validator holds no key and refuses every receipt. See README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize turns each configured definition into an available Product, taking a receipt from
    /// Receipts, and keeps the one Store it reports to the listener. Every listener callback goes
    /// through Engine.Post, so it runs after the calling code returns. DeliverPurchase reads that
    /// Store, so Initialize must run first.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
        public string receipt;

        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module is ignored here; Unity's builder takes its stores from it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    class Store : IStoreController, IExtensionProvider
    {
        internal IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            Debug.Log("store: purchase of " + product.definition.id + " not paid");
            Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
        }
    }

    public static class UnityPurchasing
    {
        static Store _store;

        /// <summary>Receipts the store holds for this account: none, unless a test's own call
        /// adds one.</summary>
        public static Dictionary<string, string> Receipts = new Dictionary<string, string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _store = new Store { listener = listener };
            _store.products.all.AddRange(builder.products.Select(d => new Product
            {
                definition = d, availableToPurchase = true, receipt = Receipts.TryGetValue(d.id, out var r) ? r : null,
            }));
            // OnInitializeFailed is never called here; Unity calls it when the store cannot be set
            // up.
            Engine.Post(() => listener.OnInitialized(_store, _store));
        }

        /// <summary>Only a test calls this: hands a purchase of the product, with the receipt
        /// the test added, to ProcessPurchase on a later frame.</summary>
        public static void DeliverPurchase(string productId)
        {
            var product = _store.products.WithID(productId);
            product.receipt = Receipts.TryGetValue(productId, out var r) ? r : null;
            Engine.Post(() => _store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt { }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }

    /// <summary>Holds no store key here, so it refuses every receipt.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt) =>
            throw new IAPSecurityException("receipt refused: no store key");
    }
}
