// Stand-in for Unity IAP (UnityEngine.Purchasing): a plain store. Initialize answers the listener's OnInitialized
// on a later frame (from a hidden "[Purchasing]" object) with the products the builder named, priced from a small
// table in the order they were added. A purchase is answered at once: unpaid it fails (UserCancelled) and is
// logged; only when the private static UnityPurchasing.paid is on (tests switch it through reflection) does it
// call ProcessPurchase. Apple restore is not on this platform: RestoreTransactions answers false.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ProductUnavailable,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price)
        {
            localizedPrice = price;
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            isoCurrencyCode = "USD";
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is marked available in this stub, while in Unity IAP availability
            // comes from what the store returns for each product.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Off: every purchase fails unpaid. Only test code switches it on, through reflection.
        private static bool paid;

        private static readonly decimal[] prices = { 0.99m, 4.99m, 14.99m, 2.99m };

        /// <summary>
        /// No failure path exists here: OnInitializeFailed is never called, even with an empty
        /// builder, whereas Unity IAP reports a failure such as NoProductsAvailable when no product
        /// can be fetched.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.definitions)
            {
                var price = prices[Math.Min(products.Count, prices.Length - 1)];
                products.Add(new Product(definition, new ProductMetadata(price)));
            }
            var store = new Store(listener, new ProductCollection(products));
            new GameObject("[Purchasing]").AddComponent<StoreInitializer>().store = store;
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            internal Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            internal void AnswerInitialize()
            {
                Debug.Log("Store initialised");
                listener.OnInitialized(this, this);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    Debug.Log("Store: product unavailable");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (paid)
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " paid (" +
                              product.metadata.localizedPriceString + ")");
                    // The returned PurchaseProcessingResult is ignored here; in Unity IAP, Pending
                    // keeps the transaction open until it is confirmed, and Complete closes it.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                IStoreExtension extension = new AppleExtensions();
                return extension is T ? (T) extension : default(T);
            }
        }

        private class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: restoring transactions is not supported on this platform");
                if (callback != null)
                    callback(false);
            }
        }

        // Answers the store's initialisation from Start, a frame after Initialize, then removes itself.
        private class StoreInitializer : MonoBehaviour
        {
            internal Store store;

            private void Start()
            {
                Destroy(gameObject);
                store.AnswerInitialize();
            }
        }
    }
}
