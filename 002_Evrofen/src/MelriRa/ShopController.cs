/*
 * Connects unlock requests to the purchase and ads services through the global event bus. A
 * BuyUnlock or AdsUnlock request stores its callback as the single pending one and starts a
 * product purchase or a rewarded ad. A purchase result answers with the saved UnlockLevels flag. A
 * rewarded-ad result answers true when finished and false when failed, closed or expired. The
 * callback is cleared after one reply. The deferred-purchase handler sets and saves UnlockLevels,
 * and the message classes define the request events, each carrying a callback.
 */
namespace MelriRa
{
    using System;
    using Extensions;
    using Evrofen;
    using Evrofen.Elements;
    using DorvoRix;
    using Stores;
    using UnityEngine;

    [ElementDefinition(Name = "Shop Controller", Path = "_MelriRa/Build with Leo/Common", Tooltip = "shop controller")]
    public class ShopController : Element, IDisposable
    {
        /// <summary>
        /// Product id returned to GetUnlockProductName requests and sent with purchase requests.
        /// </summary>
        [ViewInDiagram] public string UnlockProductName;

        public ShopController()
        {
        }

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }

        [GlobalEvent.HandlerEvent]
        private void OnGetUnlockProductName(MessageInteraface.GetUnlockProductName ev)
        {
            ev.Result(this.UnlockProductName);
        }

        [GlobalEvent.HandlerEvent]
        private void OnBuyUnlock(MessageInteraface.BuyUnlock ev)
        {
            // Replaces any pending callback, so a second request before a result leaves the first
            // unanswered.
            this._currentUnlockResult = ev.Result;
            GlobalEvent.BaseEvent<PurchaseManager.ProductPurchase>.Call(new PurchaseManager.ProductPurchase(this.UnlockProductName));
        }

        [GlobalEvent.HandlerEvent]
        private void OnAdsUnlock(MessageInteraface.AdsUnlock ev)
        {
            this._currentUnlockResult = ev.Result;
            // The rewarded ad is requested under the "Reward_levels" placement.
            GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.REWARDED, "Reward_levels"));
        }

        [GlobalEvent.HandlerEvent]
        private void OnProductPurchaseResult(PurchaseManager.ProductPurchaseResult ev)
        {
            // The reply ignores the event's contents and reads the saved UnlockLevels flag
            // instead.
            if (this._currentUnlockResult != null)
            {
                this._currentUnlockResult(Singleton<GameApp>.Instance.GameSave.UnlockLevels);
                this._currentUnlockResult = null;
            }
        }

        [GlobalEvent.HandlerEvent]
        private void OnAdsResult(GamesAds.AdsResult ev)
        {
            // Ad results with no pending request are ignored.
            if (this._currentUnlockResult == null)
            {
                return;
            }
            // Results for other ad types leave the callback pending, as does any result value not
            // listed below.
            if (ev.AdsType == GamesAds.AdsTypeEnum.REWARDED)
            {
                switch (ev.Result)
                {
                    case GamesAds.AdsResultEnum.Failed: // Rewarded Ads failed, stay quite.
                    case GamesAds.AdsResultEnum.Closed: // Rewarded Ads closed, stay quite.
                    case GamesAds.AdsResultEnum.Expired: // Rewarded Ads expired, stay quite.
                        this._currentUnlockResult(false);
                        this._currentUnlockResult = null;
                        break;

                    case GamesAds.AdsResultEnum.Finished: // Rewarded Ads finished, give reward.
                        this._currentUnlockResult(true);
                        this._currentUnlockResult = null;

                        break;
                }
            }
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// Sets the saved unlock flag and writes the save at once when a purchase completes outside
        /// a live request.
        /// </summary>
        public class IAPDefferedPurchaseHandler : IIAPDefferedPurchaseHandler
        {
            public IAPDefferedPurchaseHandler()
            {
            }

            public void PurchaseHandler()
            {
                Singleton<GameApp>.Instance.GameSave.UnlockLevels = true;
                Singleton<GameApp>.Instance.GameSave.Save();
            }
        }

        /// <summary>
        /// Request events sent to this controller; each holds the callback the matching handler
        /// invokes.
        /// </summary>
        public abstract class MessageInteraface
        {
            public sealed class GetUnlockProductName : GlobalEvent.BaseEvent<GetUnlockProductName>
            {
                public GetUnlockProductName(Action<string> result)
                {
                    this.Result = result;
                }

                public Action<string> Result { get; private set; }
            }

            public sealed class BuyUnlock : GlobalEvent.BaseEvent<BuyUnlock>
            {
                public BuyUnlock(Action<bool> result)
                {
                    this.Result = result;
                }

                public Action<bool> Result { get; private set; }
            }

            public sealed class AdsUnlock : GlobalEvent.BaseEvent<AdsUnlock>
            {
                public AdsUnlock(Action<bool> result)
                {
                    this.Result = result;
                }

                public Action<bool> Result { get; private set; }
            }
        }

        /// <summary>
        /// The one pending reply shared by the purchase and ad flows; null means no request is
        /// waiting.
        /// </summary>
        private Action<bool> _currentUnlockResult;
    }
}
