// Stand-in for the Appodeal Unity plug-in's static API (AppodealAds.Unity.Api.Appodeal), which cannot be had here:
// no ad network is reached, so no ad ever loads unless a test's own call says so (SetLoadedForTest); what the game
// set (initialized types, filters, disabled networks, shown ads) is kept where a test can read it.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        // Ad types are bit flags: the game combines them with bitwise OR.
        public const int INTERSTITIAL = 1;
        public const int BANNER = 2;
        public const int REWARDED_VIDEO = 4;

        private static IInterstitialAdListener _interstitialListener;
        private static IRewardedVideoAdListener _rewardedVideoListener;
        private static IBannerAdListener _bannerListener;

        static Appodeal()
        {
            // A loaded ad or a test's setting never carries over into the next run.
            UnityEngine.EngineLoop.ResetHooks += ResetForTest;
        }

        /// <summary>Ad types passed to initialize, combined.</summary>
        public static int InitializedTypes { get; private set; }

        /// <summary>Ad types with an ad ready to show.</summary>
        public static int LoadedTypes { get; private set; }

        /// <summary>Ad types whose automatic caching was turned off with setAutoCache.</summary>
        public static int AutoCacheDisabledTypes { get; private set; }

        /// <summary>The consent flag given to initialize (true when initialize was called without it).</summary>
        public static bool HasConsent { get; private set; }

        public static bool ChildDirectedTreatment { get; private set; }

        public static bool LocationPermissionCheckDisabled { get; private set; }

        /// <summary>Banner types currently on screen.</summary>
        public static int VisibleBannerTypes { get; private set; }

        public static readonly List<string> DisabledNetworks = new List<string>();

        public static readonly Dictionary<string, object> SegmentFilters = new Dictionary<string, object>();

        /// <summary>Cache requests, in order (nothing is fetched).</summary>
        public static readonly List<int> CacheRequests = new List<int>();

        /// <summary>Ads shown, in order: the type and the placement (null without one).</summary>
        public static readonly List<KeyValuePair<int, string>> Shown = new List<KeyValuePair<int, string>>();

        public static int TestScreenShownCount { get; private set; }

        public static void initialize(string appKey, int adTypes)
        {
            initialize(appKey, adTypes, true);
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            InitializedTypes |= adTypes;
            HasConsent = hasConsent;
        }

        public static bool isLoaded(int adTypes)
        {
            return (LoadedTypes & InitializedTypes & adTypes) != 0;
        }

        public static bool canShow(int adTypes)
        {
            return isLoaded(adTypes);
        }

        public static bool canShow(int adTypes, string placement)
        {
            return isLoaded(adTypes);
        }

        public static bool show(int adTypes)
        {
            return show(adTypes, null);
        }

        /// <summary>
        /// Shows a loaded ad of the given type: the listener hears that it is shown. An interstitial or rewarded video is
        /// used up by showing it; it ends when a test calls SimulateShowResult.
        /// </summary>
        public static bool show(int adTypes, string placement)
        {
            if (!isLoaded(adTypes))
            {
                return false;
            }

            Shown.Add(new KeyValuePair<int, string>(adTypes, placement));

            if ((adTypes & INTERSTITIAL) != 0 && (LoadedTypes & INTERSTITIAL) != 0)
            {
                LoadedTypes &= ~INTERSTITIAL;
                _interstitialListener?.onInterstitialShown();
            }
            else if ((adTypes & REWARDED_VIDEO) != 0 && (LoadedTypes & REWARDED_VIDEO) != 0)
            {
                LoadedTypes &= ~REWARDED_VIDEO;
                _rewardedVideoListener?.onRewardedVideoShown();
            }
            else if ((adTypes & BANNER) != 0)
            {
                VisibleBannerTypes |= BANNER;
                _bannerListener?.onBannerShown();
            }

            return true;
        }

        public static void hide(int adTypes)
        {
            VisibleBannerTypes &= ~adTypes;
        }

        public static void cache(int adTypes)
        {
            CacheRequests.Add(adTypes);
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
            if (autoCache)
            {
                AutoCacheDisabledTypes &= ~adTypes;
            }
            else
            {
                AutoCacheDisabledTypes |= adTypes;
            }
        }

        public static void showTestScreen()
        {
            TestScreenShownCount++;
        }

        public static void disableLocationPermissionCheck()
        {
            LocationPermissionCheckDisabled = true;
        }

        public static void setChildDirectedTreatment(bool value)
        {
            ChildDirectedTreatment = value;
        }

        public static void disableNetwork(string network)
        {
            if (!DisabledNetworks.Contains(network))
            {
                DisabledNetworks.Add(network);
            }
        }

        public static void setSegmentFilter(string name, bool value)
        {
            SegmentFilters[name] = value;
        }

        public static void setSegmentFilter(string name, int value)
        {
            SegmentFilters[name] = value;
        }

        public static void setSegmentFilter(string name, double value)
        {
            SegmentFilters[name] = value;
        }

        public static void setSegmentFilter(string name, string value)
        {
            SegmentFilters[name] = value;
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            _interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            _rewardedVideoListener = listener;
        }

        public static void setBannerCallbacks(IBannerAdListener listener)
        {
            _bannerListener = listener;
        }

        /// <summary>
        /// Only a test calls this: makes ads of the given types loaded (the listeners hear of the load) or not loaded.
        /// </summary>
        internal static void SetLoadedForTest(int adTypes, bool loaded)
        {
            if (!loaded)
            {
                LoadedTypes &= ~adTypes;
                return;
            }

            LoadedTypes |= adTypes;
            if ((adTypes & INTERSTITIAL) != 0)
            {
                _interstitialListener?.onInterstitialLoaded(false);
            }
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                _rewardedVideoListener?.onRewardedVideoLoaded(false);
            }
            if ((adTypes & BANNER) != 0)
            {
                _bannerListener?.onBannerLoaded(false);
            }
        }

        /// <summary>
        /// Only a test calls this: ends the shown ad of one type as the user did. An interstitial: clicked (if so), then
        /// closed. A rewarded video: finished with its reward (if watched to the end), then closed. A banner: clicked.
        /// </summary>
        internal static void SimulateShowResult(int adType, bool finished, bool clicked, double rewardAmount = 0, string rewardName = null)
        {
            if (adType == INTERSTITIAL)
            {
                if (clicked)
                {
                    _interstitialListener?.onInterstitialClicked();
                }
                _interstitialListener?.onInterstitialClosed();
            }
            else if (adType == REWARDED_VIDEO)
            {
                if (finished)
                {
                    _rewardedVideoListener?.onRewardedVideoFinished(rewardAmount, rewardName);
                }
                _rewardedVideoListener?.onRewardedVideoClosed(finished);
            }
            else if (adType == BANNER && clicked)
            {
                _bannerListener?.onBannerClicked();
            }
        }

        /// <summary>Only a test calls this: forgets everything set, as at a fresh start of the app.</summary>
        internal static void ResetForTest()
        {
            _interstitialListener = null;
            _rewardedVideoListener = null;
            _bannerListener = null;
            InitializedTypes = 0;
            LoadedTypes = 0;
            AutoCacheDisabledTypes = 0;
            VisibleBannerTypes = 0;
            HasConsent = false;
            ChildDirectedTreatment = false;
            LocationPermissionCheckDisabled = false;
            TestScreenShownCount = 0;
            DisabledNetworks.Clear();
            SegmentFilters.Clear();
            CacheRequests.Clear();
            Shown.Clear();
        }
    }
}
