// Stand-in for UnityEngine.Networking (the Unity engine is not available here): UnityWebRequest does real HTTP through
// System.Net.Http on a worker task; the frame loop polls isDone, and the result (status, headers, body, error) is taken
// over on the first poll after the response came; downloadProgress follows the bytes received. Downloaded images keep only their size (PNG/JPEG headers are read),
// audio only its length (WAV headers are read), and bundles are read in the stand-in format of AssetBundle.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";

        private Http.Response _response;
        private Task<Http.Response> _task;
        private bool _done;
        private string _cacheName;
        private Hash128 _cacheHash;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        public bool isDone
        {
            get
            {
                if (!_done && _task != null && _task.IsCompleted)
                {
                    Finish(_task.Result);
                }
                return _done;
            }
        }

        private volatile float _progress;

        public float downloadProgress
        {
            get { return isDone ? 1f : _progress; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = string.Join("&", formFields.Select(f => EscapeURL(f.Key) + "=" + EscapeURL(f.Value)));
            return new UnityWebRequest(uri, kHttpVerbPOST)
            {
                uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(body)) { contentType = "application/x-www-form-urlencoded" },
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            var request = new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc) };
            if (hash.isValid)
            {
                request._cacheName = Caching.NameOf(uri);
                request._cacheHash = hash;
            }
            return request;
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        /// <summary>
        /// A second call starts another transfer and replaces the pending task. Unity instead
        /// throws InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] cached;
            if (_cacheName != null && Caching.TryGet(_cacheName, _cacheHash, out cached))
            {
                Finish(new Http.Response { Status = 200, Body = cached });
            }
            else
            {
                _task = Http.Send(method, url, uploadHandler?.data, uploadHandler?.contentType, timeout, received => _progress = received);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public string GetResponseHeader(string name)
        {
            string value = null;
            if (isDone && _response?.Headers != null)
            {
                _response.Headers.TryGetValue(name, out value);
            }
            return value;
        }

        private void Finish(Http.Response response)
        {
            _done = true;
            _response = response;
            responseCode = response.Status;
            isNetworkError = response.Error != null;
            error = response.Error ?? (response.Status >= 400 ? "HTTP/1.1 " + response.Status + " " + response.Reason : null);
            if (!isNetworkError && !isHttpError && _cacheName != null)
            {
                Caching.Store(_cacheName, _cacheHash, response.Body);
            }
            downloadHandler?.Receive(response.Body ?? new byte[0], url);
        }

        /// <summary>
        /// Releases nothing and leaves a running transfer going. Unity's Dispose frees the native
        /// request and, by default, its upload and download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone
        {
            get { return webRequest.isDone; }
            internal set { }
        }

        public override float progress
        {
            get { return webRequest.downloadProgress; }
            internal set { }
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }

        public string text
        {
            get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); }
        }

        internal virtual void Receive(byte[] bytes, string url)
        {
            data = bytes;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            texture = Http.Texture(bytes);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerTexture)?.texture;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// audioType is ignored here, and Receive always reads the bytes as WAV. Unity picks the
        /// decoder by audioType.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        public AudioClip audioClip { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            audioClip = Http.Audio(bytes, url);
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>
        /// hash and crc are not used by the handler, so a CRC mismatch never fails the request. In
        /// Unity a non-zero crc is checked against the downloaded bundle.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
        }

        public AssetBundle assetBundle { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            assetBundle = bytes.Length == 0 ? null : AssetBundle.LoadFromMemory(bytes);
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    /// <summary>Not a Unity type: the HTTP transfer and the decoding shared by UnityWebRequest and WWW.</summary>
    internal static class Http
    {
        private static readonly HttpClient client = new HttpClient();

        internal sealed class Response
        {
            public long Status;
            public string Reason;
            public byte[] Body;
            public string Error;
            public Dictionary<string, string> Headers;
        }

        /// <summary>The body is read in parts; progress hears the share received so far when the length is known.</summary>
        internal static Task<Response> Send(string method, string url, byte[] body, string contentType, int timeoutSeconds, Action<float> progress = null)
        {
            return Task.Run(async () =>
            {
                var cancel = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                    }
                    using (var answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var header in answer.Headers.Concat(answer.Content.Headers))
                        {
                            headers[header.Key] = string.Join(", ", header.Value);
                        }
                        return new Response
                        {
                            Status = (long)answer.StatusCode,
                            Reason = answer.ReasonPhrase,
                            Body = await Read(answer.Content, progress, cancel.Token),
                            Headers = headers
                        };
                    }
                }
                catch (OperationCanceledException)
                {
                    return new Response { Error = "Request timeout" };
                }
                catch (Exception e)
                {
                    return new Response { Error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message };
                }
            });
        }

        private static async Task<byte[]> Read(HttpContent content, Action<float> progress, CancellationToken cancel)
        {
            var length = content.Headers.ContentLength ?? 0;
            var body = new System.IO.MemoryStream();
            var buffer = new byte[8192];
            using (var stream = await content.ReadAsStreamAsync(cancel))
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel)) > 0)
                {
                    body.Write(buffer, 0, read);
                    if (progress != null && length > 0)
                    {
                        progress((float)body.Length / length);
                    }
                }
            }
            return body.ToArray();
        }

        /// <summary>A blank texture of the image's size; 8x8 when the bytes are no PNG or JPEG image.</summary>
        internal static Texture2D Texture(byte[] bytes)
        {
            int width = 8, height = 8;
            if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
            {
                width = BigEndian(bytes, 16);
                height = BigEndian(bytes, 20);
            }
            else if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                for (int i = 2; i + 9 < bytes.Length;)
                {
                    int marker = bytes[i + 1];
                    int length = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2)
                    {
                        height = (bytes[i + 5] << 8) | bytes[i + 6];
                        width = (bytes[i + 7] << 8) | bytes[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            return new Texture2D(width, height);
        }

        /// <summary>A clip of the WAV data's length; an empty clip for other data.</summary>
        internal static AudioClip Audio(byte[] bytes, string url)
        {
            int channels = 1, frequency = 44100, samples = 0;
            if (bytes.Length >= 44 && System.Text.Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF")
            {
                channels = BitConverter.ToInt16(bytes, 22);
                frequency = BitConverter.ToInt32(bytes, 24);
                int bits = BitConverter.ToInt16(bytes, 34);
                samples = BitConverter.ToInt32(bytes, 40) / Math.Max(1, channels * bits / 8);
            }
            return AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url), samples, channels, frequency, false);
        }

        private static int BigEndian(byte[] bytes, int at)
        {
            return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
        }
    }
}
