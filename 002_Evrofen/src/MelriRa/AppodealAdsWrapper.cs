/*
 * Adapts the Appodeal SDK to the game's ads wrapper interface and relays its callbacks as global
 * AdsResult events. The constructor maps three AdsTypeEnum values to Appodeal type constants.
 * Initialize starts the SDK once, in one of two modes, records the requested types and registers
 * this object for callbacks. Show and Hide translate an AdsTypeEnum into its Appodeal constant.
 * Show raises Closed at once when it cannot show, so listeners get a result either way.
 */
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using static MelriRa.GamesAds;
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
    public sealed class AppodealAdsWrapper : IAdsWrapper, IInterstitialAdListener, IRewardedVideoAdListener, IBannerAdListener
    {
        /// <summary>
        /// Only INTERSTITIAL, BANNER and REWARDED are mapped; any other AdsTypeEnum makes the
        /// lookups in Show, Hide, AdsIsLoaded and GetAdTypes throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<AdsTypeEnum, int> _appodealAdType;
        /// <summary>
        /// Appodeal constants requested in full-mode Initialize; IsLoaded checks these, and the
        /// list stays empty in key-only mode.
        /// </summary>
        private readonly List<int> _registeredAppodealAdsTypes;
        private bool _sdkInit;

        public AppodealAdsWrapper()
        {
            _appodealAdType = new Dictionary<AdsTypeEnum, int>
            {
                { AdsTypeEnum.INTERSTITIAL, Appodeal.INTERSTITIAL },
                { AdsTypeEnum.BANNER, Appodeal.BANNER },
                { AdsTypeEnum.REWARDED, Appodeal.REWARDED_VIDEO }
            };

            _registeredAppodealAdsTypes = new List<int>();
        }

        public bool IsInitialized
        {
            get { return _sdkInit; }
        }

        public bool IsLoaded
        {
            // True only when every registered type reports loaded, stopping at the first that is
            // not; with nothing registered the loop never runs and the result is false.
            get
            {
                var isLoaded = false;
                for (int i = 0; i < _registeredAppodealAdsTypes.Count; i++)
                {
                    var adType = _registeredAppodealAdsTypes[i];
                    isLoaded = Appodeal.isLoaded(adType);
                    if (!isLoaded)
                        break;
                }

                return isLoaded;
            }
        }

        public void Initialize(params object[] parameters)
        {
            if (_sdkInit)
                return;

            // parameters[0] is always the app key; with more than one parameter, indices 1 to 5
            // must hold the type list and four flags in this order, or the casts throw.
            var appKey = (string)parameters[0];

            if (parameters.Length > 1)
            {
                var adsCommonTypes = (List<AdsTypeEnum>)parameters[1];
                var locationPermission = (bool)parameters[2];
                var isChildrenDirected = (bool)parameters[3];
                var useCoarseLocal = (bool)parameters[4];
                var useCoarseLocalData = (bool)parameters[5];

                if (!locationPermission)
                    Appodeal.disableLocationPermissionCheck();

                if (isChildrenDirected)
                    Appodeal.setChildDirectedTreatment(true);

                Appodeal.disableNetwork("yandex");

                // useCoarseLocal selects the initialize overload that also passes
                // useCoarseLocalData.
                if (useCoarseLocal)
                    Appodeal.initialize(appKey, GetAdTypes(adsCommonTypes), useCoarseLocalData);
                else
                    Appodeal.initialize(appKey, GetAdTypes(adsCommonTypes));

                // Records each requested type's constant for IsLoaded; a type listed twice is
                // recorded twice.
                for (int i = 0; i < adsCommonTypes.Count; i++)
                {
                    var commonType = adsCommonTypes[i];
                    _registeredAppodealAdsTypes.Add(_appodealAdType[commonType]);
                }

                Appodeal.setInterstitialCallbacks(this);
                Appodeal.setBannerCallbacks(this);
                Appodeal.setRewardedVideoCallbacks(this);
            }
            else
            {
                // Key-only mode: interstitial only, with the crossPromoMode segment filter set and
                // auto caching off, so one interstitial is cached by hand after its callbacks are
                // set; banner and rewarded callbacks are not registered.
                Appodeal.setSegmentFilter("crossPromoMode", true);
                Appodeal.setAutoCache(Appodeal.INTERSTITIAL, false);
                Appodeal.initialize(appKey, Appodeal.INTERSTITIAL);

                Appodeal.setInterstitialCallbacks(this);

                Appodeal.cache(Appodeal.INTERSTITIAL);
            }

            _sdkInit = true;
        }

        public void Show(params object[] parameters)
        {
            if (!IsInitialized)
                return;

            var adsType = (AdsTypeEnum)parameters[0];
            var adType = _appodealAdType[adsType];

            // An optional string at parameters[1] names a placement; null, a non-string or empty
            // text falls back to the placement-free canShow and show calls.
            var placement = string.Empty;

            if (parameters.Length > 1)
                placement = parameters[1] as string;

            if (string.IsNullOrEmpty(placement))
            {
                // Both checks must pass; otherwise a Closed result is raised at once for the
                // requested type, so listeners receive an outcome though no ad appeared.
                if (Appodeal.canShow(adType) && Appodeal.isLoaded(adType))
                {
                    Appodeal.show(adType);
                }
                else
                {
                    Debug.LogFormat("[Appodeal Ads]: Can't show (without placement) [{0}, Type = {1}]", adsType, adType);
                    GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Closed, adsType));
                }
            }
            else
            {
                if (Appodeal.canShow(adType, placement) && Appodeal.isLoaded(adType))
                {
                    Appodeal.show(adType, placement);
                }
                else
                {
                    Debug.LogFormat("[Appodeal Ads]: Cant show [{0}, Type = {1}], Placement [{2}]", adsType, adType, placement);
                    GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Closed, adsType));
                }
            }
        }

        public void ShowTestScreen()
        {
            Appodeal.showTestScreen();
        }

        public void Hide(params object[] parameters)
        {
            // Like Show, does nothing before Initialize and raises no event.
            if (!IsInitialized)
                return;

            var adsType = (AdsTypeEnum)parameters[0];
            var adType = _appodealAdType[adsType];

            Appodeal.hide(adType);
        }

        public void SetCustomRule<T>(string name, object value)
        {
            // Dispatches on the runtime type of value to the matching setSegmentFilter overload;
            // values of any other type are ignored.
            if (value is int)
                Appodeal.setSegmentFilter(name, (int)value);
            else if (value is bool)
                Appodeal.setSegmentFilter(name, (bool)value);
            else if (value is double)
                Appodeal.setSegmentFilter(name, (double)value);
            else if (value is string)
                Appodeal.setSegmentFilter(name, (string)value);
        }

        #region Callbacks

        /// <summary>
        /// Load and load-failure callbacks only log; the shown, closed, clicked, expired and
        /// finished callbacks each raise an AdsResult for their ad type.
        /// </summary>
        public void onInterstitialLoaded(bool isPrecache)
        {
            Debug.LogFormat("[Games Ads]: Interstitial Loaded [isPrecache = {0}]", isPrecache);
        }

        public void onInterstitialFailedToLoad()
        {
            Debug.Log("[Games Ads]: Interstitial Failed To Load");
        }

        public void onInterstitialShown()
        {
            Debug.Log("[Games Ads]: Interstitial Shown");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Shown, AdsTypeEnum.INTERSTITIAL));
        }

        public void onInterstitialClosed()
        {
            Debug.Log("[Games Ads]: Interstitial Closed");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Closed, AdsTypeEnum.INTERSTITIAL));
        }

        public void onInterstitialClicked()
        {
            Debug.Log("[Games Ads]: Interstitial Clicked");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Clicked, AdsTypeEnum.INTERSTITIAL));
        }

        public void onInterstitialExpired()
        {
            Debug.Log("[Games Ads]: Interstitial Expired");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Expired, AdsTypeEnum.INTERSTITIAL));
        }

        public void onRewardedVideoLoaded(bool precache)
        {
            Debug.Log("[Games Ads]: Rewarded Video Loaded");
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("[Games Ads]: Rewarded Video Load Failed");
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("[Games Ads]: Rewarded Video Shown");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Shown, AdsTypeEnum.REWARDED));
        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            Debug.LogFormat("[Games Ads]: Rewarded Video Finished [amount = {0}, name = {1}]", amount, name);
            // Uses the reward form of AdsResult, carrying the amount and reward name instead of a
            // result kind and ad type.
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(amount, name));
        }

        public void onRewardedVideoClosed(bool finished)
        {
            Debug.LogFormat("[Games Ads]: Rewarded Video Closed [finished = {0}]", finished);
            // A rewarded close becomes Finished when the SDK reports the video as finished,
            // otherwise Closed.
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(finished ? AdsResultEnum.Finished : AdsResultEnum.Closed, AdsTypeEnum.REWARDED));
        }

        public void onRewardedVideoExpired()
        {
            Debug.Log("[Games Ads]: Rewarded Video Expired");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Expired, AdsTypeEnum.REWARDED));
        }

        public void onBannerLoaded(bool isPrecache)
        {
            Debug.LogFormat("[Games Ads]: Banner Loaded [isPrecache = {0}]", isPrecache);
        }

        public void onBannerFailedToLoad()
        {
            Debug.Log("[Games Ads]: Banner Failed To Load");
        }

        public void onBannerShown()
        {
            Debug.Log("[Games Ads]: Banner Shown");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Shown, AdsTypeEnum.BANNER));
        }

        public void onBannerClicked()
        {
            Debug.Log("[Games Ads]: Banner Clicked");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Clicked, AdsTypeEnum.BANNER));
        }

        public void onBannerExpired()
        {
            Debug.Log("[Games Ads]: Banner Expired");
            GlobalEvent.BaseEvent<AdsResult>.Call(new AdsResult(AdsResultEnum.Expired, AdsTypeEnum.BANNER));
        }

        public bool AdsIsLoaded(object param)
        {
            // Checks one type directly, unlike IsLoaded, which needs every registered type to be
            // loaded.
            var adsType = (AdsTypeEnum)param;
            var adType = _appodealAdType[adsType];
            return Appodeal.isLoaded(adType);
        }

        #endregion Callbacks

        #region private methods

        private int GetAdTypes(List<AdsTypeEnum> adsCommonTypes)
        {
            // Builds the Appodeal type mask by OR-ing the mapped constants, e.g. [INTERSTITIAL,
            // BANNER] gives Appodeal.INTERSTITIAL | Appodeal.BANNER; the first entry seeds the
            // mask, so the list must not be empty.
            var customTypes = _appodealAdType[adsCommonTypes[0]];

            if (adsCommonTypes.Count > 1)
            {
                for (int i = 1; i < adsCommonTypes.Count; i++)
                {
                    customTypes |= _appodealAdType[adsCommonTypes[i]];
                }
            }

            return customTypes;
        }

        #endregion private methods
    }
}
