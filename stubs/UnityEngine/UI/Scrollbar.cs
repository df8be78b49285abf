// Stand-in for UnityEngine.UI.Scrollbar (the Unity engine is not available here): a value in [0, 1] with
// onValueChanged when it changes; a ScrollRect that uses the bar scrolls with it.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private ScrollEvent _onValueChanged;
        private float _value;

        public ScrollEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public float value
        {
            get { return _value; }
            set { Set(value, true); }
        }

        internal void Set(float input, bool sendCallback)
        {
            var newValue = Mathf.Clamp01(input);
            if (_value != newValue)
            {
                _value = newValue;
                if (sendCallback)
                {
                    onValueChanged.Invoke(newValue);
                }
            }
        }
    }
}
