/*
 * Shows an in-game star-rating window that takes the place of the native rate dialog. Start
 * registers this component with the native wrapper as its custom rate window, and Show(alert)
 * records the alert and opens the window. A ShowRate event initializes the native rate logic on
 * first use with the inspector settings, stores the caller's opened, closed and result callbacks,
 * clears the stars and asks the wrapper to show the rate window. A star click sets the selected
 * count. The rate button then runs the alert's positive handler for four or five stars, or reports
 * false and offers to open a mail client. The later button or a click on the window area runs the
 * neutral handler, and each path ends in Dismiss.
 */
using System;
using System.Collections.Generic;
using PaperPlaneTools;
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GlobalEvent = DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Rate Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "window for rate app request")]
    public class RateRequestWindow : AbstractWindowElement, IAlertPlatformAdapter
    {
        /// <summary>
        /// These fields and the native window and show parameters below are read only by
        /// OnRateWindowShow, which passes them to InitRateWindow while the wrapper reports rate as
        /// not initialized; after that, changes to them are not passed on.
        /// </summary>
        [Header("Rate Common Parameters")]
        public bool RequireInternetConnection = true;
        public bool UseDebugMode = true;
        [Header("Rate Native Window Parameters")]
        public string Title = string.Empty;
        public string Message = string.Empty;
        public string RateButtonTitle = string.Empty;
        public string PostponeButtonTitle = string.Empty;
        public string RejectButtonTittle = string.Empty;

        [Header("Rate Show Parameters")]
        public int MinSessionCount;
        public int MinCustomEventsCount;
        public float DelayAfterInstallInHours;
        public float DelayAfterLaunchInHours;
        public float PostponeCooldownInHours;

        [Header("Widget Containers")]
        public VSObject HeaderContainer;
        public VSObject QuestionContainer;
        public VSObject StarsContainer;
        public VSObject RateButtonContainer;
        public VSObject LaterButtonContainer;

        [Header("Localization")]
        public LocalizationTagDefinition HeaderTag;
        public LocalizationTagDefinition QuestionTag;
        public LocalizationTagDefinition EmailRequestQuestionTag;
        public LocalizationTagDefinition EmailSubjectTag;
        public LocalizationTagDefinition EmailBodyTag;

        /// <summary>
        /// Executed at the start of every rate or later click, before any alert check.
        /// </summary>
        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

        Button _rateButton;
        /// <summary>
        /// Set by Show; while it is null, rate clicks only execute ButtonClick, and later clicks
        /// also send the RateCanceled analytics event.
        /// </summary>
        Alert _currentAlert;
        /// <summary>
        /// Number of highlighted stars: 0 means none, up to the number of star children.
        /// </summary>
        int _currentSelectedStars;
        /// <summary>
        /// The three email strings are filled from localization callbacks and keep their last
        /// non-null value; they are used only for the low-rating mail offer.
        /// </summary>
        string _emailRequestQuestion;
        string _emailSubject;
        string _emailBody;
        Text _headerText;
        Text _questionText;

        /// <summary>
        /// Result callback taken from the ShowRate event; it receives true for a high rating and
        /// false for a low rating or a postpone.
        /// </summary>
        Action<bool> _rateResultFeedback;
        /// <summary>
        /// Callback stored through SetOnDismiss and run by Dismiss before the window closes.
        /// </summary>
        Action _dismissAction;

        [ExecuteOrder(Order = -2)]
        protected override void Start()
        {
            // Registration with the native wrapper happens after the base Start has run.
            base.Start();
            Singleton<GameApp>.Instance.NativeWrapper.SetRateCustomWindow(this);
        }

        /// <summary>
        /// Caches the header and question texts and the rate button, wires both buttons, and adds a
        /// click entry to each star child.
        /// </summary>
        protected override void PrepareWidgets()
        {
            _headerText = HeaderContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _questionText = QuestionContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _rateButton = RateButtonContainer.Get<GameObject>().GetComponentInChildren<Button>();

            Utils.GUI.ButtonSubscribe(RateButtonContainer, RateButtonClick);
            Utils.GUI.ButtonSubscribe(LaterButtonContainer, LaterButtonClick);

            var stars = StarsContainer.Get<GameObject>();

            for (int i = 0; i < stars.transform.childCount; i++)
            {
                // A per-iteration copy is needed because a for-loop variable is shared across
                // iterations; capturing i directly would make every star select the final count.
                var starsValue = i;
                var star = stars.transform.GetChild(starsValue);
                var starTrigger = star.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry();

                entry.eventID = EventTriggerType.PointerClick;
                // Child index i selects i + 1 stars, so clicking the third child (index 2)
                // highlights three.
                entry.callback.AddListener((ev) => SelectStars(starsValue + 1));

                // Each star child must already carry an EventTrigger; the new entry is appended to
                // its existing triggers.
                starTrigger.triggers.Add(entry);

            }
        }

        protected override void LocalizationSubscribe()
        {
            HeaderTag.SubsribeToChanged(value => Utils.GUI.SetTextLocalization(_headerText, value));
            QuestionTag.SubsribeToChanged(value => Utils.GUI.SetTextLocalization(_questionText, value));

            // Only the string Key of the localized pair is kept, and the font is ignored, because
            // these texts are passed on as plain strings rather than shown here.
            EmailRequestQuestionTag.SubsribeToChanged(value =>
            {
                if (value != null)
                {
                    var data = (KeyValuePair<string, Font>)value;
                    _emailRequestQuestion = data.Key;
                }
            });

            EmailSubjectTag.SubsribeToChanged(value =>
            {
                if (value != null)
                {
                    var data = (KeyValuePair<string, Font>)value;
                    _emailSubject = data.Key;
                }
            });

            EmailBodyTag.SubsribeToChanged(value =>
            {
                if (value != null)
                {
                    var data = (KeyValuePair<string, Font>)value;
                    _emailBody = data.Key;
                }
            });
        }


        protected override void LocalizationUnsubscribe()
        {
            HeaderTag.Unsubscribe();
            QuestionTag.Unsubscribe();
            EmailRequestQuestionTag.Unsubscribe();
            EmailSubjectTag.Unsubscribe();
            EmailBodyTag.Unsubscribe();
        }

        /// <summary>
        /// A click on the window area outside the controls is treated as a postpone.
        /// </summary>
        protected override void WindowAreaClick()
        {
            LaterButtonClick();
        }

        #region IAlertPlatformAdapter implementation

        public void Dismiss()
        {
            if (_dismissAction != null)
            {
                _dismissAction.Invoke();
            }
            CloseWindow();
        }

        /// <summary>
        /// Alert events are ignored.
        /// </summary>
        public void HandleEvent(string name, string value)
        {
        }

        public void SetOnDismiss(Action action)
        {
            _dismissAction = action;
        }

        public void Show(Alert alert)
        {
            _currentAlert = alert;
            // Each button is shown only if the alert defines the matching positive or neutral
            // button.
            RateButtonContainer.Get<GameObject>().SetActive(alert.PositiveButton != null);
            LaterButtonContainer.Get<GameObject>().SetActive(alert.NeutralButton != null);
            OpenWindow();
        }

        #endregion

        [GlobalEvent.HandlerEvent]
        void OnRateWindowShow(GameApp.MessageInterface.GUI.ShowRate ev)
        {
            // A repeated ShowRate while the window is visible is ignored, so the stored callbacks
            // are not overwritten.
            if (isVisible) return;

            if (Singleton<GameApp>.Instance.NativeWrapper.RateInitialized == false)
            {
                var iOSAppId = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("AppleAppId");
                var androidAppId = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("GoogleAppId");
                var useRateiOSNativePlugin = SingletonElement<SettingDB>.Instance["GameGlobalSetting"].GetParamterValue<bool>("RateUseIOSNative");
                Singleton<GameApp>.Instance.NativeWrapper.InitRateWindow(iOSAppId, androidAppId, useRateiOSNativePlugin, RequireInternetConnection,
                    UseDebugMode, MinSessionCount, MinCustomEventsCount, DelayAfterInstallInHours, DelayAfterLaunchInHours,
                    PostponeCooldownInHours, Title, Message, RateButtonTitle, PostponeButtonTitle, RejectButtonTittle);
            }

            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;
            _rateResultFeedback = ev.Result;
            // The rate button stays disabled until a star is clicked; SelectStars(0) hides every
            // star and leaves the button disabled.
            _rateButton.interactable = false;
            SelectStars(0);
            Singleton<GameApp>.Instance.NativeWrapper.ShowRateWindow(true);
        }

        void RateButtonClick()
        {
            ButtonClick.Execute();
            // Requires an alert with a positive handler; otherwise the click does nothing beyond
            // ButtonClick.
            if (_currentAlert != null && _currentAlert.PositiveButton.Handler != null)
            {
                // The star count is reported to analytics for low ratings as well as high ones.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RateStars>.Call(new GameApp.MessageInterface.Analytics.RateStars(_currentSelectedStars));
                if (CheckingSelectedStars())
                {
                    if (_currentAlert.PositiveButton.Handler != null)
                    {
                        _currentAlert.PositiveButton.Handler.Invoke();
                    }
                    _rateResultFeedback.Invoke(true);
                }
                else
                {
                    // A low rating reports false first, then opens a yes/no dialog. A yes opens
                    // the mail client with the localized subject and body. This window is
                    // non-interactive while the dialog is open.
                    _rateResultFeedback.Invoke(false);

                    GlobalEvent.BaseEvent<MessageDialogWindow.Show>.Call(new MessageDialogWindow.Show(_emailRequestQuestion, false,
                        (bool result, bool dontAskFlag) =>
                    {
                        GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RateSendMessage>.Call(new GameApp.MessageInterface.Analytics.RateSendMessage(result));

                        if (result)
                        {
                            Singleton<GameApp>.Instance.NativeWrapper.ShowMailClient(_emailSubject, _emailBody);
                        }
                    },
                        () => window.interactable = false,
                        () => window.interactable = true));
                }
                // Runs after either branch, so the dismiss callback fires and the window closes.
                Dismiss();
            }
        }

        void LaterButtonClick()
        {
            ButtonClick.Execute();
            // Sent even when no alert is set.
            GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.RateCanceled>.Call();
            if (_currentAlert != null)
            {
                if (_currentAlert.NeutralButton != null && _currentAlert.NeutralButton.Handler != null)
                {
                    _currentAlert.NeutralButton.Handler.Invoke();
                }
                _rateResultFeedback.Invoke(false);
                Dismiss();
            }
        }

        /// <summary>
        /// Returns true only for 4 or 5 stars; 3 counts as low.
        /// </summary>
        bool CheckingSelectedStars()
        {
            if (_currentSelectedStars > 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example with five star children and nubmer 3: children 0 to 2 get alpha 1, and children
        /// 3 and 4 get alpha 0. Once a positive count enables the rate button, only
        /// OnRateWindowShow disables it again.
        /// </summary>
        void SelectStars(int nubmer)
        {
            if (nubmer > 0)
            {
                _rateButton.interactable = true;
            }

            var stars = StarsContainer.Get<GameObject>().transform;

            for (int i = 0; i < stars.childCount; i++)
            {
                // The true argument includes inactive objects, and the first Image found (possibly
                // on the child itself) is the one faded.
                var image = stars.GetChild(i).GetComponentInChildren<Image>(true);
                var color = image.color;
                color.a = i < nubmer ? 1f : 0f;
                image.color = color;
            }
            _currentSelectedStars = nubmer;
        }
    }
}
