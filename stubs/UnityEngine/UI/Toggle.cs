// Stand-in for UnityEngine.UI.Toggle (the Unity engine is not available here): a left click or a submit flips isOn;
// in a ToggleGroup, turning one on turns the others off and a group that may not be all off keeps this one on;
// onValueChanged fires when isOn really changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private ToggleEvent _onValueChanged;
        private ToggleGroup _group;
        /// <summary>
        /// Only the flag is kept: unlike Unity, no checkmark graphic is shown or hidden when isOn
        /// changes.
        /// </summary>
        private bool _isOn;

        public ToggleEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public bool isOn
        {
            get { return _isOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set { SetToggleGroup(value, true); }
        }

        protected virtual void OnEnable()
        {
            SetToggleGroup(_group, false);
        }

        protected virtual void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (_group != null)
            {
                _group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                _group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (_isOn)
                {
                    newGroup.NotifyToggleOn(this, true);
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (_isOn == value)
            {
                return;
            }
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
            {
                _isOn = true;
                _group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback && _isOn == value)
            {
                onValueChanged.Invoke(_isOn);
            }
        }

        private void InternalToggle()
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                InternalToggle();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }
}
