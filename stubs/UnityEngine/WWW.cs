// Stand-in for UnityEngine.WWW (the Unity engine is not available here): a GET through the same real HTTP transfer as
// UnityWebRequest (Networking/UnityWebRequest.cs). It completes asynchronously; isDone is polled from the frame loop,
// and a coroutine that yields the WWW resumes once the response has come.
using System;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<Http.Response> _task;
        private Http.Response _response;
        private Texture2D _texture;
        private AssetBundle _assetBundle;
        private string _cacheName;
        private Hash128 _cacheHash;

        public WWW(string url)
        {
            this.url = url;
            _task = Http.Send("GET", url, null, null, 0);
        }

        private WWW(string url, string cacheName, Hash128 hash, byte[] cached)
        {
            this.url = url;
            _cacheName = cacheName;
            _cacheHash = hash;
            if (cached != null)
            {
                _response = new Http.Response { Status = 200, Body = cached };
            }
            else
            {
                _task = Http.Send("GET", url, null, null, 0);
            }
        }

        /// <summary>
        /// crc is ignored here, whereas Unity refuses a downloaded bundle whose CRC does not match;
        /// only the version goes into the cache hash.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            var name = Caching.NameOf(url);
            var hash = new Hash128(0, 0, 0, (uint)version);
            byte[] cached;
            Caching.TryGet(name, hash, out cached);
            return new WWW(url, name, hash, cached);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (_response == null && _task.IsCompleted)
                {
                    _response = _task.Result;
                    if (error == null && _cacheName != null)
                    {
                        Caching.Store(_cacheName, _cacheHash, _response.Body);
                    }
                }
                return _response != null;
            }
        }

        /// <summary>
        /// Only 0 or 1 in this stub, while Unity reports the download's progress in between.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>Null while loading and on success.</summary>
        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                return _response.Error ?? (_response.Status >= 400 ? _response.Status + " " + _response.Reason : null);
            }
        }

        public byte[] bytes
        {
            get { return isDone && _response.Body != null ? _response.Body : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? System.Text.Encoding.UTF8.GetString(bytes) : ""; }
        }

        public Texture2D texture
        {
            get
            {
                if (_texture == null && isDone)
                {
                    _texture = Http.Texture(bytes);
                }
                return _texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && isDone && bytes.Length > 0)
                {
                    _assetBundle = AssetBundle.LoadFromMemory(bytes);
                }
                return _assetBundle;
            }
        }

        public AudioClip GetAudioClip()
        {
            return isDone ? Http.Audio(bytes, url) : null;
        }

        /// <summary>
        /// Empty here, so a running transfer is not aborted, unlike Unity, where Dispose stops the
        /// download and frees its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
