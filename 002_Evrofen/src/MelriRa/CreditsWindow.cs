/*
 * Credits window opened by a ShowCredits event with no completion action. Start caches the header
 * Text and author Image from their containers, and the localization callbacks write into those
 * cached widgets. This works because the base Start runs PrepareWidgets before
 * LocalizationSubscribe. The close button raises ButtonClick before the fade-out starts.
 */
using Evrofen;
using DorvoRix;
using Evrofen.Localization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MelriRa
{
    [ElementDefinition(Name = "Credits Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "window for game credits  ")]
    public class CreditsWindow : AbstractWindowElement
    {
        [Header("Widgets Container")]
        public VSObject HeaderContainer;
        public VSObject AutorContainer;
        public VSObject CloseButtonContainer;
        public LocalizationTagDefinition HeaderTag;
        public LocalizationTagDefinition AutorInfoTag;

        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

        /// <summary>
        /// These widgets are cached in PrepareWidgets and then filled by the localization
        /// callbacks.
        /// </summary>
        private Text _headerText;
        private Image _autorImage;

        [GlobalEvent.HandlerEvent]
        private void OnShowCredits(GameApp.MessageInterface.GUI.ShowCredits ev)
        {
            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;
            OpenWindow();
        }

        protected override void LocalizationSubscribe()
        {
            HeaderTag.SubsribeToChanged((data) =>
            {
                Utils.GUI.SetTextLocalization(_headerText, data);
            });
            AutorInfoTag.SubsribeToChanged((data) =>
            {
                // The author info tag sets an image rather than text.
                Utils.GUI.SetImageLocalization(_autorImage, data);
            });
        }

        protected override void LocalizationUnsubscribe()
        {
            HeaderTag.Unsubscribe();
            AutorInfoTag.Unsubscribe();
        }

        protected override void PrepareWidgets()
        {
            Utils.GUI.ButtonSubscribe(CloseButtonContainer, CloseButtonClick);
            // GetComponentInChildren also checks the container object itself before its children.
            _headerText = HeaderContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _autorImage = AutorContainer.Get<GameObject>().GetComponentInChildren<Image>();
        }

        private void CloseButtonClick()
        {
            // ButtonClick fires even if CloseWindow then ignores the request because the window is
            // not yet fully open.
            ButtonClick.Execute();
            CloseWindow();
        }
    }
}
