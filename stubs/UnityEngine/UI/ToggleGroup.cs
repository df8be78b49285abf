// Stand-in for UnityEngine.UI.ToggleGroup (the Unity engine is not available here): the active toggles that name it as
// their group; at most one is on, and unless allowSwitchOff one is always on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        protected virtual void Start()
        {
            EnsureValidState();
        }

        protected virtual void OnEnable()
        {
            _toggles.RemoveAll(t => t == null || t.group != this);
            EnsureValidState();
        }

        private void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && _toggles.Count != 0)
            {
                _toggles[0].isOn = true;
            }
            foreach (var toggle in ActiveToggles().Skip(1).ToList())
            {
                toggle.isOn = false;
            }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        /// <summary>
        /// Unlike Unity, which throws ArgumentException for a toggle that is not registered in this
        /// group, this stub checks nothing and turns off every other member.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in _toggles.ToList())
            {
                if (other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return _toggles.Where(t => t.isOn);
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            var oldAllowSwitchOff = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var toggle in _toggles.ToList())
            {
                toggle.Set(false, sendCallback);
            }
            allowSwitchOff = oldAllowSwitchOff;
        }
    }
}
