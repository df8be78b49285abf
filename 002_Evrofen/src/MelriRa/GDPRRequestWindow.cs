/*
 * Shows a GDPR consent window with localized texts and images, opened by a Show event that carries
 * the caller's result callback. The callback is kept in a field until Agree or Don't Agree is
 * pressed. Either button then closes this window and raises GDPRResultWindow.Show with the choice
 * and the callback, so the caller is answered from there and not from here. The privacy policy
 * button opens a localized URL and leaves the window open.
 */
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using static DorvoRix.GlobalEvent;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelriRa
{
    [ElementDefinition(Name = "GDPR Request Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "gdpr request window")]
    public class GDPRRequestWindow : AbstractWindowElement
    {
        /// <summary>
        /// Event that opens this window; Result is the callback that is passed on to the result
        /// window once the user chooses.
        /// </summary>
        public sealed class Show : BaseEvent<Show>
        {
            public Show(Action<bool> result)
            {
                Result = result;
            }

            public Action<bool> Result { private set; get; }
        }

        [Header("Widgets")]
        public VSObject GDPRInfoContainer;
        public VSObject PrivacyPolicyContainer;
        public VSObject AgreeContainer;
        public VSObject DontAgreeContainer;
        public VSObject UnderstandContainer;

        [Header ("Localization")]
        public LocalizationTagDefinition GDPRInfoTag;
        public LocalizationTagDefinition PrivacyPolicyTag;
        public LocalizationTagDefinition AgreeTag;
        public LocalizationTagDefinition DontAgreeTag;
        public LocalizationTagDefinition UnderstandTag;

        public LocalizationTagDefinition PrivacyUrlTag;

        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

        /// <summary>
        /// Set on each Show, so a second Show before a choice replaces the earlier caller's
        /// callback.
        /// </summary>
        private Action<bool> _currentResultFeedback;

        [HandlerEvent]
        public void OnShow(Show ev)
        {
            _currentResultFeedback = ev.Result;
            // Opened first, since a closed window is inactive and its widgets are not found in it.
            OpenWindow();

            // Info, Agree and Understand get localized text, while PrivacyPolicy and DontAgree get
            // localized images, each found as the first matching component under its container.
            Utils.GUI.SetTextLocalization(GDPRInfoContainer.Get<GameObject>().GetComponentInChildren<Text>(), (GameLocalization.Instance.GetResourceByTag(GDPRInfoTag.Tag)));
            Utils.GUI.SetImageLocalization(PrivacyPolicyContainer.Get<GameObject>().GetComponentInChildren<Image>(), (GameLocalization.Instance.GetResourceByTag(PrivacyPolicyTag.Tag)));
            Utils.GUI.SetTextLocalization(AgreeContainer.Get<GameObject>().GetComponentInChildren<Text>(), (GameLocalization.Instance.GetResourceByTag(AgreeTag.Tag)));
            Utils.GUI.SetImageLocalization(DontAgreeContainer.Get<GameObject>().GetComponentInChildren<Image>(), (GameLocalization.Instance.GetResourceByTag(DontAgreeTag.Tag)));
            Utils.GUI.SetTextLocalization(UnderstandContainer.Get<GameObject>().GetComponentInChildren<Text>(), (GameLocalization.Instance.GetResourceByTag(UnderstandTag.Tag)));
        }

        /// <summary>
        /// Only three buttons are wired here; the Understand container gets localized text in
        /// OnShow but no click handler.
        /// </summary>
        protected override void PrepareWidgets()
        {
            Utils.GUI.ButtonSubscribe(AgreeContainer, AgreeClick);
            Utils.GUI.ButtonSubscribe(DontAgreeContainer, DontAgreeClick);
            Utils.GUI.ButtonSubscribe(PrivacyPolicyContainer, PrivacyPolicyClick);
        }

        /// <summary>
        /// Closes first, then hands true and the stored callback to GDPRResultWindow, which takes
        /// over answering the caller.
        /// </summary>
        private void AgreeClick()
        {
            ButtonClick.Execute();
            CloseWindow();

            BaseEvent<GDPRResultWindow.Show>.Call(new GDPRResultWindow.Show(true, _currentResultFeedback));
        }

        /// <summary>
        /// Same as AgreeClick, but it passes false as the choice.
        /// </summary>
        private void DontAgreeClick()
        {
            ButtonClick.Execute();
            CloseWindow();

            BaseEvent<GDPRResultWindow.Show>.Call(new GDPRResultWindow.Show(false, _currentResultFeedback));
        }

        private void PrivacyPolicyClick()
        {
            ButtonClick.Execute();

            // The localized resource is a pair whose Key holds the string, here the policy URL;
            // the Font part is ignored.
            var privacyPolicyUrl = ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag(PrivacyUrlTag.Tag)).Key;
            Application.OpenURL(privacyPolicyUrl);
        }
    }
}
