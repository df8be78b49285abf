/*
 * Settings window that the user reaches only after a parental-control check passes, and from which
 * music, sound, quality, language, sharing, rating, credits, contact and privacy options are
 * handled. PrepareWidgets wires the handlers, loads the current values from
 * GameApp.Instance.GameSetting into the controls, and caches the Text components and On/Off child
 * objects that the handlers and localization callbacks write to later. The setting handlers write
 * the new value to GameSetting, save it and raise an event so other parts can react. Each child
 * window it opens gets ChildWindowOpened/ChildWindowClosed, which switch window.interactable off
 * and on. This blocks input, including the hardware back key, while a child is showing.
 */
using System.Collections.Generic;
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using UnityEngine;
using UnityEngine.UI;

namespace MelriRa {
    [ElementDefinition (Name = "Game Setting Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "window for setup game setting  ")]
    public class GameSettingWindow : AbstractWindowElement {
        /// <summary>
        /// Indexed by GameSetting.LanguageId in UpdateLanguageFlag, so it needs an entry for every
        /// language id that can be stored.
        /// </summary>
        [Header ("Flags")]
        public VSObject[] LanguageFlags;

        [Header ("Widget Containers")]
        public VSObject ReturnButtonContainer;
        public VSObject MusicToggleContainer;
        public VSObject SoundToogleContainer;
        public VSObject LanguagesContainer;
        public VSObject ConnectWithUsContainer;
        public VSObject RateButtonContainer;
        public VSObject ShareButtonContainer;
        public VSObject RestorePurchasesButtonContainer;
        public VSObject CreditsButtonContainer;
        public VSObject AnotherGamesButtonContainer;
        public VSObject QualityContainer;

        public VSObject PrivacySettingsContainer;
        public VSObject PrivacyPolicyContainer;
        public VSObject AdsDataContainer;
        public VSObject UnityContainer;

        [Header ("Localization")]
        //tag for update language text
        public LocalizationTagDefinition MusicTag;
        public LocalizationTagDefinition SoundTag;
        public LocalizationTagDefinition LanguageTag;
        public LocalizationTagDefinition RestorePurchaseTag;
        public LocalizationTagDefinition SupportTag;
        public LocalizationTagDefinition CreditsTag;
        public LocalizationTagDefinition QualityBaseTag;
        public LocalizationTagDefinition QualityTag;

        public LocalizationTagDefinition PrivacySettingsTag;
        public LocalizationTagDefinition PrivacyPolicyTag;
        public LocalizationTagDefinition AdsDataTag;
        public LocalizationTagDefinition UnityTag;

        //tag for email
        public LocalizationTagDefinition EmailSubjectTag;
        public LocalizationTagDefinition EmailBodyTag;

        //tag for result restore purchase
        public LocalizationTagDefinition SuccessRestorePurchaseTag;
        public LocalizationTagDefinition UnsuccessRestorePurchaseTag;
        public LocalizationTagDefinition NoInternetTag;
        public LocalizationTagDefinition PrivacyUrlTag;

        //tag for share info
        public LocalizationTagDefinition ShareTitleTag;
        public LocalizationTagDefinition ShareTextTag;
        public LocalizationTagDefinition ShareUrlTag;

        //text component for localization language
        private Text _musicText;
        private Text _soundText;
        private Text _languageText;
        private Text _restorePurchaseText;
        private Text _supportText;
        private Text _creditsText;
        private Text _qualityText;

        private Text _privacySettingsText;
        private Text _privacyPolicyText;
        private Text _adsDataText;
        private Text _unityText;

        //data for email
        private string _emailSubject;
        private string _emailBody;

        /// <summary>
        /// Child objects named "Off" and "On" under each toggle container; one of each pair is
        /// active at a time to show the current state.
        /// </summary>
        private GameObject _soundOffState;
        private GameObject _soundOnState;
        private GameObject _musicOffState;
        private GameObject _musicOnState;

        //flags for update quality text
        private string _currentQualityBase;
        private string[] _currentQualityNames;

        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT ();
        public OUTPUT_POINT SwitchClick = new OUTPUT_POINT ();
        /// <summary>
        /// Executed by AdsDataClick after it asks for the GDPR request to be repeated.
        /// </summary>
        public OUTPUT_POINT ChangeConsent = new OUTPUT_POINT ();
        [HandlerEvent]
        private void OnShowSetting (GameApp.MessageInterface.GUI.ShowSetting ev) {
            BaseEvent<ParentalControl.Pass>.Call (new ParentalControl.Pass (result => {
                if (result) {
                    //save current feedbacks from another window to this
                    openedFeedback = ev.Opened;
                    closedFeedback = ev.Closed;

                    // The flag and share button are refreshed on each open because the language
                    // may have changed since the window was last shown.
                    UpdateLanguageFlag ();
                    UpdateNativeShare ();
                    OpenWindow ();
                } else {
                    ev.Closed();
                }
            }));
        }

        [HandlerEvent]
        private void OnHardwareBack (GameApp.MessageInterface.HardwareBack ev) {
            // interactable is false while a child window is open, so the back key then does
            // nothing here and does not close settings underneath the child.
            if (window.interactable) {
                ReturnButtonClick ();
            }
        }

        protected override void PrepareWidgets () {
            // Scaling strength and duration for button animations are read from the
            // "GUIAnimationSetting" entry of SettingDB.
            var guiAnimationSetting = SingletonElement<SettingDB>.Instance["GUIAnimationSetting"];
            var scalingPower = guiAnimationSetting.GetParamterValue<float> ("ButtonScalingPower");
            var scalingTime = guiAnimationSetting.GetParamterValue<float> ("ButtonScalingTime");

            //return button initialize
            Utils.GUI.ButtonSubscribe (ReturnButtonContainer, ReturnButtonClick);
            Utils.GUI.ButtonSubscribe(AnotherGamesButtonContainer, AnotherGamesButtonClick);
            Utils.Animation.ButtonScaling (ReturnButtonContainer, scalingPower, scalingTime);
            Utils.Animation.ButtonScaling(AnotherGamesButtonContainer, scalingPower, scalingTime);

            //connect with us button initialize
            Utils.GUI.ButtonSubscribe (ConnectWithUsContainer, EmailButtonClick);

            //rate us button initialize
            Utils.GUI.ButtonSubscribe (RateButtonContainer, RateUsButtonClick);

            //share button initialize
            Utils.GUI.ButtonSubscribe (ShareButtonContainer, ShareButtonClick);
            Utils.Animation.ButtonScaling (RateButtonContainer, scalingPower, scalingTime);
            Utils.Animation.ButtonScaling (ShareButtonContainer, scalingPower, scalingTime);

            //credits button initialize
            Utils.GUI.ButtonSubscribe (CreditsButtonContainer, CreditsButtonClick);

            //quality initialize
            Utils.GUI.SliderSubscribe (QualityContainer, QualityChanged);

            //restore purchases button and text initialize
            var restorePurchasesButton = RestorePurchasesButtonContainer.Get<GameObject>().GetComponentInChildren<Button>();
            var restorePurchasesText = RestorePurchasesButtonContainer.Get<GameObject>().GetComponentInChildren<Text>();
            restorePurchasesButton.interactable = false;
            restorePurchasesText.color = new Color (restorePurchasesText.color.r, restorePurchasesText.color.g, restorePurchasesText.color.b, restorePurchasesButton.colors.disabledColor.a);

            //quality manager
            var qualitySlider = QualityContainer.Get<GameObject>().GetComponent<Slider>();
            // The stored quality enum is converted to its integer value, which serves as the
            // slider position.
            qualitySlider.value = (int)GameApp.Instance.GameSetting.Quality;

            //music state initialize
            var musicToggle = MusicToggleContainer.Get<GameObject>().GetComponent<Toggle>();
            // Toggle states are assigned before ToggleSubscribe below, so the change handlers are
            // not yet attached when isOn is set from the stored values.
            musicToggle.isOn = GameApp.Instance.GameSetting.Music;

            //sound state initialize
            var soundToggle = SoundToogleContainer.Get<GameObject>().GetComponent<Toggle>();
            soundToggle.isOn = GameApp.Instance.GameSetting.Sound;

            Utils.GUI.ToggleSubscribe (MusicToggleContainer, MusicStateChanged);
            Utils.GUI.ToggleSubscribe (SoundToogleContainer, SoundStateChanged);

            //language initialize
            Utils.GUI.ButtonSubscribe (LanguagesContainer, LanguageButtonClick);

            //privacy policy initialize
            Utils.GUI.ButtonSubscribe(PrivacyPolicyContainer, PrivacyPolicyClick);
            Utils.GUI.ButtonSubscribe(AdsDataContainer, AdsDataClick);
            Utils.GUI.ButtonSubscribe(UnityContainer, UnityClick);

            //caching text components for localization
            _musicText = MusicToggleContainer.Get<GameObject> ().GetComponentInChildren<Text> ();
            _soundText = SoundToogleContainer.Get<GameObject> ().GetComponentInChildren<Text> ();
            _languageText = LanguagesContainer.Get<GameObject> ().GetComponentInChildren<Text> ();
            _restorePurchaseText = RestorePurchasesButtonContainer.Get<GameObject> ().GetComponentInChildren<Text> ();

            _supportText = ConnectWithUsContainer.Get<GameObject> ().GetComponentInChildren<Text> ();
            _creditsText = CreditsButtonContainer.Get<GameObject> ().GetComponentInChildren<Text> ();
            _qualityText = QualityContainer.Get<GameObject> ().GetComponentInChildren<Text>();

            _privacySettingsText = PrivacySettingsContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _privacyPolicyText = PrivacyPolicyContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _adsDataText = AdsDataContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _unityText = UnityContainer.Get<GameObject>().GetComponentInChildren<Text>();

            //caching games objects fro toggle
            _soundOffState = SoundToogleContainer.Get<GameObject>().transform.Find ("Off").gameObject;
            _soundOnState = SoundToogleContainer.Get<GameObject>().transform.Find ("On").gameObject;

            _musicOffState = MusicToggleContainer.Get<GameObject>().transform.Find ("Off").gameObject;
            _musicOnState = MusicToggleContainer.Get<GameObject>().transform.Find ("On").gameObject;

            //set toggle state
            _soundOnState.SetActive (GameApp.Instance.GameSetting.Sound);
            _soundOffState.SetActive (!GameApp.Instance.GameSetting.Sound);

            _musicOnState.SetActive (GameApp.Instance.GameSetting.Music);
            _musicOffState.SetActive (!GameApp.Instance.GameSetting.Music);
        }

        private void ReturnButtonClick () {
            ButtonClick.Execute ();
            CloseWindow ();
        }

        /// <summary>
        /// The mail client opens only when internet is reported available. Otherwise an alert with
        /// the localized no-internet text is shown as a child window.
        /// </summary>
        private void EmailButtonClick () {
            ButtonClick.Execute ();

            if (GameApp.Instance.Statuses.InternetAvailable) {
                GameApp.Instance.NativeWrapper.ShowMailClient(_emailSubject, _emailBody);
            } else {
                BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(new GameApp.MessageInterface.GUI.ShowAlert (((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (NoInternetTag.Tag)).Key, ChildWindowOpened, ChildWindowClosed));
            }
        }

        private void RateUsButtonClick () {
            ButtonClick.Execute ();
            if (GameApp.Instance.Statuses.InternetAvailable) {
                BaseEvent<GameApp.MessageInterface.Analytics.RateOpened>.Call(new GameApp.MessageInterface.Analytics.RateOpened(GameApp.MessageInterface.Analytics.RateOpened.SourceEnum.Manual));
                // The rate window's result is written to RateDenied and saved at once. When it is
                // true, the share/invite window is opened next, also as a child window.
                BaseEvent<GameApp.MessageInterface.GUI.ShowRate>.Call(new GameApp.MessageInterface.GUI.ShowRate(result => {
                    GameApp.Instance.UserPermission.RateDenied = result;
                    GameApp.Instance.UserPermission.Save();

                    if (result) {
                        BaseEvent<GameApp.MessageInterface.GUI.ShowShareInviteWindow>.Call(new GameApp.MessageInterface.GUI.ShowShareInviteWindow(ChildWindowOpened, ChildWindowClosed));
                    }
                }, ChildWindowOpened, ChildWindowClosed));
            } else {
                // Same no-internet alert as in EmailButtonClick.
                BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (NoInternetTag.Tag)).Key, ChildWindowOpened, ChildWindowClosed));
            }
        }

        private void ShareButtonClick () {
            ButtonClick.Execute ();

            // Title, text and URL are all read from localized resources, and the URL is passed to
            // Fmt on the text before sharing. The ShareClicked analytics event follows the share
            // call.
            var shareTitle = ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (ShareTitleTag.Tag)).Key;
            var shareText = ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (ShareTextTag.Tag)).Key;
            var shareUrl = ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (ShareUrlTag.Tag)).Key;

            GameApp.Instance.NativeWrapper.Share (shareTitle, shareText.Fmt (shareUrl));
            BaseEvent<GameApp.MessageInterface.Analytics.ShareClicked>.Call();
        }

        private void CreditsButtonClick () {
            ButtonClick.Execute ();
            // Credits opens as a child window, so settings stays non-interactable until it closes.
            BaseEvent<GameApp.MessageInterface.GUI.ShowCredits>.Call(new GameApp.MessageInterface.GUI.ShowCredits(ChildWindowOpened, ChildWindowClosed));
        }

        private void RestorePurchasesButtonClick () {
            ButtonClick.Execute ();
            window.interactable = false;

            GameApp.Instance.NativeWrapper.ShowActivity (true);
            GameApp.Instance.IAPWrapper.RestorePurchases (result => {
                GameApp.Instance.NativeWrapper.ShowActivity (false);

                if (result) {
                    var successMessage = (KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (SuccessRestorePurchaseTag.Tag);

                    BaseEvent<MessageDialogWindow.Show>.Call(new MessageDialogWindow.Show(MessageDialogWindow.DialogTypeEnum.Yes, successMessage.Key, false, null, ChildWindowOpened, ChildWindowClosed));
                } else {
                    BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(new GameApp.MessageInterface.GUI.ShowAlert (((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (UnsuccessRestorePurchaseTag.Tag)).Key, ChildWindowOpened, ChildWindowClosed));
                }
            });
        }

        /// <summary>
        /// Runs from the toggle subscription. It swaps the visible On/Off child, saves the new
        /// value and raises MusicStateChanged for listeners.
        /// </summary>
        private void MusicStateChanged (bool value) {
            SwitchClick.Execute ();

            _musicOnState.SetActive (value);
            _musicOffState.SetActive (!value);

            GameApp.Instance.GameSetting.Music = value;
            GameApp.Instance.GameSetting.Save ();

            BaseEvent<GameApp.MessageInterface.Setting.MusicStateChanged>.Call();
        }

        /// <summary>
        /// Same sequence as MusicStateChanged, applied to sound.
        /// </summary>
        private void SoundStateChanged (bool value) {
            SwitchClick.Execute ();

            _soundOnState.SetActive (value);
            _soundOffState.SetActive (!value);

            GameApp.Instance.GameSetting.Sound = value;
            GameApp.Instance.GameSetting.Save ();

            BaseEvent<GameApp.MessageInterface.Setting.SoundStateChanged>.Call();
        }

        private void LanguageButtonClick () {
            ButtonClick.Execute ();

            // When the language window closes, the share button and flag are refreshed, since the
            // new language may lack share resources or use another flag. ChildWindowClosed then
            // makes settings interactable again.
            BaseEvent<GameApp.MessageInterface.GUI.ShowLanguages>.Call(new GameApp.MessageInterface.GUI.ShowLanguages(ChildWindowOpened, () => {
                //set new flag
                UpdateNativeShare ();
                UpdateLanguageFlag ();

                ChildWindowClosed ();
            }));
        }

        private void AnotherGamesButtonClick()
        {
            ButtonClick.Execute();

            BaseEvent<GameApp.MessageInterface.Analytics.AnotherGameOpened>.Call(new GameApp.MessageInterface.Analytics.AnotherGameOpened(GameApp.MessageInterface.Analytics.AnotherGameOpened.SourceEnum.Settings));
            BaseEvent<GameApp.MessageInterface.GUI.ShowAnotherGames>.Call(new GameApp.MessageInterface.GUI.ShowAnotherGames(ChildWindowOpened, ChildWindowClosed));
        }

        private void PrivacyPolicyClick()
        {
            // The URL is the Key of the localized resource, so each language can point to its own
            // policy page.
            var privacyPolicyUrl = ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag(PrivacyUrlTag.Tag)).Key;
            Application.OpenURL(privacyPolicyUrl);
        }

        private void AdsDataClick()
        {
            ButtonClick.Execute();

            // Only a flag and an output are set here; settings stays open and the repeated GDPR
            // request is left to whatever reads RepeatGDPRRequest or listens to ChangeConsent.
            GameApp.Instance.GameInternal.RepeatGDPRRequest = true;
            ChangeConsent.Execute();
        }

        private void UnityClick()
        {
            ButtonClick.Execute();
            // The URL is fetched asynchronously by Unity's DataPrivacy; exactly one of the two
            // callbacks below receives the URL or the failure reason.
            UnityEngine.Analytics.DataPrivacy.FetchPrivacyUrl(UnityDataPrivacyOpenUrl, UnityDataPrivacyFailure);
        }

        private void UnityDataPrivacyFailure(string reason)
        {
            Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
        }

        private void UnityDataPrivacyOpenUrl(string url)
        {
            Debug.Log(string.Format("Received data privacy URL: {0}", url));
            Application.OpenURL(url);
        }

        private void QualityChanged(float quality) {
            // The slider value is cast to int, dropping any fraction, e.g. 2.0 gives 2. That level
            // is applied with applyExpensiveChanges true and stored as the quality enum.
            var qualityInt = (int) quality;
            QualitySettings.SetQualityLevel (qualityInt, true);

            GameApp.Instance.GameSetting.Quality = (GameApp.QualityLevelEnum)(int)quality;
            GameApp.Instance.GameSetting.Save();

            BaseEvent<GameApp.MessageInterface.Analytics.QualitySet>.Call(new GameApp.MessageInterface.Analytics.QualitySet(GameApp.Instance.GameSetting.Quality));

            // The label is updated only after SetQualityText has stored a base format. Before
            // that, the level is still saved and reported.
            if (!string.IsNullOrEmpty(_currentQualityBase)) {
                _qualityText.text = _currentQualityBase.Fmt(_currentQualityNames[(int)GameApp.Instance.GameSetting.Quality]);
            }
        }

        /// <summary>
        /// The share button is hidden as soon as any of the title, text or URL resources is null
        /// for the current language. It is shown only when all three exist.
        /// </summary>
        private void UpdateNativeShare () {
            System.Action nonActiveAction = () => {
                ShareButtonContainer.Get<GameObject>().SetActive(false);
            };

            var shareTitle = GameLocalization.Instance.GetResourceByTag (ShareTitleTag.Tag);
            if (shareTitle == null) {
                nonActiveAction ();
                return;
            }

            var shareText = GameLocalization.Instance.GetResourceByTag (ShareTextTag.Tag);
            if (shareText == null) {
                nonActiveAction ();
                return;
            }

            var shareUrl = GameLocalization.Instance.GetResourceByTag (ShareUrlTag.Tag);
            if (shareUrl == null) {
                nonActiveAction ();
                return;
            }

            ShareButtonContainer.Get<GameObject>().SetActive (true);

        }

        /// <summary>
        /// Passed to every child window, so while a child is open this window ignores input and
        /// OnHardwareBack skips closing.
        /// </summary>
        private void ChildWindowOpened () {
            window.interactable = false;
        }

        private void ChildWindowClosed () {
            window.interactable = true;
        }

        private void UpdateLanguageFlag () {
            // The flag sprite is chosen by the current LanguageId, and SetNativeSize resizes the
            // image to the sprite's own pixel size.
            var image = LanguagesContainer.Get<GameObject> ().GetComponentInChildren<Image> ();
            image.sprite = LanguageFlags[GameApp.Instance.GameSetting.LanguageId].Get<Sprite>();
            image.SetNativeSize ();
        }

        protected override void LocalizationSubscribe () {
            // Each tag's callback writes its localized data into the matching cached Text
            // component, found in PrepareWidgets.
            MusicTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_musicText, data));
            SoundTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_soundText, data));
            LanguageTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_languageText, data));
            RestorePurchaseTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_restorePurchaseText, data));

            SupportTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_supportText, data));
            CreditsTag.SubsribeToChanged (data => Utils.GUI.SetTextLocalization (_creditsText, data));
            // Quality is handled by SetQualityText because its label combines two tags: the base
            // format and the level names.
            QualityBaseTag.SubsribeToChanged (SetQualityText);

            PrivacySettingsTag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(_privacySettingsText, data));
            PrivacyPolicyTag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(_privacyPolicyText, data));
            AdsDataTag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(_adsDataText, data));
            UnityTag.SubsribeToChanged(data => Utils.GUI.SetTextLocalization(_unityText, data));

            // Null values are ignored here, so the subject and body keep their last received
            // strings when a language has no resource for them.
            EmailSubjectTag.SubsribeToChanged (value => {
                if (value != null) {
                    var text = (KeyValuePair<string, Font>)value;
                    _emailSubject = text.Key;
                }
            });

            EmailBodyTag.SubsribeToChanged (value => {
                if (value != null) {
                    var text = (KeyValuePair<string, Font>)value;
                    _emailBody = text.Key;
                }
            });
        }

        protected override void LocalizationUnsubscribe () {
            // These are the tags subscribed above; EmailSubjectTag and EmailBodyTag are not listed
            // here.
            MusicTag.Unsubscribe ();
            SoundTag.Unsubscribe ();
            LanguageTag.Unsubscribe ();
            RestorePurchaseTag.Unsubscribe ();

            SupportTag.Unsubscribe ();
            CreditsTag.Unsubscribe ();
            QualityBaseTag.Unsubscribe ();

            PrivacySettingsTag.Unsubscribe();
            PrivacyPolicyTag.Unsubscribe();
            AdsDataTag.Unsubscribe();
            UnityTag.Unsubscribe();
        }

        private void SetQualityText (object data) {
            // Null data means no base text in this language; the previous label and stored format
            // are then left unchanged.
            if (data == null) {
                return;
            }

            //take base text
            var qualityBase = (KeyValuePair<string, Font>)data;

            //take quality names
            var qualityText = (KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag (QualityTag.Tag);

            //save localization quality
            _currentQualityBase = qualityBase.Key;
            // The level names come as one comma-separated string, and the array index equals the
            // quality level. Given a base with one placeholder and names "Low,Medium,High",
            // quality 1 fills in "Medium".
            _currentQualityNames = qualityText.Key.Split (',');

            _qualityText.text = _currentQualityBase.Fmt(_currentQualityNames[(int)GameApp.Instance.GameSetting.Quality]);
        }
    }
}
