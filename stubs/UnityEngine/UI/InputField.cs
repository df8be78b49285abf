// Stand-in for UnityEngine.UI.InputField (the Unity engine is not available here): setting text fires onValueChanged
// when it changes, as typing does; SubmitText ends an edit and fires onEndEdit.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private OnChangeEvent _onValueChanged;
        private SubmitEvent _onEndEdit;
        private string _text = "";

        public OnChangeEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public SubmitEvent onEndEdit
        {
            get { return UnityEventBase.Of(ref _onEndEdit, this); }
        }

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text != value)
                {
                    _text = value;
                    onValueChanged.Invoke(_text);
                }
            }
        }

        // The host's stand-in for the player typing value into the field and pressing Enter.
        public void SubmitText(string value)
        {
            if (IsActive() && IsInteractable())
            {
                text = value;
                onEndEdit.Invoke(_text);
            }
        }
    }
}
