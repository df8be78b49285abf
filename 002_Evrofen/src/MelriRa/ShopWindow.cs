/*
 * Runs the purchase window that unlocks paid content by buying a product or, in the WithAd
 * configuration, by watching a rewarded ad. A ShowShop event stores the caller's callbacks and
 * opens the window. It lays out the buy and ad buttons for the configuration, fetches the product
 * price, fills the paid-car count text and shows the close button after a configured delay. The ad
 * and buy buttons send requests to ShopController through events and forward the outcome to the
 * stored result callback; the window closes on success and shows an alert on failure. While an
 * alert or parental check is open, the window is non-interactive. Pulsation tasks are cleared
 * before new ones start, and the ad-loading wait is stopped on close.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using GlobalEvent = DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Shop Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "window for purchase product  ")]
    public class ShopWindow : AbstractWindowElement
    {
        [Header("Widgets Container")]
        public VSObject CloseButtonContainer;
        public VSObject AdButtonContainer;
        public VSObject BuyProductButtonContainer;
        public VSObject PriceTextContainer;
        public VSObject HeaderTextContainer;
        public VSObject InfoPart01TextContainer;
        public VSObject InfoPart02TextContainer;
        public VSObject CarsCountInfoContainer;
        public VSObject CarsTextContainer;
        public VSObject AdAvailableContainer;
        public VSObject AdLoadingContainer;

        [Header("Localization")]
        public LocalizationTagDefinition NoInternetTag;
        public LocalizationTagDefinition AdsFailedTag;
        public LocalizationTagDefinition PurchaseFailedTag;
        public LocalizationTagDefinition InfoPart01Tag;
        public LocalizationTagDefinition InfoPart02Tag;
        public LocalizationTagDefinition HeaderTag;
        public LocalizationTagDefinition CarsTextTag;
        public LocalizationTagDefinition CarsModifyTag;
        public LocalizationTagDefinition BuyTag;

        /// <summary>
        /// Each output is executed on its click; Configurarion receives the configuration as an
        /// int.
        /// </summary>
        public OUTPUT_POINT BuyProductClick = new OUTPUT_POINT();
        public OUTPUT_POINT AdClick = new OUTPUT_POINT();
        public OUTPUT_POINT CloseClick = new OUTPUT_POINT();
        public OUTPUT_POINT<int> Configurarion = new OUTPUT_POINT<int>();

        /// <summary>
        /// Buy button position captured in PrepareWidgets before any show moves it; it is restored
        /// for the WithAd layout.
        /// </summary>
        Vector3 _buyProductButtonStorePosition;
        /// <summary>
        /// Result callback from ShowShop; it is null-checked before every call and receives false
        /// for a close, a failure or no internet.
        /// </summary>
        Action<bool> _currentResultFeedback;
        /// <summary>
        /// Pulsation strength and duration, read once from GUIAnimationSetting in PrepareWidgets.
        /// </summary>
        float _buttonPulsationPower;
        float _buttonPulsationTime;
        /// <summary>
        /// Handles to the running pulsations, cleared before a new pulsation starts so two never
        /// run on the same button.
        /// </summary>
        TaskManager _currentBuyPulsationButton;
        TaskManager _currentAdsPulsationButton;
        /// <summary>
        /// Non-null only while waiting for a rewarded ad to load; set to null when the wait ends or
        /// the window closes.
        /// </summary>
        ITask _currentWaitAdsLoadingTask;

        /// <summary>
        /// There is no visibility check, so a ShowShop arriving while the window is open replaces
        /// the callbacks and re-applies the layout.
        /// </summary>
        [GlobalEvent.HandlerEvent]
        private void OnShowShop(GameApp.MessageInterface.GUI.ShowShop ev)
        {
            _currentResultFeedback = ev.Result;
            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;

            // Opened first, since a closed window is inactive and its widgets are not found in it.
            // Outputs the configuration as an int once the open animation completes.
            OpenWindow(() => Configurarion.Execute((int)ev.Config));

            // The ad button is shown only for the WithAd configuration.
            AdButtonContainer.Get<GameObject>().SetActive(ev.Config == GameApp.MessageInterface.GUI.ShowShop.Configuration.WithAd);

            var rectTransform = BuyProductButtonContainer.Get<GameObject>().transform as RectTransform;
            // Scale returns to 1 before any pulsation is cleared or restarted.
            rectTransform.localScale = Vector3.one;

            if (_currentBuyPulsationButton != null)
            {
                _currentBuyPulsationButton.Clear();
            }

            // Without ads, the buy button is centered horizontally (x set to 0, y and z kept) and
            // pulses only when online. With ads, it returns to its stored position, no buy
            // pulsation is started, and the ad button is refreshed.
            if (ev.Config != GameApp.MessageInterface.GUI.ShowShop.Configuration.WithAd)
            {
                Vector3 targetPosition = rectTransform.localPosition;
                targetPosition.x = 0f;

                if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
                {
                    _currentBuyPulsationButton = Utils.Animation.ButtonPulsation(BuyProductButtonContainer, _buttonPulsationPower, _buttonPulsationTime);
                }
                rectTransform.localPosition = targetPosition;
            }
            else
            {
                rectTransform.localPosition = _buyProductButtonStorePosition;
                AdButtonUpdate();
            }

            // When online, ShopController supplies the product name through a callback; offline,
            // the empty name makes the price label fall back to the BuyTag text.
            if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
            {
                GlobalEvent.BaseEvent<ShopController.MessageInteraface.GetUnlockProductName>.Call(new ShopController.MessageInteraface.GetUnlockProductName(product => ProductNameHandler(product)));
            }
            else
            {
                ProductNameHandler(string.Empty);
            }

            SetPaidCarsText();

            // The close button stays hidden for ShopCloseDelay seconds; this task is not kept in a
            // field, so CloseWindow does not stop it.
            var setting = SingletonElement<SettingDB>.Instance["GameLocalSetting"];
            var delay = setting.GetParamterValue<float>("ShopCloseDelay");
            CloseButtonContainer.Get<GameObject>().SetActive(false);

            Task.Create(new WaitForSeconds(delay))
            .Subscribe(() =>
            {
                CloseButtonContainer.Get<GameObject>().SetActive(true);
            }).Start();
        }

        protected override void PrepareWidgets()
        {
            var animSetting = SingletonElement<SettingDB>.Instance["GUIAnimationSetting"];
            var rectTransform = BuyProductButtonContainer.Get<GameObject>().transform as RectTransform;
            _buyProductButtonStorePosition = rectTransform.localPosition;
            Utils.GUI.ButtonSubscribe(CloseButtonContainer, CloseButtonClick);
            Utils.GUI.ButtonSubscribe(AdButtonContainer, AdButtonClick);
            Utils.GUI.ButtonSubscribe(BuyProductButtonContainer, BuyProductButtonClick);
            _buttonPulsationPower = animSetting.GetParamterValue<float>("ButtonPulsationPower");
            _buttonPulsationTime = animSetting.GetParamterValue<float>("ButtonPulsationTime");
        }

        /// <summary>
        /// Stops and drops any pending ad-loading wait before the base close runs.
        /// </summary>
        protected override void CloseWindow(Action complete = null)
        {
            if (_currentWaitAdsLoadingTask != null)
            {
                _currentWaitAdsLoadingTask.Stop();
                _currentWaitAdsLoadingTask = null;
            }

            base.CloseWindow(complete);
        }

        /// <summary>
        /// The localized store price is shown only when the name is non-empty and the IAP wrapper
        /// returns info for it; otherwise the label shows the BuyTag text.
        /// </summary>
        void ProductNameHandler(string productName)
        {
            var priceText = PriceTextContainer.Get<Text>();
            var productInfo = Singleton<GameApp>.Instance.IAPWrapper.GetProductInfo(productName);

            if (!string.IsNullOrEmpty(productName) && productInfo != null)
            {
                priceText.text = productInfo.metadata.localizedPriceString;
            }
            else
            {
                var buttonText = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(BuyTag.Tag);
                priceText.text = buttonText.Key;
            }
        }

        /// <summary>
        /// When online, the window is locked and ShopController is asked to run the ad. Success
        /// closes the window. Failure shows an alert, and closing that alert refreshes the ad
        /// button and unlocks the window. Offline, a no-internet alert is shown. Each path reports
        /// its outcome to the result callback.
        /// </summary>
        void AdButtonClick()
        {
            AdClick.Execute();

            if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
            {
                window.interactable = false;

                GlobalEvent.BaseEvent<ShopController.MessageInteraface.AdsUnlock>.Call(new ShopController.MessageInteraface.AdsUnlock(adsResult =>
                {
                    if (adsResult)
                    {
                        CloseWindow();
                    }
                    else
                    {
                        GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                    new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(AdsFailedTag.Tag)).Key,
                    ChildWindowOpened, () =>
                    {
                        AdButtonUpdate();
                        ChildWindowClosed();
                    }));
                    }

                    if (_currentResultFeedback != null)
                    {
                        _currentResultFeedback.Invoke(adsResult);
                    }

                }));
            }
            else
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                    new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NoInternetTag.Tag)).Key,
                    ChildWindowOpened, ChildWindowClosed));
                if (_currentResultFeedback != null)
                {
                    _currentResultFeedback.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Online purchases first pass a parental check, which locks the window while it is open. A
        /// failed check only unlocks the window, and the result callback is not called. A passed
        /// check shows the activity indicator and requests BuyUnlock. The indicator is hidden when
        /// the result arrives; success closes the window, and failure shows an alert whose close
        /// unlocks the window.
        /// </summary>
        void BuyProductButtonClick()
        {
            BuyProductClick.Execute();

            if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
            {
                GlobalEvent.BaseEvent<ParentalControl.Pass>.Call(new ParentalControl.Pass(result =>
                   {
                       if (result)
                       {
                           window.interactable = false;
                           Singleton<GameApp>.Instance.NativeWrapper.ShowActivity(true);
                           GlobalEvent.BaseEvent<ShopController.MessageInteraface.BuyUnlock>.Call(new ShopController.MessageInteraface.BuyUnlock(purchaseResult =>
                           {
                               Singleton<GameApp>.Instance.NativeWrapper.ShowActivity(false);
                               if (purchaseResult)
                               {
                                   CloseWindow();
                               }
                               else
                               {
                                   GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                                   new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(PurchaseFailedTag.Tag)).Key,
                                   null, ChildWindowClosed));
                               }
                               if (_currentResultFeedback != null)
                               {
                                   _currentResultFeedback.Invoke(purchaseResult);
                               }
                           }));

                       }
                       else
                       {
                           ChildWindowClosed();
                       }

                   }, ChildWindowOpened, null));
            }
            else
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                    new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NoInternetTag.Tag)).Key,
                    ChildWindowOpened, ChildWindowClosed));
                if (_currentResultFeedback != null)
                {
                    _currentResultFeedback.Invoke(false);
                }
            }
        }


        /// <summary>
        /// Reports false before the output and the close.
        /// </summary>
        void CloseButtonClick()
        {
            if (_currentResultFeedback != null)
            {
                _currentResultFeedback.Invoke(false);
            }
            CloseClick.Execute();
            CloseWindow();
        }

        /// <summary>
        /// This and ChildWindowClosed lock and unlock the whole window while an alert or the
        /// parental check is on top of it.
        /// </summary>
        void ChildWindowOpened()
        {
            window.interactable = false;
        }

        void ChildWindowClosed()
        {
            window.interactable = true;
        }

        /// <summary>
        /// Only these three texts follow language changes; the car text is rebuilt on each show by
        /// SetPaidCarsText.
        /// </summary>
        protected override void LocalizationSubscribe()
        {
            InfoPart01Tag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(InfoPart01TextContainer.Get<Text>(), data));
            InfoPart02Tag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(InfoPart02TextContainer.Get<Text>(), data));
            HeaderTag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(HeaderTextContainer.Get<Text>(), data));
        }

        /// <summary>
        /// Shows the number of paid levels and a matching label. If the CarsModifyTag text is
        /// empty, the CarsTextTag text is used as is. Otherwise it is parsed as JSON ranges, and
        /// the first inclusive range containing the count supplies the ending inserted into the
        /// label. Example: with ranges 1–1 and 2–4, a count of 3 picks the second range's ending.
        /// If no range matches, the label keeps its earlier text.
        /// </summary>
        void SetPaidCarsText()
        {
            CarsCountInfoContainer.Get<Text>().text = Singleton<GameApp>.Instance.MonetizationConfig.PaidLevels.Count.ToString();
            var carsTextData = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(CarsTextTag.Tag);
            var carText = CarsTextContainer.Get<Text>();

            // The font from the localized pair is applied only when one is present.
            if (carsTextData.Value != null)
            {
                carText.font = carsTextData.Value;
            }

            var carsModifyData = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(CarsModifyTag.Tag);

            if (string.IsNullOrEmpty(carsModifyData.Key))
            {
                carText.text = carsTextData.Key;
            }
            else
            {
                // Expected shape: an EndingData array of objects with Min, Max and Ending fields;
                // JsonUtility fills the serializable classes below by public field name.
                var endingData = JsonUtility.FromJson<ModifyEndingData>(carsModifyData.Key);
                var carsCount = Singleton<GameApp>.Instance.MonetizationConfig.PaidLevels.Count;

                foreach (var digits in endingData.EndingData)
                {
                    if (carsCount >= digits.Min && carsCount <= digits.Max)
                    {
                        carText.text = StringExt.Fmt(carsTextData.Key, new object[] { digits.Ending });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears any ad pulsation, resets the scale and checks whether a rewarded ad is loaded,
        /// reporting the result to analytics. A loaded ad shows the available state and pulses the
        /// button when online. Otherwise the loading state is shown, and a task polls until the ad
        /// loads, then switches to the available state, pulses when online and reports availability
        /// as true.
        /// </summary>
        void AdButtonUpdate()
        {
            if (_currentAdsPulsationButton != null)
            {
                _currentAdsPulsationButton.Clear();
            }

            var rectTransform = AdButtonContainer.Get<GameObject>().transform as RectTransform;
            var adsAvailable = Singleton<GameApp>.Instance.AdsWrapper.AdsIsLoaded(GamesAds.AdsTypeEnum.REWARDED);

            GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RewardAvailable>.Call(new GameApp.MessageInterface.Analytics.RewardAvailable(adsAvailable));

            rectTransform.localScale = Vector3.one;
            AdAvailableContainer.Get<GameObject>().SetActive(adsAvailable);
            AdLoadingContainer.Get<GameObject>().SetActive(!adsAvailable);

            if (!adsAvailable)
            {
                _currentWaitAdsLoadingTask = Task.Create(WaitAdsLoading())
                    .Subscribe(() =>
                    {
                        AdAvailableContainer.Get<GameObject>().SetActive(true);
                        AdLoadingContainer.Get<GameObject>().SetActive(false);

                        if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
                        {
                            _currentAdsPulsationButton = Utils.Animation.ButtonPulsation(AdButtonContainer, _buttonPulsationPower, _buttonPulsationTime);
                        }

                        GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RewardAvailable>.Call(new GameApp.MessageInterface.Analytics.RewardAvailable(true));
                    });
                _currentWaitAdsLoadingTask.Start();
            }
            else if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
            {
                _currentAdsPulsationButton = Utils.Animation.ButtonPulsation(AdButtonContainer, _buttonPulsationPower, _buttonPulsationTime);
            }

        }

        /// <summary>
        /// Yields once per frame until a rewarded ad is loaded, then clears the task field so
        /// CloseWindow has nothing to stop.
        /// </summary>
        IEnumerator WaitAdsLoading()
        {
            while (!Singleton<GameApp>.Instance.AdsWrapper.AdsIsLoaded(GamesAds.AdsTypeEnum.REWARDED))
            {
                yield return null;
            }
            _currentWaitAdsLoadingTask = null;
        }

        protected override void LocalizationUnsubscribe()
        {
            InfoPart01Tag.Unsubscribe();
            InfoPart02Tag.Unsubscribe();
            HeaderTag.Unsubscribe();
        }

        /// <summary>
        /// JSON root for the count-dependent endings of the car label.
        /// </summary>
        [Serializable]
        class ModifyEndingData
        {
            public List<EndingByDigitsData> EndingData;
        }

        /// <summary>
        /// One inclusive count range, Min to Max, and the ending used for counts inside it.
        /// </summary>
        [Serializable]
        class EndingByDigitsData
        {
            public int Min;
            public int Max;
            public string Ending;
        }
    }
}
