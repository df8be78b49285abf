/*
 * Keeps a UI RawImage's texture matching a localized Texture. Each change pushed by the
 * localization parameter is set on unityObject and followed by Changed, both inside the base
 * class's DoActionAfterValidation; Dispose drops the subscription made in Constructor.
 */
using UnityEngine.UI;
using UnityEngine;
using DorvoRix;
using Evrofen.Localization;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizeRawImage", Path = "Localization", Tooltip = "Localize Unity GUI RawImage", Color = "#64A3FBFF")]
    public class LocalizeRawImageElement : VSObjectAbstract<RawImage>, System.IDisposable
    {
        public OUTPUT_POINT Changed = new OUTPUT_POINT();

        [ViewInDiagram]
        public LocalizedResourceDefinition LocalizationParameter = new LocalizedResourceDefinition(LocalizationResourceType.Texture);

        public override void Constructor()
        {
            LocalizationParameter.SubsribeToChanged(OnLocalizeValueChanged);
        }

        void OnLocalizeValueChanged(object newValue)
        {
            // Changed fires only from inside this action, after the texture is assigned.
            DoActionAfterValidation(() =>
            {
                Texture new_sprite = (Texture)newValue;
                unityObject.texture = new_sprite;
                Changed.Execute();
            });
        }

        public void Dispose()
        {
            LocalizationParameter.Unsubscribe();
        }
    }
}
