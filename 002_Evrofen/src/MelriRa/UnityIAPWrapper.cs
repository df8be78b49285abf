using Evrofen;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MelriRa
{
    public sealed class UnityIAPWrapper : IStoreListener, IIAPWrapper
    {
        #region Local type

        public class Receipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }

        public class PayloadAndroid
        {
            public string json;
            public string developerPayload;
            public string signature;
        }

        #endregion Local type

        #region Filed & Property

        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;

        private IIAPValidator _iapValidator;

        public bool IsInitialized => _storeController != null && _storeExtensionProvider != null;

        #endregion Filed & Property

        #region StoreListener interface

        public void Initialize(ProductsPlatformInfo productsPlatformInfo)
        {
            if (IsInitialized)
            {
                return;
            }

            _iapValidator = GameApp.Instance.IoC.Create<IIAPValidator>();

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var productName in productsPlatformInfo.Products)
            {
                string appleId = productName.PlatformNames[0];
                string googleId = productName.PlatformNames[1];
                Debug.LogFormat("[IAP]: register product [Name:{0}, Apple: {1}, Google: {2}]", productName.ProductName, appleId, googleId);
                DorvoRix.GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RegisterIAPProduct>.Call();
                builder.AddProduct(productName.ProductName, productName.PurchaseType, new IDs()
                {
                    { appleId, AppleAppStore.Name },
                    { googleId, GooglePlay.Name },
                });
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public Product GetProductInfo(string productName)
        {
            if (!IsInitialized)
            {
                return null;
            }
            return _storeController.products.WithID(productName);
        }

        public void BuyProduct(string productName)
        {
            if (IsInitialized)
            {
                Product product = _storeController.products.WithID(productName);
                if (product != null && product.availableToPurchase)
                {
                    Debug.LogFormat("[IAP]: purchasing product name [{0}], id [{1}]", productName, product.definition.id);
                    _storeController.InitiatePurchase(product);
                }
                else
                {
                    DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.ProductPurchaseResult>.Call(new PurchaseManager.ProductPurchaseResult(productName,
                                                                                                             PurchaseManager.PurchaseResultEnum.PurchaseFailed,
                                                                                                             "product is not found or is not available for purchase"));
                }
            }
            else
            {
                DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.ProductPurchaseResult>.Call(new PurchaseManager.ProductPurchaseResult(productName, PurchaseManager.PurchaseResultEnum.InitializationFailed, "IAP not initialized"));
            }
        }

        #endregion StoreListener interface

        #region StoreListener interface

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;
            Debug.Log("[IAP]: initialized success");
            DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.IAPInitialized>.Call();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogErrorFormat("[IAP]: initialized failed [{0}]", error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs ev)
        {
            Debug.LogFormat("[IAP]: process purchase [{0}]", ev.purchasedProduct.definition.id);

            if (_iapValidator != null)
            {
                _iapValidator.Validate(ev.purchasedProduct, ValidationResult);
                if (_iapValidator.IsDeferredConfirmPurchase)
                {
                    return PurchaseProcessingResult.Pending;
                }
                else
                {
                    return PurchaseProcessingResult.Complete;
                }
            }

            SendSuccesPurchaseEvent(ev.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogErrorFormat("[IAP]: purchase failed [{0}: {1}]", product.definition.id, failureReason);
            DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.ProductPurchaseResult>.Call(new PurchaseManager.ProductPurchaseResult(product.definition.id,
                                                                                                     PurchaseManager.PurchaseResultEnum.PurchaseFailed,
                                                                                                     failureReason.ToString()));
        }

        public void RestorePurchases(Action<bool> feedback)
        {
        }

        #endregion StoreListener interface

        #region Interanl method

        private void ValidationResult(Product product, bool result)
        {
            if (_iapValidator.IsDeferredConfirmPurchase)
            {
                _storeController.ConfirmPendingPurchase(product);
            }

            if (result)
            {
                SendSuccesPurchaseEvent(product);
            }
            else
            {
                Debug.LogErrorFormat("[IAP]: validation result [{0}: {1}]", product.definition.id, result);
                DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.ProductPurchaseResult>.Call(new PurchaseManager.ProductPurchaseResult(product.definition.id,
                                                                                                         PurchaseManager.PurchaseResultEnum.ValidationFailed,
                                                                                                         "validation failed"));
            }
        }

        private void SendSuccesPurchaseEvent(Product product)
        {
            string json = null;
            string signature = null;

#if UNITY_ANDROID
            Receipt unityReceipt = JsonUtility.FromJson<Receipt>(product.receipt);
            PayloadAndroid payloadAndroid = JsonUtility.FromJson<PayloadAndroid>(unityReceipt.Payload);
            json = payloadAndroid.json;
            signature = payloadAndroid.signature;
#endif

            Debug.LogFormat("[IAP]: purchase success [{0}]", product.definition.id);
            GameApp.Instance.IAPDefferedPurchase.PurchaseHandler();
            DorvoRix.GlobalEvent.BaseEvent<PurchaseManager.ProductPurchaseResult>.Call(new PurchaseManager.ProductPurchaseResult(product.definition.id,
                                                                                                     product.definition.storeSpecificId,
                                                                                                     product.metadata.localizedPrice,
                                                                                                     product.metadata.isoCurrencyCode,
                                                                                                     json,
                                                                                                     signature));
        }

        #endregion Interanl method
    }
}
