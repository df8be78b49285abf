/*
 * Binds a Unity Slider to the diagram: three inputs set minValue, maxValue and value, and the
 * slider's onValueChanged is relayed as OnValueChanged. Start wires the listener and UpdateHandler
 * repeats it, each call keeping one listener. Constructor runs base.Constructor before binding its
 * three inputs.
 */
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Slider",
        Path = "GUI",
        Tooltip = "Unity GUI slider",
        Color = "#A7DB2FFF")]
    public class SliderElement : GUIElementAbstract<Slider>
    {
        public VSCore.INPUT_POINT<float> SetMinValue = new VSCore.INPUT_POINT<float>();
        public VSCore.INPUT_POINT<float> SetMaxValue = new VSCore.INPUT_POINT<float>();
        public VSCore.INPUT_POINT<float> SetValue = new VSCore.INPUT_POINT<float>();
        public VSCore.OUTPUT_POINT<float> OnValueChanged = new VSCore.OUTPUT_POINT<float>();

        public SliderElement()
        {
        }

        public override void Constructor()
        {
            base.Constructor();
            SetMinValue.Handler = SetMinValueHandler;
            SetMaxValue.Handler = SetMaxValueHandler;
            SetValue.Handler = SetValueHandler;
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

        void OnValueChangedHandler(float value)
        {
            OnValueChanged.Execute(value);
        }

        void SetMinValueHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.minValue = value;
            });
        }

        void SetMaxValueHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                // The Slider clamps its current value into the new range, so lowering the maximum
                // can move the value; a value of 8 with the maximum set to 5 becomes 5 and raises
                // OnValueChanged.
                unityObject.maxValue = value;
            });
        }

        void SetValueHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                // The Slider clamps the input into [minValue, maxValue]: with a range of 0 to 10,
                // an input of 12 stores 10.
                unityObject.value = value;
            });
        }
    }
}
