/*
 * Keeps a UI Text showing a localized string. Each change pushed by the localization parameter
 * arrives as a KeyValuePair<string, Font>. Inside the base class's DoActionAfterValidation the
 * string becomes the text, the font is applied when present, and Changed fires. Dispose drops the
 * subscription made in Constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DorvoRix;
using Evrofen.Localization;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizeText", Path = "Localization", Tooltip = "Localize Unity GUI Text", Color = "#64A3FBFF")]
    public class LocalizeTextElement : VSObjectAbstract<Text>, System.IDisposable
    {
        public OUTPUT_POINT Changed = new OUTPUT_POINT();

        [ViewInDiagram]
        public LocalizedResourceDefinition LocalizationParameter = new LocalizedResourceDefinition(LocalizationResourceType.Text);

        public override void Constructor()
        {
            LocalizationParameter.SubsribeToChanged(OnLocalizeValueChanged);
        }

        void OnLocalizeValueChanged(object newValue)
        {
            DoActionAfterValidation(() =>
            {
                KeyValuePair<string, Font> new_text = (KeyValuePair<string, Font>)newValue;

                unityObject.text = new_text.Key;
                // A null font leaves the Text's current font in place, so only the string changes.
                if (new_text.Value != null)
                {
                    unityObject.font = new_text.Value;
                }
                Changed.Execute();
            });
        }

        public void Dispose()
        {
            LocalizationParameter.Unsubscribe();
        }
    }
}
