/*
 * Downloads a resource with the WWW class, from the Url field or from a URL received at run time,
 * either directly or through the asset cache keyed by Version and Crc. Each request runs in its
 * own coroutine on CoroutineHost and records itself in _currentWWW so Update can report progress.
 * A failed request is logged and stopped; a finished one goes to HandleWWW, which reads the result
 * in the form chosen by DataType and fires the matching output. GetOutputPoints exposes Progress
 * plus only that output.
 */
namespace Evrofen.Elements
{
    using System;
    using System.Collections;
	using UnityEngine;
    using DorvoRix;

    [ElementDefinition(Name = "WWW", Path = "Unity Subsystem/WWW", Tooltip = "Load data over WWW", Color = "#00FF86FF")]
    public class WWWElement : Element, IOutputPointParse
    {
        public INPUT_POINT<string> ExternalUrl = new INPUT_POINT<string>();
        public INPUT_POINT InternalUrl = new INPUT_POINT();

        public OUTPUT_POINT<float> Progress = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<AssetBundle> AssetBundleData = new OUTPUT_POINT<AssetBundle>();
        public OUTPUT_POINT<string> TextData = new OUTPUT_POINT<string>();
        public OUTPUT_POINT<VSObject> TextureData = new OUTPUT_POINT<VSObject>();
		public OUTPUT_POINT<VSObject> AudioClipData = new OUTPUT_POINT<VSObject>();

        [ViewInDiagram]
        public WWWDataType DataType;

        public string Url;
        public bool FromCache;
        public int Version;
        public uint Crc;

        /// <summary>
        /// The latest request, whose progress Update reports; each load handles its own result.
        /// </summary>
        private WWW _currentWWW;

        public override void Constructor()
        {
            ExternalUrl.Handler = ExternalUrlHandler;
            InternalUrl.Handler = InternalUrlHandler;
        }

        private void Update()
        {
            // Progress is sent only while the latest request is still running, so the frame on
            // which it finishes sends nothing.
            if (_currentWWW != null && !_currentWWW.isDone)
            {
                Progress.Execute(_currentWWW.progress);
            }
        }

        private void ExternalUrlHandler(string value)
        {
            // FromCache picks the loader for both inputs. ExternalUrl uses the incoming string
            // instead of the Url field.
            if (FromCache)
            {
                CoroutineHost.StartCoroutine(WWWLoadFromCashe(value));
            }
            else
            {
                CoroutineHost.StartCoroutine(WWWLoad(value));
            }
        }

        private void InternalUrlHandler()
        {
            if (FromCache)
            {
                CoroutineHost.StartCoroutine(WWWLoadFromCashe(Url));
            }
            else
            {
                CoroutineHost.StartCoroutine(WWWLoad(Url));
            }
        }

        private IEnumerator WWWLoad(string url)
        {
            var www = new WWW(url);
            _currentWWW = www;
            yield return www;
            // An error ends the coroutine after logging, so no data output fires. _currentWWW
            // keeps the finished request until another one replaces it, and since that request is
            // done, Update reports nothing more.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogErrorFormat("Evrofen VS: element [{0}] error [{1}]", name, www.error);
                yield break;
            }

            HandleWWW(www);
        }

        private IEnumerator WWWLoadFromCashe(string url)
        {
            // Waits one frame at a time until the caching system reports ready, before the cache
            // can be queried.
            while (!Caching.ready)
            {
                yield return null;
            }

            // The cached copy is reused only when it matches Version and Crc; otherwise the
            // resource is downloaded again.
            var www = WWW.LoadFromCacheOrDownload(url, Version, Crc);
            _currentWWW = www;
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogErrorFormat("Evrofen VS: element [{0}] www error [{1}]", name, www.error);
                yield break;
            }

            HandleWWW(www);
        }

        private void HandleWWW(WWW www)
        {
            switch (DataType)
            {
                case WWWDataType.Bundle:
                    AssetBundleData.Execute(www.assetBundle);
                    break;
                case WWWDataType.Text:
                    TextData.Execute(www.text);
                    break;
                case WWWDataType.Texture:
                    TextureData.Execute(new VSObject(www.texture));
                    break;
				case WWWDataType.AudioClip:
					var audioClip = www.GetAudioClip();
					AudioClipData.Execute(new VSObject(audioClip));
                    break;
            }

            // Clears the reference only if no newer request has replaced it. Otherwise an older
            // load finishing late would stop progress reports for the current one.
            if (_currentWWW == www)
            {
                _currentWWW = null;
            }
        }

        public System.Collections.Generic.Dictionary<string, object> GetOutputPoints()
        {
            var outputPoints = new System.Collections.Generic.Dictionary<string, object>();
            // Progress is listed for every DataType, followed by at most one data output under a
            // short key rather than the field name.
            outputPoints.Add("Progress", Progress);
            switch (DataType)
            {
                case WWWDataType.Bundle:
                    outputPoints.Add("AssetBundle", AssetBundleData);
                    break;
                case WWWDataType.Text:
                    outputPoints.Add("Text", TextData);
                    break;
                case WWWDataType.Texture:
                    outputPoints.Add("Texture", TextureData);
                    break;
				case WWWDataType.AudioClip:
					outputPoints.Add("AudioClip", AudioClipData);
					break;
            }
            return outputPoints;
        }
    }
}
