/*
 * Gates an action behind a digit puzzle and reports pass or fail through a callback. When parental
 * control is off, a ParentalControl.Pass event passes at once; otherwise it stores the callback,
 * builds a request and opens the window. PrepareParentalPass writes the requested digits by name
 * into the question and puts the offered digits on the buttons in shuffled order, and each press
 * records its digit and disables its button. Once as many digits are pressed as were requested, a
 * right answer reports true and closes the window, while a wrong one builds a new puzzle and fires
 * Failure. Closing any other way reports false.
 */
namespace MelriRa
{
    using System;
    using System.Collections.Generic;
    using System.Text;    
    using Evrofen;
    using DorvoRix;
    using static DorvoRix.GlobalEvent;
    using Evrofen.Localization;
    using static Utils;
    using GUI = Utils.GUI;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    [ElementDefinition( Name = "Parental Control Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "window for handler parental control request ")]
    public class ParentalControlWindow : AbstractWindowElement
    {            
        [Serializable]
        public class ParentalPassParameter
        {
            /// <summary>
            /// Bounds for how many digits are requested; with the defaults of 3 and 3, every
            /// request has 3.
            /// </summary>
            public int MinDigits = 3;
            public int MaxDigits = 3;
            /// <summary>
            /// Passed unchanged to CreateRequest.
            /// </summary>
            public int CommonDigits = 10;
        }

        public ParentalPassParameter ParentalParameter;

        // Output Points
        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();
        public OUTPUT_POINT Failure = new OUTPUT_POINT();

        // Widget Containers
        [Header("Widget Containers")]
        public VSObject DigitsContainer;
        public VSObject QuestionTextContainer;
        public VSObject CloseButtonContainer;

        // Localization
        [Header("Localization")]
        public LocalizationTagDefinition QuestionTag;
        
        // Digits Names
        public LocalizationTagDefinition DigitsTag;

        private Text _questionText = null;
        private string _currentQuestionStr;

        private Action<bool> _resultFeedback = null;

        /// <summary>
        /// Key holds the digits named in the question and Value the digits offered on the buttons;
        /// the whole pair is also passed to CheckAnswer.
        /// </summary>
        private KeyValuePair< List< int >, List< int > > _currentParentalRequest = default(KeyValuePair< List< int >, List< int > >);

        private class DigitButtonData
        {
            public Text Txt;
            public Button Btn;
        }

        private List< DigitButtonData > _digitButtons = new List< DigitButtonData >();
        private List< int > _currentAnswer = new List< int >();

        /// <summary>
        /// The name of digit d sits at index d - 1, filled from DigitsTag as a comma-separated
        /// list.
        /// </summary>
        private List< string > _digitNames = new List< string >();

        /// <summary>
        /// _resultFeedback is still set only when no correct answer was given, so every close other
        /// than a pass reports false, and only once, because it is nulled after the call.
        /// </summary>
        protected override void CloseWindow(Action complete = null)
        {
            ClearCurrentRequest();
            
            if(_resultFeedback != null) {
                _resultFeedback( false );
                _resultFeedback = null;
            }
            
            base.CloseWindow(complete);
        }

        /* 
            Global Events     
        */
        #region [ Globak Events ]

        [HandlerEvent]
        private void OnParentalControlPass(ParentalControl.Pass ev)
        {
            if(this.isVisible) {
                return;
            }

            // With parental control off, the caller gets true at once and the window never opens.
            if( !GameApp.Instance.Statuses.UseParentalControl ) {
                ev.ResultFeedback(true);
            }else {
                this.openedFeedback = ev.Opened;
                this.closedFeedback = ev.Closed;

                this._resultFeedback = ev.ResultFeedback;

                PrepareParentalPass();

                this.OpenWindow(null);
            }
        }

        # endregion

        private void CloseButtonClick()
        {
            ButtonClick.Execute();
            this.CloseWindow(null);
        }

        private void PrepareParentalPass()
        {
            // Only the answer is reset here; old button listeners are removed by
            // ClearCurrentRequest, which runs on every close and before a new puzzle after a wrong
            // answer.
            _currentAnswer.Clear();

            var digitsCount = UnityEngine.Random.Range(ParentalParameter.MinDigits, ParentalParameter.MaxDigits);

            _currentParentalRequest = (KeyValuePair< List< int >, List< int > >)GameApp.Instance.ParentalControl.CreateRequest(digitsCount, ParentalParameter.CommonDigits);
       
            StringBuilder digits = new StringBuilder();
            
            for(int iDigit = 0; iDigit < _currentParentalRequest.Key.Count; ++iDigit) {
                var digit = _currentParentalRequest.Key[ iDigit ];
                
                // Example: Key [2, 5] gives the second and fifth names joined by ", ", which Fmt
                // puts into the question template.
                digits.Append( _digitNames[digit - 1] );
                
                if(iDigit < _currentParentalRequest.Key.Count - 1) {
                    digits.Append(", ");
                }
            }

            _questionText.text = _currentQuestionStr.Fmt(digits.ToString());

            // Button i shows Value[randomIndices[i]], so a digit's position does not follow the
            // order of Value; there must be at least Value.Count digit buttons.
            var randomIndices = Randomizer.RandomIndices( _currentParentalRequest.Value.Count );
            
            for( int iDigit = 0; iDigit < _currentParentalRequest.Value.Count; ++iDigit ) {
                int digit = _currentParentalRequest.Value[ randomIndices[iDigit] ];

                var digitButton = _digitButtons[iDigit];
                var btn = digitButton.Btn;
                var txt = digitButton.Txt;

                btn.interactable = true;
                txt.text = digit.ToString();

                // Each button works once per puzzle: it adds its digit to the answer and disables
                // itself.
                btn.onClick.AddListener(() => {
                    ButtonClick.Execute();

                    _currentAnswer.Add( digit );
                    btn.interactable = false;

                    CheckCurrentAnswer();
                });
            }
        }

        private void CheckCurrentAnswer()
        {
            // Checked only once the answer has as many digits as the question named; fewer presses
            // just wait, with the press order kept in _currentAnswer.
            if(_currentAnswer.Count == _currentParentalRequest.Key.Count) {
                // Cleared before the result, so the buttons lose their listeners before the window
                // closes or a new puzzle is built.
                ClearCurrentRequest();

                if( GameApp.Instance.ParentalControl.CheckAnswer(_currentAnswer, _currentParentalRequest) ) {
                    // Nulled before CloseWindow so that the close does not also report false.
                    this._resultFeedback(true);
                    this._resultFeedback = null;
                    this.CloseWindow(null);
                }else {
                    // A wrong answer gets a fresh puzzle at once instead of closing the window.
                    PrepareParentalPass();

                    FailurePass();
                }
            }
        }

        private void PrepareDigitButtons()
        {
            var digitContainer = DigitsContainer.Get<GameObject>();

            // One entry per child of DigitsContainer, each holding the first Button and Text found
            // under that child.
            for( int iDigit = 0; iDigit < digitContainer.transform.childCount; ++iDigit) {

                var digitButton = new DigitButtonData();                
                Transform digit = digitContainer.transform.GetChild(iDigit);
                
                digitButton.Btn = digit.GetComponentInChildren<Button>();
                digitButton.Txt = digit.GetComponentInChildren<Text>();
                
                _digitButtons.Add(digitButton);
            }
        }

        private void FailurePass()
        {
            Failure.Execute();
        }

        /// <summary>
        /// Empties the question and the buttons, removes and disables the button listeners, and
        /// sets each button image back to full opacity.
        /// </summary>
        private void ClearCurrentRequest()
        {
            _questionText.text = string.Empty;

            foreach( var digitButton in _digitButtons ) {

                digitButton.Btn.onClick.RemoveAllListeners();
                digitButton.Btn.interactable = false;

                var imageColor = digitButton.Btn.image.color;
                imageColor.a = 1;
                digitButton.Btn.image.color = imageColor;

                digitButton.Txt.text = string.Empty;
            }
        }

        # region [ Localization ]

        protected override void PrepareWidgets()
        {
            // Question Widgets
            _questionText = QuestionTextContainer.Get<GameObject>().GetComponentInChildren<Text>();

            // Digit Buttons
            PrepareDigitButtons();

            //  CloseButton
            GUI.ButtonSubscribe(this.CloseButtonContainer, this.CloseButtonClick);
        }

        protected override void LocalizationSubscribe()
        {           
            // Stores the template text for PrepareParentalPass and applies its font if one comes
            // with it; a null value leaves both unchanged.
            QuestionTag.SubsribeToChanged( (object value) => {
                if(value != null) {
                    KeyValuePair< string, Font > question = (KeyValuePair< string, Font >)value;
                    _currentQuestionStr = question.Key;

                    if(question.Value != null) {
                        _questionText.font = question.Value;
                    }
                }
            } );

            DigitsTag.SubsribeToChanged( (object value) => { 
                KeyValuePair< string, Font > names = (KeyValuePair< string, Font >)value;

                // Each comma-separated part becomes one digit name, in order.
                var digits = names.Key.Split(',');

                _digitNames.Clear();
                _digitNames.AddRange(digits);
            } );
        }
       
        protected override void LocalizationUnsubscribe()
        {
            QuestionTag.Unsubscribe();
            DigitsTag.Unsubscribe();
        }
       
        # endregion
    }
}
