/*
 * Connects a Unity InputField to the diagram: SetValue writes its text, and the field's
 * onValueChanged and onEndEdit events are relayed as the OnValueChanged and OnEndEdit outputs
 * carrying the current string. Start does the listener wiring and UpdateHandler repeats it, with a
 * remove-then-add pair per event keeping one listener per call. Constructor calls base.Constructor
 * first, then binds SetValue.
 */
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "InputField",
        Path = "GUI",
        Tooltip = "Unity GUI input field",
        Color = "#A7DB2FFF")]
    public class InputFieldElement : GUIElementAbstract<InputField>
    {
        public VSCore.INPUT_POINT<string> SetValue = new VSCore.INPUT_POINT<string>();
        public VSCore.OUTPUT_POINT<string> OnValueChanged = new VSCore.OUTPUT_POINT<string>();
        public VSCore.OUTPUT_POINT<string> OnEndEdit = new VSCore.OUTPUT_POINT<string>();

        public InputFieldElement()
        {
        }

        public override void Constructor()
        {
            base.Constructor();
            SetValue.Handler = SetValueHandler;
        }

        /// <summary>
        /// Called again by UpdateHandler. Each call keeps a single listener on both events.
        /// </summary>
        private void Start()
        {
            DoActionAfterValidation(() =>
            {
                unityObject.onValueChanged.RemoveListener(OnValueChangedHandler);
                unityObject.onValueChanged.AddListener(OnValueChangedHandler);
                unityObject.onEndEdit.RemoveListener(OnEndEditHandler);
                unityObject.onEndEdit.AddListener(OnEndEditHandler);
            });
        }

        protected override void UpdateHandler()
        {
            Start();
        }

        void OnValueChangedHandler(string value)
        {
            OnValueChanged.Execute(value);
        }

        /// <summary>
        /// onEndEdit is raised when editing finishes, so this output fires once per edit rather
        /// than per keystroke.
        /// </summary>
        void OnEndEditHandler(string value)
        {
            OnEndEdit.Execute(value);
        }

        void SetValueHandler(string value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.text = value;
            });
        }
    }
}
