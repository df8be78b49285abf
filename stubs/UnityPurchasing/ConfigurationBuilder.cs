// Stand-in for Unity IAP's configuration (UnityEngine.Purchasing: ConfigurationBuilder, IDs, AppleAppStore,
// GooglePlay), which cannot be had here: the products that the game registers, with their id in each store.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>A product's id in each store: filled as { id, storeName }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _idByStore[store] = id;
            }
        }

        /// <summary>The id in this store, or null when none was given for it.</summary>
        internal string IdFor(string store)
        {
            string id;
            return _idByStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _idByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<KeyValuePair<ProductDefinition, IDs>> Products = new List<KeyValuePair<ProductDefinition, IDs>>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            Module = module;
        }

        internal IPurchasingModule Module { get; private set; }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        /// <summary>Adds a product; its store id is the one given for the store in use, else the product id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var storeId = storeIDs?.IdFor(StandardPurchasingModule.StoreName);
            Products.Add(new KeyValuePair<ProductDefinition, IDs>(new ProductDefinition(id, string.IsNullOrEmpty(storeId) ? id : storeId, type), storeIDs));
            return this;
        }
    }
}
