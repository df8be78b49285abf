/*
 * Sets up in-app purchases and forwards purchase requests to the IAP wrapper. PrepareHandler fires
 * Complete at once when internet or IAP is unavailable. Otherwise it initializes the wrapper from
 * the ProductsPlatform object, or, when an IAPCatalog setting is present, later in
 * OnResourceLoaded once that resource's asset bundle arrives. Then it subscribes to
 * ProductPurchase events and fires Complete; ProductPurchaseResult is the event other elements
 * listen to for outcomes.
 */
using Evrofen;
using DorvoRix;
using System;
using System.Collections.Generic;
using static MelriRa.TaskManager;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Purchase Manager", Path = "_MelriRa/Common/IAP", Tooltip = "purchase manager (IAP)")]
    public class PurchaseManager : Element
    {
        /// <summary>
        /// Each value maps to one output of ReceivePurchaseResultMessage.
        /// </summary>
        public enum PurchaseResultEnum
        {
            Purchased,
            ValidationFailed,
            InitializationFailed,
            PurchaseFailed
        }

        public sealed class ProductPurchase : GlobalEvent.BaseEvent<ProductPurchase>
        {
            public ProductPurchase(string productName)
            {
                ProductName = productName;
            }
            public string ProductName { get; private set; }
        }

        /// <summary>
        /// The first constructor carries a result with a Message and leaves PurchaseRawData null.
        /// The second marks the result Purchased and stores store id, price, currency, receipt and
        /// signature in PurchaseRawData in that order, leaving Message null.
        /// </summary>
        public sealed class ProductPurchaseResult : GlobalEvent.BaseEvent<ProductPurchaseResult>
        {
            public ProductPurchaseResult(string productName, PurchaseResultEnum purchaseResult, string message)
            {
                ProductName = productName;
                PurchaseResult = purchaseResult;
                Message = message;
            }

            public ProductPurchaseResult(string productName, string storeId, decimal price, string curency, string receipt, string signature)
            {
                ProductName = productName;
                PurchaseResult = PurchaseResultEnum.Purchased;
                PurchaseRawData = new List<object>();
                PurchaseRawData.Add(storeId);
                PurchaseRawData.Add(price);
                PurchaseRawData.Add(curency);
                PurchaseRawData.Add(receipt);
                PurchaseRawData.Add(signature);
            }
            public string ProductName { get; private set; }
            public PurchaseResultEnum PurchaseResult { get; private set; }
            public string Message { get; private set; }
            public List<object> PurchaseRawData { get; private set; }
        }

        public sealed class IAPInitialized : GlobalEvent.BaseEvent<IAPInitialized>
        {

        }

        public INPUT_POINT Prepare = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public const int Apple = 0;
        public const int Google = 1;

        /// <summary>
        /// Resource id of the product catalog; OnResourceLoaded compares loaded resource ids
        /// against it.
        /// </summary>
        string _iapCatalog;

        [ViewInDiagram]
        public VSObject ProductsPlatform;

        public override void Constructor()
        {
            Prepare.Handler = PrepareHandler;
        }

        void PrepareHandler()
        {
            // These early exits fire Complete without subscribing, so ProductPurchase events are
            // not handled afterwards.
            if (Singleton<GameApp>.Instance.Statuses.InternetAvailable == false)
            {
                Complete.Execute();
                return;
            }

            if (Singleton<GameApp>.Instance.Statuses.UseIAP == false)
            {
                Complete.Execute();
                return;
            }

            Debug.Log("[Purchase Manager]: Start Prepare");

            _iapCatalog = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>("IAPCatalog");

            // No catalog setting: initialize right away from the local ProductsPlatform asset.
            if (string.IsNullOrEmpty(_iapCatalog))
            {
                ProductsPlatformInfo pPlatformInfo = ProductsPlatform.Get<ProductsPlatformInfo>();
                if (pPlatformInfo != null)
                {
                    Singleton<GameApp>.Instance.IAPWrapper.Initialize(pPlatformInfo);
                }
                else
                {
                    // Without local product info, Prepare returns before subscribing, and Complete
                    // does not fire.
                    return;
                }
            }
            else
            {
                // Initialization waits for the named resource; Complete below fires before the
                // wrapper is initialized on this path.
                MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<ExternalResourceManager.ResourcesLoaded>(OnResourceLoaded);
            }

            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

            Debug.Log("[Purchase Manager]: End Prepare");
            
            Complete.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnPurchaseProductMessage(ProductPurchase ev)
        {
            Singleton<GameApp>.Instance.IAPWrapper.BuyProduct(ev.ProductName);
        }

        void OnResourceLoaded(ExternalResourceManager.ResourcesLoaded ev)
        {
            // Ordinal comparison, so ids must match exactly, case included; other resources are
            // ignored and the subscription stays.
            if (string.Compare(ev.Id, _iapCatalog, StringComparison.Ordinal) == 0)
            {
                AssetBundle catalogAssetBundle = (AssetBundle)ev.Data;
                // Takes the first ProductsPlatformInfo in the bundle, then unsubscribes so
                // initialization happens only once.
                ProductsPlatformInfo realProductsPlatformInfo = catalogAssetBundle.LoadAllAssets<ProductsPlatformInfo>()[0];
                Singleton<GameApp>.Instance.IAPWrapper.Initialize(realProductsPlatformInfo);
                MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<ExternalResourceManager.ResourcesLoaded>(OnResourceLoaded);
            }
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
