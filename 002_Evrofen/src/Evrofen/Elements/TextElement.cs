/*
 * Drives a Unity Text from the diagram in two ways: external inputs carry the text, font or color
 * as a value, while internal inputs apply the StringValue, FontValue or ColorValue stored on the
 * element. Both routes end in SetText, SetFont or SetColor, which write inside
 * DoActionAfterValidation and then fire Complete. Localize pushes a text-and-font pair into
 * OnLocalizeValueChanged without firing Complete. GetInputPoints uses HideFlag to choose which
 * group of inputs the diagram sees.
 */
using Evrofen.Localization;
using DorvoRix;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Text",
        Path = "GUI",
        Tooltip = "Unity GUI text",
        Color = "#A7DB2FFF")]
    public class TextElement : VSObjectAbstract<Text>, IInputPointParse
    {
        /// <summary>
        /// None shows both groups, HideInternal only the external ones, HideExternal only the
        /// internal ones; any other value shows no inputs.
        /// </summary>
        public HideBranchingFlag HideFlag;
        public string StringValue;
        /// <summary>
        /// Read at each SetFontInternal call rather than in Constructor, so a later change still
        /// takes effect; Get&lt;Font&gt; needs it to be non-null.
        /// </summary>
        public VSObject FontValue;
        public Color ColorValue;
        public INPUT_POINT<string> SetTextExternal = new INPUT_POINT<string>();
        public INPUT_POINT<VSObject> SetFontExternal = new INPUT_POINT<VSObject>();
        public INPUT_POINT<Color> SetColorExternal = new INPUT_POINT<Color>();
        public INPUT_POINT SetTextInternal = new INPUT_POINT();
        public INPUT_POINT SetFontInternal = new INPUT_POINT();
        public INPUT_POINT SetColorInternal = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public LocalizedResourceDefinition Localize = new LocalizedResourceDefinition(LocalizationResourceType.Text);

        public TextElement() { }

        public override void Constructor()
        {
            SetTextExternal.Handler = SetTextExternalHandler;
            SetFontExternal.Handler = SetFontExternalHandler;
            SetColorExternal.Handler = SetColorExternalHandler;
            SetTextInternal.Handler = SetTextInternalHandler;
            SetFontInternal.Handler = SetFontInternalHandler;
            SetColorInternal.Handler = SetColorInternalHandler;

            Localize.SubsribeToChanged(OnLocalizeValueChanged);
        }

        void SetTextExternalHandler(string value)
        {
            SetText(value);
        }

        void SetFontExternalHandler(VSObject value)
        {
            // The font is unwrapped from the VSObject, so the incoming value must not be null.
            SetFont(value.Get<Font>());
        }

        void SetColorExternalHandler(Color value)
        {
            SetColor(value);
        }

        void SetTextInternalHandler()
        {
            SetText(StringValue);
        }

        void SetFontInternalHandler()
        {
            SetFont(FontValue.Get<Font>());
        }

        void SetColorInternalHandler()
        {
            SetColor(ColorValue);
        }

        private void SetText(string value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.text = value;
                Complete.Execute();
            });
        }

        private void SetFont(Font value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.font = value;
                Complete.Execute();
            });
        }

        private void SetColor(Color value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.color = value;
                Complete.Execute();
            });
        }

        private void OnLocalizeValueChanged(object newValue)
        {
            DoActionAfterValidation(() =>
            {
                // The localized value is a pair whose Key is the text and whose Value is the font;
                // a null font leaves the current font in place, so a text-only entry does not
                // reset it.
                var text = (KeyValuePair<string, Font>)newValue;
                unityObject.text = text.Key;
                if (text.Value != null)
                {
                    unityObject.font = text.Value;
                }
            });
        }


        public Dictionary<string, object> GetInputPoints()
        {
            // A new dictionary on each call, filled by the two lambdas below, so HideFlag is read
            // every time the points are requested.
            Dictionary<string, object> inputPoints = new Dictionary<string, object>();

            Action externalInput = () =>
            {
                inputPoints.Add("SetTextExternal", SetTextExternal);
                inputPoints.Add("SetFontExternal", SetFontExternal);
                inputPoints.Add("SetColorExternal", SetColorExternal);
            };
            Action internalInput = () =>
            {
                inputPoints.Add("SetTextInternal", SetTextInternal);
                inputPoints.Add("SetFontInternal", SetFontInternal);
                inputPoints.Add("SetColorInternal", SetColorInternal);
            };

            switch (HideFlag)
            {
                case HideBranchingFlag.None:
                    externalInput();
                    internalInput();
                    break;
                case HideBranchingFlag.HideInternal:
                    externalInput();
                    break;
                case HideBranchingFlag.HideExternal:
                    internalInput();
                    break;
            }
            return inputPoints;
        }
    }
}
