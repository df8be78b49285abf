/*
 * Shows a window that invites the player to share the game. A ShowShareInviteWindow event is
 * ignored while the window is visible; otherwise it stores the opened and closed callbacks, fills
 * the info text from ShareInviteTag and opens the window. The share button reads the localized
 * title and text, inserts the localized URL into the text, passes both to the native share call
 * and sends an analytics event; the window stays open. The close button closes it.
 */
using System.Collections.Generic;
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;
using GlobalEvent = DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Share Invite Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "share invite window")]
    public class ShareInviteWindow : AbstractWindowElement
    {
        [Header("Widget Containers")]
        public VSObject InfoTextContainer;
        public VSObject CloseButtonContainer;
        public VSObject ShareButtonContainer;

        public LocalizationTagDefinition ShareTitleTag;
        public LocalizationTagDefinition ShareTextTag;
        public LocalizationTagDefinition ShareUrlTag;
        public LocalizationTagDefinition ShareInviteTag;

        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

        Text _infoText;


        protected override void PrepareWidgets()
        {
            _infoText = InfoTextContainer.Get<GameObject>().GetComponentInChildren<Text>();

            Utils.GUI.ButtonSubscribe(ShareButtonContainer, ShareButtonClick);
            Utils.GUI.ButtonSubscribe(CloseButtonContainer, CloseButtonClick);
        }

        [GlobalEvent.HandlerEvent]
        private void OnShowShareInviteWindow(GameApp.MessageInterface.GUI.ShowShareInviteWindow ev)
        {
            if (isVisible) return;

            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;
            // The info text is read at each show rather than through a change subscription, so it
            // follows the language active at that moment.
            Utils.GUI.SetTextLocalization(_infoText, Singleton<GameLocalization>.Instance.GetResourceByTag(ShareInviteTag.Tag));
            OpenWindow();
        }

        void ShareButtonClick()
        {
            ButtonClick.Execute();

            // Each resource is cast to a string–font pair, and only the string is used.
            var shareTitle = ((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(ShareTitleTag.Tag)).Key;
            var shareText = StringExt.Fmt(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(ShareTextTag.Tag)).Key,
                new object[] { ((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(ShareUrlTag.Tag)).Key });

            Singleton<GameApp>.Instance.NativeWrapper.Share(shareTitle, shareText);
            GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.ShareClicked>.Call();
        }

        void CloseButtonClick()
        {
            ButtonClick.Execute();
            CloseWindow();
        }
    }
}
