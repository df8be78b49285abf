/*
 * Runs the game's HTTP requests as coroutines queued in a private TaskManager with a priority the
 * caller chooses, and tracks the connection type found by CheckConnection. Each public Request
 * overload builds a UnityWebRequest through a WebRequest* helper or directly, and every path ends
 * in WebRequest. WebRequest waits for the cache, sends the request, reports progress, hands the
 * finished request to a callback and disposes it. Once CheckConnection has set the type to None,
 * every overload answers its callback at once with null (or -1) without sending anything; the next
 * CheckConnection resets that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Evrofen;
using MelriRa;
using static DorvoRix.GlobalEvent;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class Network : Singleton<Network>
{
    #region Filed & Property

    /// <summary>
    /// Undefined until a check finishes; None is the only value that blocks requests.
    /// </summary>
    private NetworkTypeEnum _currentNetworkType = NetworkTypeEnum.Undefined;
    private TaskManager _taskManager = new TaskManager();

    public NetworkTypeEnum NetworkType => _currentNetworkType;

    [ParameterEvent(Requirement = HandlerRequirementType.Multiple)]
    public class ConnectionStateChanged : BaseEvent<ConnectionStateChanged>
    {
    }
    #endregion Filed & Property

    #region Interface methods

    /// <summary>
    /// Queues one request per URL. The first non-empty reply sets Mobile or WiFi and calls callback
    /// once, and later replies are ignored. If every URL fails, the type becomes None and callback
    /// runs; with an empty array nothing is sent and callback never runs. For example, with three
    /// URLs where the first two fail, failed reaches 2 and the type stays Undefined; a success on
    /// the third then sets the type from internetReachability.
    /// </summary>
    public void CheckConnection(string[] url, Action callback, int timeout = 0)
    {
        Debug.Log("[Network]: start checking internet connection");

        // Timed only for the log line in stopCheck.
        Stopwatch measureTime = Stopwatch.StartNew();
        Action stopCheck = () =>
        {
            Debug.LogFormat("[Network]: stop checking internet connection, time elapsed = [{0}: {1}]", measureTime.Elapsed.ToString(), _currentNetworkType);
            measureTime.Stop();
            if (callback != null)
            {
                callback();
            }
        };

        // Must come before the loop: if an earlier check left None, each Request below would
        // answer null at once without sending.
        _currentNetworkType = NetworkTypeEnum.Undefined;

        int failed = 0;
        for (int i = 0; i < url.Length; i++)
        {
            Request(url[i], null, (result) =>
            {
                // A reply that arrives after a success was already recorded is dropped, so
                // callback is not called twice.
                if (_currentNetworkType == NetworkTypeEnum.Mobile || _currentNetworkType == NetworkTypeEnum.WiFi)
                {
                    return;
                }

                if (string.IsNullOrEmpty(result))
                {
                    // Only when every URL has failed is the network None; until then a later
                    // answer may still find it.
                    if (++failed == url.Length)
                    {
                        _currentNetworkType = NetworkTypeEnum.None;
                        stopCheck();
                    }
                    else
                    {
                        _currentNetworkType = NetworkTypeEnum.Undefined;
                        return;
                    }
                }
                else
                {
                    // The successful reply already shows the connection works, so reachability
                    // only picks the label; NotReachable or any other value falls back to WiFi.
                    switch (Application.internetReachability)
                    {
                        case NetworkReachability.ReachableViaCarrierDataNetwork:
                            _currentNetworkType = NetworkTypeEnum.Mobile;
                            break;

                        case NetworkReachability.ReachableViaLocalAreaNetwork:
                            _currentNetworkType = NetworkTypeEnum.WiFi;
                            break;

                        default:
                            _currentNetworkType = NetworkTypeEnum.WiFi;
                            break;
                    }

                    stopCheck();
                }
            }, TaskManager.TaskPriorityEnum.RunOutQueue, timeout);
        }
    }

    /// <summary>
    /// Sends a GET and returns the body as text; a failed or HTTP-error request yields null.
    /// </summary>
    public void Request(string url, Action<float> progress, Action<string> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestBuffer(url, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(uwr.downloadHandler.text);
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: url [{0}], error request [{1}]", url, uwr == null ? "request is null" : uwr.error);
                response(null);
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Downloads and decodes an audio clip of audioType; yields null on failure.
    /// </summary>
    public void Request(string url, AudioType audioType, Action<float> progress, Action<AudioClip> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestAudio(url, audioType, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(DownloadHandlerAudioClip.GetContent(uwr));
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: error request [{0}, {1}]", url, uwr == null ? "request is null" : uwr.error);
                response(null);
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Sends a form POST of the param fields; yields the text body on success and null otherwise.
    /// </summary>
    public void Request(string url, Dictionary<string, string> param, Action<float> progress, Action<string> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestPost(url, param, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(uwr.downloadHandler.text);
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: url [{0}], error request [{1}]", url, uwr == null ? "request is null" : uwr.error);
                response(null);
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Sends a JSON POST of data. Unlike the other overloads, on an HTTP error it still passes the
    /// error body when there is one, so callers must inspect the text themselves.
    /// </summary>
    public void Request(string url, string data, Action<float> progress, Action<string> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestPost(url, data, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(uwr.downloadHandler.text);
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: url [{0}], error request [{1}]", url, uwr == null ? "request is null" : uwr.error);
                if (uwr != null && uwr.downloadHandler != null)
                {
                    response(uwr.downloadHandler.text);
                }
                else
                {
                    response(null);
                }
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Downloads a texture; yields null on failure.
    /// </summary>
    public void Request(string url, Action<float> progress, Action<Texture2D> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestTexture(url, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(DownloadHandlerTexture.GetContent(uwr));
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: url [{0}], error request [{1}]", url, uwr == null ? "request is null" : uwr.error);
                response(null);
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Sends a HEAD request and reports Content-Length as an int, or -1 when the network is None or
    /// the header is missing or not a number. The HTTP status is not checked, so an error response
    /// that carries a Content-Length still reports that size.
    /// </summary>
    public void Request(string url, Action<int> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(-1);
            return;
        }

        UnityWebRequest uwr = UnityWebRequest.Head(url);
        // Set here because this overload calls WebRequest directly rather than through a helper
        // that sets it; 0 leaves Unity's timeout off.
        uwr.timeout = timeout;

        _taskManager.AddTask(WebRequest(uwr, null, (_uwr) =>
        {
            string header = _uwr.GetResponseHeader("Content-Length");
            int size;
            if (int.TryParse(header, out size))
            {
                response(size);
            }
            else
            {
                response(-1);
            }
        }), priority);
    }

    /// <summary>
    /// Downloads an asset bundle keyed by hash for Unity's cache; yields null on failure.
    /// </summary>
    public void Request(string url, Hash128 hash, Action<float> progress, Action<AssetBundle> response, TaskManager.TaskPriorityEnum priority = TaskManager.TaskPriorityEnum.Default, int timeout = 0)
    {
        if (_currentNetworkType == NetworkTypeEnum.None)
        {
            response(null);
            return;
        }

        _taskManager.AddTask(WebRequestBundle(url, hash, progress, (uwr) =>
        {
            if (uwr != null && !uwr.isHttpError && !uwr.isNetworkError)
            {
                response(DownloadHandlerAssetBundle.GetContent(uwr));
            }
            else
            {
                Debug.LogErrorFormat("[Netowrk]: url [{0}], error request [{1}]", url, uwr == null ? "request is null" : uwr.error);
                response(null);
            }
        }, timeout), priority);
    }

    /// <summary>
    /// Delegates to TaskManager.Clear for the queued work.
    /// </summary>
    public void Clear()
    {
        _taskManager.Clear();
    }

    #endregion Interface methods

    #region Internal method

    private IEnumerator WebRequestPost(string url, Dictionary<string, string> formFields, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        UnityWebRequest uwr = UnityWebRequest.Post(url, formFields);

        // UnityWebRequest.timeout is in seconds; 0 applies no timeout.
        uwr.timeout = timeout;
        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequestPost(string url, string data, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        UnityWebRequest uwr = new UnityWebRequest(url, "POST")
        {
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data)),
            downloadHandler = new DownloadHandlerBuffer()
        };
        // The raw body is UTF-8 JSON, so the content type is set on the upload handler.
        uwr.uploadHandler.contentType = "application/json";
        uwr.timeout = timeout;

        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequestBuffer(string url, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        UnityWebRequest uwr = UnityWebRequest.Get(url);

        uwr.timeout = timeout;
        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequestTexture(string url, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);

        uwr.timeout = timeout;
        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequestAudio(string url, AudioType audioType, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(url, audioType);

        uwr.timeout = timeout;
        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequestBundle(string url, Hash128 hash, Action<float> progress, Action<UnityWebRequest> response, int timeout = 0)
    {
        // The last argument is the CRC; 0 skips the CRC check.
        UnityWebRequest uwr = UnityWebRequest.GetAssetBundle(url, hash, 0);

        uwr.timeout = timeout;
        return WebRequest(uwr, progress, response);
    }

    private IEnumerator WebRequest(UnityWebRequest request, Action<float> progress, Action<UnityWebRequest> response)
    {
        // Every request, not only bundles, waits until Unity's cache system is ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        // With a progress callback, the request is polled once per frame and 1 is reported at the
        // end, for example 0, 0.4, 0.9, 1. Without one, the coroutine simply yields on the send
        // operation.
        if (progress != null)
        {
            request.SendWebRequest();
            while (!request.isDone)
            {
                progress(request.downloadProgress);
                yield return null;
            }
            progress(1);
        }
        else
        {
            yield return request.SendWebRequest();
        }
        // The request is disposed right after response returns, so callbacks must read the text,
        // texture, clip or bundle synchronously.
        response(request);
        request.Dispose();
    }

    #endregion Internal method

    #region Local private

    /// <summary>
    /// Undefined is both the start state and the state during a check; None is set only when every
    /// probe URL failed.
    /// </summary>
    public enum NetworkTypeEnum
    {
        None,
        Mobile,
        WiFi,
        Undefined
    }

    #endregion Local private
}
