/*
 * Binds a Unity Toggle to the diagram: SetState writes isOn and the toggle's onValueChanged is
 * relayed as OnValueChanged. Start wires the listener and UpdateHandler repeats it, keeping one
 * listener per call. Constructor runs base.Constructor before binding SetState.
 */
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Toggle",
        Path = "GUI",
        Tooltip = "Unity GUI toggle",
        Color = "#A7DB2FFF")]
    public class ToggleElement : GUIElementAbstract<Toggle>
    {
        public VSCore.INPUT_POINT<bool> SetState = new VSCore.INPUT_POINT<bool>();
        public VSCore.OUTPUT_POINT<bool> OnValueChanged = new VSCore.OUTPUT_POINT<bool>();

        public ToggleElement() { }

        public override void Constructor()
        {
            base.Constructor();
            SetState.Handler = SetStateHandler;
        }

        /// <summary>
        /// Called again by UpdateHandler. Each call keeps a single onValueChanged listener.
        /// </summary>
        void Start()
        {
            DoActionAfterValidation(() =>
            {
                unityObject.onValueChanged.RemoveListener(OnValueChangedHandler);
                unityObject.onValueChanged.AddListener(OnValueChangedHandler);
            });
        }

        protected override void UpdateHandler()
        {
            Start();
        }

        void OnValueChangedHandler(bool value)
        {
            OnValueChanged.Execute(value);
        }

        void SetStateHandler(bool value)
        {
            DoActionAfterValidation(() =>
            {
                // Setting isOn to its current value raises no onValueChanged; a real change raises
                // OnValueChanged through the listener.
                unityObject.isOn = value;
            });
        }
    }
}
