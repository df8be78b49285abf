// Stand-in for Unity IAP's store module and entry point (UnityEngine.Purchasing: StandardPurchasingModule,
// UnityPurchasing), which cannot be had here. No store is reached and billing answers unpaid: initialization succeeds
// with the configured products, but every purchase is declined and nothing is owned, unless a test's own call
// (StandardPurchasingModule.TestApprovesNextPurchase) lets the next one through.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>The store that this stand-in plays: the game's receipts are Google Play's.</summary>
        internal const string StoreName = GooglePlay.Name;

        private static StandardPurchasingModule _instance;

        /// <summary>The store payload of the purchase that a test approved, null when none is.</summary>
        internal static string ApprovedPayload;

        static StandardPurchasingModule()
        {
            // An approval never carries over into the next run.
            EngineLoop.ResetHooks += () => ApprovedPayload = null;
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance ?? (_instance = new StandardPurchasingModule());
        }

        /// <summary>
        /// Only a test calls this: the next purchase succeeds, with this store payload (for Google Play, the JSON
        /// {"json": ..., "signature": ...}) wrapped in the product's Unity receipt.
        /// </summary>
        internal static void TestApprovesNextPurchase(string storePayload)
        {
            ApprovedPayload = storePayload ?? string.Empty;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Sets up the store with the builder's products: the listener hears OnInitialized with them (each priced as
        /// the store's catalogue would be), or OnInitializeFailed when no product was configured.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var entry in builder.Products)
            {
                var definition = entry.Key;
                products.Add(new Product(definition, new ProductMetadata("$0.99", definition.id, string.Empty, "USD", 0.99m)));
            }

            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;
            private readonly List<Product> _pending = new List<Product>();

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    return;
                }
                if (!product.availableToPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (_pending.Contains(product))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }

                var payload = StandardPurchasingModule.ApprovedPayload;
                StandardPurchasingModule.ApprovedPayload = null;
                if (payload == null)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "Store", StandardPurchasingModule.StoreName },
                    { "TransactionID", product.transactionID },
                    { "Payload", payload }
                });

                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    _pending.Add(product);
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                _pending.Remove(product);
            }
        }
    }
}
