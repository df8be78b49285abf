// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here). A stand-in bundle is a UTF-8 JSON file
// that lists text assets by name: { "assets": { "levels.txt": "text of the asset", ... } }. Its assets load as
// TextAssets named by the listed name; LoadAsset finds them by that name or by the file name without its folder and
// extension, ignoring case. ScriptableObject assets are listed under "objects" by name, each with its full type name and
// its fields in JsonUtility's form: { "objects": { "Chinese": { "type": "Evrofen.Localization.LocalizationData",
// "data": { ... } } } }. Other bytes do not load (null, as Unity gives for data that is no bundle).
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
        private readonly List<Object> _objects = new List<Object>();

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
            if (root["objects"] is JObject objects)
            {
                foreach (var entry in objects.Properties())
                {
                    var typeName = (string)entry.Value["type"];
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                    var asset = ScriptableObject.CreateInstance(type);
                    if (asset != null)
                    {
                        JsonUtility.FromJsonOverwrite(entry.Value["data"]?.ToString() ?? "{}", asset);
                        asset.name = entry.Name;
                        bundle._objects.Add(asset);
                    }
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
            return key == null ? _objects.FirstOrDefault(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)) : Load(key);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public Object[] LoadAllAssets()
        {
            return _texts.Keys.Select(k => (Object)Load(k)).Concat(_objects).ToArray();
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
                foreach (var asset in _loaded.Concat(_objects))
                {
                    Destroy(asset);
                }
            }
            _loaded.Clear();
            _objects.Clear();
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
    }
}
