/*
 * Shows a yes/no or yes-only question and reports the answer through the callback carried in a
 * Show event. OnShow ignores a new question while one is visible; otherwise it resets the
 * don't-ask toggle, sets the question text, shows or hides the toggle and the No button, and opens
 * the window. Yes reports true and No or Close reports false, each with the current don't-ask
 * flag, and each then closes the window. _isNotRunned is true while the window is closed, so
 * toggle changes made then don't fire SwitchClick.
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
    using static GameApp.MessageInterface.GUI;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    [ElementDefinition( Name = "Message Dialog Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "common message dialog window")]
    public class MessageDialogWindow : AbstractWindowElement
    {            
        public class Show : WindowEvent< Show >
        {            
            /// <summary>
            /// Has no opened or closed callbacks and, like the next overload, defaults to a yes/no
            /// dialog.
            /// </summary>
            public Show(string question, bool dontAskEnable, Action<bool, bool> result) : base()
            {
                Question = question;
                Result = result;
                DontAskEnable = dontAskEnable;

                Dialog = DialogTypeEnum.YesNo;
            }

            public Show(string question, bool dontAskEnable, Action< bool, bool > result, Action opened, Action closed) : base(opened, closed)
            {
                Question = question;
                Result = result;
                DontAskEnable = dontAskEnable;

                Dialog = DialogTypeEnum.YesNo;
            }

            /// <summary>
            /// The only overload that chooses the dialog type; Yes hides the No button.
            /// </summary>
            public Show(DialogTypeEnum dialog, string question, bool dontAskEnable, Action< bool, bool > result, Action opened, Action closed) : base(opened, closed)
            {
                Question = question;
                Result = result;
                DontAskEnable = dontAskEnable;

                Dialog = dialog;
            }

            public string Question { get; private set; }
            public bool DontAskEnable { get; private set; }
            public DialogTypeEnum Dialog { get; private set; }
            /// <summary>
            /// Called as (Yes pressed, don't-ask flag); a Close click counts as No.
            /// </summary>
            public Action<bool, bool> Result { get; private set; }
        }

        public enum DialogTypeEnum
        {
            Yes,
            YesNo
        }

        // Output Points
        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();
        public OUTPUT_POINT SwitchClick = new OUTPUT_POINT();

        // Widget Containers
        [Header("Widget Containers")]
        public VSObject QuestionTextContainer;

        public VSObject YesButtonContainer;
        public VSObject NoButtonContainer;

        public VSObject CloseButtonContainer;

        public VSObject DontAskToggleContainer;

        // Localization

        [Header("Localization")]
        public LocalizationTagDefinition DontAskTag = new LocalizationTagDefinition();
        public LocalizationTagDefinition DontShowTag = new LocalizationTagDefinition();


        private Text _questionText = null;
        private Text _dontAskText = null;

        private Toggle _dontAskToggle = null;
        /// <summary>
        /// Follows the toggle through DontAskChanged and is sent along with every answer.
        /// </summary>
        private bool _dontAskFlag = false;

        private Action<bool, bool> _resultAction = null;

        /// <summary>
        /// True while the window is closed; it gates SwitchClick so that only toggle changes on an
        /// open dialog trigger it.
        /// </summary>
        private bool _isNotRunned = true;

        protected override void PrepareWidgets()
        {
            _questionText = QuestionTextContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _dontAskText = DontAskToggleContainer.Get<GameObject>().GetComponentInChildren<Text>();
            _dontAskToggle = DontAskToggleContainer.Get<GameObject>().GetComponentInChildren<Toggle>();

            GUI.ButtonSubscribe(this.YesButtonContainer, this.YesButtonClick);
            GUI.ButtonSubscribe(this.NoButtonContainer, this.NoButtonClick);
            // The close button shares NoButtonClick, so dismissing the dialog reports false.
            GUI.ButtonSubscribe(this.CloseButtonContainer, this.NoButtonClick);

            GUI.ToggleSubscribe(this.DontAskToggleContainer, this.DontAskChanged);
        }

        /* 
            Global Events     
        */
        #region [ Globak Events ]

        [HandlerEvent]
        private void OnShow(Show ev)
        {
            // A Show that arrives while a question is open is dropped, and its callback is never
            // called.
            if(this.isVisible) {
                return;
            }

            // Runs while _isNotRunned is still true, so if this change reaches DontAskChanged it
            // clears _dontAskFlag without firing SwitchClick.
            _dontAskToggle.isOn = false;

            this.openedFeedback = ev.Opened;
            this.closedFeedback = ev.Closed;            

            _questionText.text = ev.Question;

            DontAskToggleContainer.Get<GameObject>().SetActive(ev.DontAskEnable);
            this._resultAction = ev.Result;

            switch(ev.Dialog) {
                case DialogTypeEnum.Yes:
                    this.YesButtonContainer.Get<GameObject>().SetActive(true);
                    this.NoButtonContainer.Get<GameObject>().SetActive(false);

                    // A Yes dialog labels the toggle with DontShowTag, and a YesNo dialog labels
                    // it with DontAskTag.
                    GUI.SetTextLocalization(_dontAskText, GameLocalization.Instance.GetResourceByTag(DontShowTag.Tag));
                break;
                case DialogTypeEnum.YesNo:
                    this.YesButtonContainer.Get<GameObject>().SetActive(true);
                    this.NoButtonContainer.Get<GameObject>().SetActive(true);

                    GUI.SetTextLocalization(_dontAskText, GameLocalization.Instance.GetResourceByTag(DontAskTag.Tag));
                break;
            }

            _isNotRunned = false;

            this.OpenWindow(null);
        }

        #endregion

        # region [ Window Interface ]

        protected override void CloseWindow(Action complete = null)
        {
            _isNotRunned = true;
            base.CloseWindow(complete);
        }

        # endregion

        private void YesButtonClick()
        {
            ButtonClick.Execute();

            // Without a callback nothing is reported, but the window still closes.
            if(_resultAction != null) {
                _resultAction(true, _dontAskFlag);
            }

            this.CloseWindow(null);        
        }

        private void NoButtonClick()
        {
            ButtonClick.Execute();

            if(_resultAction != null) {
                _resultAction(false, _dontAskFlag);
            }

            this.CloseWindow(null);
        }

        private void DontAskChanged(bool value)
        {
            if(!_isNotRunned) {
                SwitchClick.Execute();
            }

            _dontAskFlag = value;
        }
    }
}
