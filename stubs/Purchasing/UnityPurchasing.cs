// Stand-in for Unity IAP's configuration and initialization (UnityEngine.Purchasing), written for this project so the
// game builds and runs without Unity. The store it talks to is the stand-in store below: products come from
// StoreCatalogue, and billing declines every payment unless a test turns on UnityPurchasing.PayForTests(true).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            if (first == null)
            {
                throw new ArgumentNullException("first");
            }
            return new ConfigurationBuilder();
        }

        public IReadOnlyList<ProductDefinition> products
        {
            get { return _products; }
        }

        /// <summary>
        /// Adds (or replaces) a product. Its store-specific id is the one given for "GooglePlay", else the general id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (storeIDs == null || !storeIDs.TryGetId("GooglePlay", out storeId))
            {
                storeId = id;
            }
            _products.RemoveAll(cur => cur.id == id);
            _products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    /// <summary>
    /// What the stand-in store knows about each product, keyed by general product id. A product missing here
    /// initializes with its id as title, price 0, and is not available to purchase.
    /// </summary>
    public static class StoreCatalogue
    {
        private static readonly Dictionary<string, ProductMetadata> _entries = new Dictionary<string, ProductMetadata>();

        public static void Set(string productId, string title, decimal price, string priceString, string isoCurrencyCode)
        {
            _entries[productId] = new ProductMetadata(title, price, priceString, isoCurrencyCode);
        }

        public static bool Remove(string productId)
        {
            return _entries.Remove(productId);
        }

        public static bool TryGet(string productId, out ProductMetadata metadata)
        {
            return _entries.TryGetValue(productId, out metadata);
        }
    }

    public static class UnityPurchasing
    {
        private static bool _payForTests;

        /// <summary>
        /// Test-only switch, off by default: when on, purchases started from then on are paid.
        /// </summary>
        public static void PayForTests(bool pay)
        {
            _payForTests = pay;
        }

        internal static bool Pays
        {
            get { return _payForTests; }
        }

        /// <summary>Answers the listener on a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            var definitions = new List<ProductDefinition>(builder.products);
            EngineHost.Later(() =>
            {
                var products = new List<Product>();
                foreach (ProductDefinition definition in definitions)
                {
                    ProductMetadata metadata;
                    bool known = StoreCatalogue.TryGet(definition.id, out metadata);
                    if (!known)
                    {
                        metadata = new ProductMetadata(definition.id, 0m, string.Empty, string.Empty);
                    }
                    products.Add(new Product(definition, metadata, known));
                }

                var store = new StandInStore(listener, new ProductCollection(products.ToArray()));
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>
    /// The store behind an initialized listener: controller, extension provider and Apple extension in one.
    /// </summary>
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>On a later frame: declined, unless a test made the store pay.</summary>
        public void InitiatePurchase(Product product)
        {
            bool pays = UnityPurchasing.Pays;
            EngineHost.Later(() =>
            {
                if (pays)
                {
                    product.receipt = "{\"Store\":\"GooglePlay\",\"ProductId\":\"" + product.definition.storeSpecificId + "\"}";
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            object self = this;
            return self is T ? (T)self : default(T);
        }

        /// <summary>Sends every product holding a receipt to ProcessPurchase again, then answers true.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.Later(() =>
            {
                foreach (Product product in products.all)
                {
                    if (product.hasReceipt)
                    {
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                }
                if (callback != null)
                {
                    callback(true);
                }
            });
        }
    }
}
