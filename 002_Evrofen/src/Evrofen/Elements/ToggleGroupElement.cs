/*
 * Watches a ToggleGroup and reports changes: Update checks the group and fires ToogleOn with the
 * newly active toggle wrapped in a VSObject, or fires AllToggleOff once when the group goes from a
 * reported toggle to none on. _currentActiveToogle holds the last reported toggle, so each state
 * is reported once. SwitchAllOff turns every toggle in the group off, which the next check reports
 * as AllToggleOff if a toggle had been reported.
 */
using DorvoRix;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "ToggleGroup",
        Path = "GUI",
        Tooltip = "Unity GUI toggle group",
        Color = "#A7DB2FFF")]
    public class ToggleGroupElement : VSObjectAbstract<ToggleGroup>
    {
        public INPUT_POINT SwitchAllOff = new INPUT_POINT();
        public OUTPUT_POINT<VSObject> ToogleOn = new OUTPUT_POINT<VSObject>();
        public OUTPUT_POINT AllToggleOff = new OUTPUT_POINT();

        private Toggle _currentActiveToogle;

        public ToggleGroupElement()
        {
        }

        public override void Constructor()
        {
            SwitchAllOff.Handler = SwitchAllOffHander;
        }

        public void SwitchAllOffHander()
        {
            DoActionAfterValidation(() =>
            {
                unityObject.SetAllTogglesOff();
            });
        }

        void Update()
        {
            DoActionAfterValidation(() =>
            {
                if (unityObject.AnyTogglesOn())
                {
                    foreach (Toggle toggle in unityObject.ActiveToggles())
                    {
                        // Only the first toggle that is on and differs from the stored one is
                        // reported, then the loop stops; while the same toggle stays on, nothing
                        // fires.
                        if (toggle.isOn && _currentActiveToogle != toggle)
                        {
                            _currentActiveToogle = toggle;
                            ToogleOn.Execute(new VSObject(_currentActiveToogle));
                            break;
                        }
                    }
                }
                else if(_currentActiveToogle != null)
                {
                    _currentActiveToogle = null;
                    AllToggleOff.Execute();
                }
            });
        }
    }
}
