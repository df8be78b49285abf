// Stand-in for Unity's bundle cache (Caching, Cache, Hash128; the Unity engine is not available here): bundles that
// UnityWebRequest.GetAssetBundle or WWW.LoadFromCacheOrDownload downloaded are kept in memory by bundle name (the last
// part of the URL) and version hash, and served from there on the next request with the same name and hash.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly uint _u0, _u1, _u2, _u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            _u0 = u32_0;
            _u1 = u32_1;
            _u2 = u32_2;
            _u3 = u32_3;
        }

        public bool isValid
        {
            get { return (_u0 | _u1 | _u2 | _u3) != 0; }
        }

        /// <summary>Reads up to 32 hex digits; what is not a hex digit ends the number.</summary>
        public static Hash128 Parse(string hashString)
        {
            var hex = new string((hashString ?? "").TakeWhile(Uri.IsHexDigit).Take(32).ToArray()).PadRight(32, '0');
            var parts = new uint[4];
            for (int i = 0; i < 4; i++)
            {
                parts[i] = Convert.ToUInt32(hex.Substring(i * 8, 8), 16);
            }
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", _u0, _u1, _u2, _u3);
        }

        public bool Equals(Hash128 other)
        {
            return _u0 == other._u0 && _u1 == other._u1 && _u2 == other._u2 && _u3 == other._u3;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_u0, _u1, _u2, _u3);
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }

    public struct Cache
    {
        internal Cache(string path)
        {
            this.path = path;
        }

        public string path { get; private set; }
    }

    public static class Caching
    {
        private static readonly Dictionary<string, Dictionary<Hash128, byte[]>> bundles = new Dictionary<string, Dictionary<Hash128, byte[]>>();

        public static bool ready
        {
            get { return true; }
        }

        /// <summary>
        /// Setting this changes nothing in this stub, while in Unity it picks the cache that new
        /// downloads are written to.
        /// </summary>
        public static Cache currentCacheForWriting { get; set; }

        public static Cache AddCache(string cachePath)
        {
            // Nothing is registered in this stub and the path is only held in the returned Cache,
            // while Unity adds a cache folder on disk.
            return new Cache(cachePath);
        }

        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            return bundles.Remove(assetBundleName);
        }

        internal static string NameOf(string url)
        {
            var path = url.Split('?')[0].TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        internal static bool TryGet(string name, Hash128 hash, out byte[] bytes)
        {
            bytes = null;
            return bundles.TryGetValue(name, out var versions) && versions.TryGetValue(hash, out bytes);
        }

        internal static void Store(string name, Hash128 hash, byte[] bytes)
        {
            if (!bundles.ContainsKey(name))
            {
                bundles.Add(name, new Dictionary<Hash128, byte[]>());
            }
            bundles[name][hash] = bytes;
        }
    }
}
