/*
 * Keeps a SpriteRenderer's sprite matching a localized Sprite. Each change pushed by the
 * localization parameter is set on unityObject and followed by Changed, both inside the base
 * class's DoActionAfterValidation; Dispose drops the subscription made in Constructor.
 */
using UnityEngine.UI;
using UnityEngine;
using DorvoRix;
using Evrofen.Localization;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizeSprite", Path = "Localization", Tooltip = "Localize Sprite", Color = "#64A3FBFF")]
    public class LocalizeSpriteElement : VSObjectAbstract<SpriteRenderer>, System.IDisposable
    {
        public OUTPUT_POINT Changed = new OUTPUT_POINT();

        [ViewInDiagram]
        public LocalizedResourceDefinition LocalizationParameter = new LocalizedResourceDefinition(LocalizationResourceType.Sprite);

        public override void Constructor()
        {
            LocalizationParameter.SubsribeToChanged(OnLocalizeValueChanged);
        }

        void OnLocalizeValueChanged(object newValue)
        {
            // Changed fires only from inside this action, after the sprite is assigned.
            DoActionAfterValidation(() =>
            {
                Sprite new_sprite = (Sprite)newValue;
                unityObject.sprite = new_sprite;
                Changed.Execute();
            });
        }

        public void Dispose()
        {
            LocalizationParameter.Unsubscribe();
        }
    }
}
