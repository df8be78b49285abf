/*
 * Links a Unity ScrollRect to the diagram: SetHorizontal and SetVertical write the values of its
 * horizontal and vertical scrollbars, and scroll changes are split into HorizontalChanged and
 * VerticalChanged outputs. Listener wiring happens in Start, which the Update input repeats
 * through UpdateHandler, each pass keeping one listener. Here UpdateHandler is a private method
 * bound to an input point rather than an override, and Constructor calls no base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "ScrollView",
        Path = "GUI",
        Tooltip = "Unity GUI scroll view",
        Color = "#A7DB2FFF")]
    public class ScrollViewElement : VSObjectAbstract<ScrollRect>
    {
        public VSCore.INPUT_POINT<float> SetHorizontal = new VSCore.INPUT_POINT<float>();
        public VSCore.INPUT_POINT<float> SetVertical = new VSCore.INPUT_POINT<float>();
        public VSCore.INPUT_POINT Update = new VSCore.INPUT_POINT();
        public VSCore.OUTPUT_POINT<float> HorizontalChanged = new VSCore.OUTPUT_POINT<float>();
        public VSCore.OUTPUT_POINT<float> VerticalChanged = new VSCore.OUTPUT_POINT<float>();

        public ScrollViewElement()
        {
        }

        public override void Constructor()
        {
            SetHorizontal.Handler = SetHorizontalHandler;
            SetVertical.Handler = SetVerticalHandler;
            Update.Handler = UpdateHandler;
        }

        /// <summary>
        /// Called again through the Update input point. Each call leaves a single listener.
        /// </summary>
        void Start()
        {
            DoActionAfterValidation(() =>
            {
                unityObject.onValueChanged.RemoveListener(OnValueChangedHandler);
                unityObject.onValueChanged.AddListener(OnValueChangedHandler);
            });
        }

        void UpdateHandler()
        {
            Start();
        }

        void OnValueChangedHandler(Vector2 value)
        {
            // Horizontal is sent before vertical on every change, even when only one axis moved; a
            // position of (0.3, 1) emits 0.3, then 1.
            HorizontalChanged.Execute(value.x);
            VerticalChanged.Execute(value.y);
        }

        void SetHorizontalHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                // Goes through the scrollbar, so the ScrollRect needs a horizontalScrollbar
                // assigned.
                unityObject.horizontalScrollbar.value = value;
            });
        }

        void SetVerticalHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                // Likewise needs a verticalScrollbar assigned.
                unityObject.verticalScrollbar.value = value;
            });
        }
    }
}
