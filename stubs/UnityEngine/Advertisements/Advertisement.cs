// Stand-in for Unity Ads (UnityEngine.Advertisements; the ads service is not available here): no ad ever loads by itself.
// A placement is ready only after a test's own call Advertisement.MakeReady(placementId, result); Show then reports
// that result and uses the ad up. Show of a placement that is not ready reports Failed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private const string DefaultPlacement = "";
        private static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

        static Advertisement()
        {
            EngineLoop.ResetHooks += () =>
            {
                ready.Clear();
                isInitialized = false;
            };
        }

        public static bool isInitialized { get; private set; }

        /// <summary>Not a Unity member: only a test's own call makes an ad of the placement ready and chooses how its showing ends.</summary>
        internal static void MakeReady(string placementId, ShowResult result)
        {
            ready[placementId ?? DefaultPlacement] = result;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var key = placementId ?? DefaultPlacement;
            ShowResult result;
            if (!ready.TryGetValue(key, out result))
            {
                result = ShowResult.Failed;
            }
            ready.Remove(key);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
