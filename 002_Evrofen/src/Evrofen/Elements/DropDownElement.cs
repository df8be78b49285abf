/*
 * Binds a Unity Dropdown to the diagram: SetState writes the selected index, SetStringOptions and
 * SetSpriteOptions replace the option list with the items held in ExternalOptions, and user
 * changes leave through OnValueChanged. Listener wiring lives in Start, which UpdateHandler
 * repeats, and the remove-then-add pair keeps one listener per call. Constructor calls
 * base.Constructor before binding its own three handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "DropDown",
           Path = "GUI",
           Tooltip = "Unity GUI drop down list",
           Color = "#A7DB2FFF")]
    public class DropDownElement : GUIElementAbstract<Dropdown>
    {
        public VSCore.INPUT_POINT SetStringOptions = new VSCore.INPUT_POINT();
        public VSCore.INPUT_POINT SetSpriteOptions = new VSCore.INPUT_POINT();
        public VSCore.INPUT_POINT<int> SetState = new VSCore.INPUT_POINT<int>();
        public VSCore.OUTPUT_POINT<int> OnValueChanged = new VSCore.OUTPUT_POINT<int>();
        /// <summary>
        /// Fill this list before firing either options input; each item is cast to string or Sprite
        /// by the input used, so an item of the other type makes the cast throw.
        /// </summary>
        [HideInDiagram]
        public VSCore.VARIABLE_LINK<List<object>> ExternalOptions = new VSCore.VARIABLE_LINK<List<object>>();

        public DropDownElement()
        {
        }

        public override void Constructor()
        {
            base.Constructor();
            SetState.Handler = SetStateHandler;
            SetStringOptions.Handler = SetStringOptionsHandler;
            SetSpriteOptions.Handler = SetSpriteOptionsHandler;
        }

        /// <summary>
        /// Called again by UpdateHandler. Each call keeps a single onValueChanged listener.
        /// </summary>
        private void Start()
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

        void OnValueChangedHandler(int value)
        {
            OnValueChanged.Execute(value);
        }

        void SetStateHandler(int value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.value = value;
            });
        }

        void SetStringOptionsHandler()
        {
            DoActionAfterValidation(() =>
            {
                // ConvertAll yields a new list in the same order; ClearOptions before AddOptions
                // makes each call a replacement rather than an append.
                List<string> options = ExternalOptions.Value.ConvertAll<string>((object data) => { return (string)data; });
                unityObject.ClearOptions();
                unityObject.AddOptions(options);
            });
        }

        void SetSpriteOptionsHandler()
        {
            DoActionAfterValidation(() =>
            {
                // Same replace sequence as the string case, but the options get images instead of
                // captions.
                List<Sprite> options = ExternalOptions.Value.ConvertAll<Sprite>((object data) => { return (Sprite)data; });
                unityObject.ClearOptions();
                unityObject.AddOptions(options);
            });
        }
    }
}
