/*
 * Shows the outcome of a consent choice and hands that choice back when the user closes the
 * window. A Show event carries the agree state and a callback, and OnShow stores both, opens the
 * window and fills in two texts: the result text from the agree or disagree tag, and the close
 * button text from its own tag. The close button is wired in PrepareWidgets; it fires ButtonClick,
 * returns the stored state to the callback and closes the window.
 */
namespace MelriRa
{
    using System;
    using Evrofen;
    using DorvoRix;
    using static DorvoRix.GlobalEvent;
    using Evrofen.Localization;
    using static Utils;
    using GUI = Utils.GUI;
    using UnityEngine;
    using UnityEngine.UI;

    [ElementDefinition( Name = "GDPR Result Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "gdpr result window")]
    public class GDPRResultWindow : AbstractWindowElement
    {
        // Output Points
        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();
        // Widgets Container
        [Header("Widgets")]
        public VSObject CloseWindowContainer;
        public VSObject ResultInfoContainer;
        // Localizations
        [Header("Localization")]
        public LocalizationTagDefinition CloseWindowTag = null;
        public LocalizationTagDefinition AgreeResultTag = null;
        public LocalizationTagDefinition DontAgreeResultTag = null;

        /// <summary>
        /// Set by OnShow; CloseWindowClick calls it with no null check, so the window has to be
        /// opened through a Show event before the close button is used.
        /// </summary>
        private Action<bool> _currentResultFeedback = null;
        private bool _currentAgreeState = false;

        /* 
            Global Events     
        */
        #region [ Globak Events ]

        public sealed class Show : BaseEvent<Show>
        {
            public Show(bool agreeState, Action<bool> resultFeedback)
            {
                ResultFeedback = resultFeedback;
                AgreeState = agreeState;
            }

            public Action<bool> ResultFeedback { get; private set; }

            public bool AgreeState { get; private set; }
        }

        [HandlerEvent]
        public void OnShow(Show ev)
        {
            _currentResultFeedback = ev.ResultFeedback;
            _currentAgreeState = ev.AgreeState;
            // Opened first, since a closed window is inactive and its widgets are not found in it.
            this.OpenWindow(null);

            // True picks AgreeResultTag and false picks DontAgreeResultTag; either way the text
            // goes into the first Text found under ResultInfoContainer.
            if (_currentAgreeState) {
                GUI.SetTextLocalization(ResultInfoContainer.Get<GameObject>().GetComponentInChildren<Text>(), GameLocalization.Instance.GetResourceByTag(AgreeResultTag.Tag));
            } else {
                GUI.SetTextLocalization(ResultInfoContainer.Get<GameObject>().GetComponentInChildren<Text>(), GameLocalization.Instance.GetResourceByTag(DontAgreeResultTag.Tag));
            }

            GUI.SetTextLocalization(CloseWindowContainer.Get<GameObject>().GetComponentInChildren<Text>(), GameLocalization.Instance.GetResourceByTag(CloseWindowTag.Tag));
        }

        #endregion

        protected override void PrepareWidgets()
        {
            GUI.ButtonSubscribe(this.CloseWindowContainer, this.CloseWindowClick);
        }

        private void CloseWindowClick()
        {
            ButtonClick.Execute();
            // Passes back the state the window was shown with, not a new choice by the user; this
            // window only confirms that state.
            _currentResultFeedback(_currentAgreeState);
            this.CloseWindow(null);
        }
    }
}
