// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here). A stand-in bundle is a UTF-8 JSON file
// that lists text assets by name: { "assets": { "levels.txt": "text of the asset", ... } }. Its assets load as
// TextAssets named by the listed name; LoadAsset finds them by that name or by the file name without its folder and
// extension, ignoring case. Other bytes do not load (null, as Unity gives for data that is no bundle).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private readonly List<Object> _loaded = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Read(System.IO.File.ReadAllBytes(path), System.IO.Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return Read(binary, "");
        }

        private static AssetBundle Read(byte[] bytes, string name)
        {
            JObject root;
            try
            {
                root = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes));
            }
            catch (Exception)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "'.");
                return null;
            }
            var bundle = new AssetBundle { name = name };
            if (root["assets"] is JObject assets)
            {
                foreach (var asset in assets.Properties())
                {
                    bundle._texts[asset.Name] = (string)asset.Value;
                }
            }
            return bundle;
        }

        private string Find(string assetName)
        {
            return _texts.Keys.FirstOrDefault(k => string.Equals(k, assetName, StringComparison.OrdinalIgnoreCase))
                ?? _texts.Keys.FirstOrDefault(k => string.Equals(System.IO.Path.GetFileNameWithoutExtension(k), assetName, StringComparison.OrdinalIgnoreCase));
        }

        private TextAsset Load(string key)
        {
            var asset = _loaded.OfType<TextAsset>().FirstOrDefault(a => a.name == key);
            if (asset == null)
            {
                asset = new TextAsset(_texts[key]) { name = key };
                _loaded.Add(asset);
            }
            return asset;
        }

        public Object LoadAsset(string name)
        {
            var key = Find(name);
            return key == null ? null : Load(key);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public Object[] LoadAllAssets()
        {
            return _texts.Keys.Select(k => (Object)Load(k)).ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return LoadAllAssets().OfType<T>().ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            var request = new AssetBundleRequest(LoadAllAssets<T>());
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in _loaded)
                {
                    Destroy(asset);
                }
            }
            _loaded.Clear();
            _texts.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] assets)
        {
            allAssets = assets;
        }

        public Object[] allAssets { get; private set; }

        public Object asset
        {
            get { return allAssets.FirstOrDefault(); }
        }
    }
}
