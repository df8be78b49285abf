// Stand-in for UnityEngine.UI.Slider (the Unity engine is not available here): value kept within
// [minValue, maxValue] and rounded when wholeNumbers; onValueChanged fires when the value changes, also when a new
// range moves it. Dragging the handle is not simulated: the host sets value.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private SliderEvent _onValueChanged;
        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;

        public SliderEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public float minValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    Set(_value);
                }
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    Set(_value);
                }
            }
        }

        public bool wholeNumbers
        {
            get { return _wholeNumbers; }
            set
            {
                if (_wholeNumbers != value)
                {
                    _wholeNumbers = value;
                    Set(_value);
                }
            }
        }

        public float value
        {
            get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            var newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (_value != newValue)
            {
                _value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }
}
