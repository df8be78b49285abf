// Stand-in for UnityEngine.UI.Dropdown (the Unity engine is not available here): a list of options and the index of
// the chosen one, kept within the list; onValueChanged fires when it changes. The host picks an option by setting
// value; the pop-up list is not shown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private DropdownEvent _onValueChanged;
        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public int value
        {
            get { return _value; }
            set
            {
                if (options.Count == 0)
                {
                    return;
                }
                var newValue = Mathf.Clamp(value, 0, options.Count - 1);
                if (_value != newValue)
                {
                    _value = newValue;
                    onValueChanged.Invoke(_value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> options)
        {
            options.ForEach(o => this.options.Add(new OptionData(o)));
        }

        public void AddOptions(List<Sprite> options)
        {
            options.ForEach(o => this.options.Add(new OptionData(o)));
        }
    }
}
