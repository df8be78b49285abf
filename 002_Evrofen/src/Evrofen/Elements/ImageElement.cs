/*
 * Drives a Unity Image from the diagram: SetColor, SetSprite and SetFillAmount write the matching
 * property and then fire Complete, all inside DoActionAfterValidation. Localize, a sprite-typed
 * localized resource, pushes new sprites into OnLocalizeValueChanged, which swaps the sprite
 * without firing Complete. Constructor binds the three inputs and subscribes to Localize.
 */
using Evrofen.Localization;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Image",
        Path = "GUI",
        Tooltip = "Unity GUI image",
        Color = "#A7DB2FFF")]
    public class ImageElement : VSObjectAbstract<Image>
    {
        public INPUT_POINT<Color> SetColor = new INPUT_POINT<Color>();
        public INPUT_POINT<VSObject> SetSprite = new INPUT_POINT<VSObject>();
        public INPUT_POINT<float> SetFillAmount = new INPUT_POINT<float>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public LocalizedResourceDefinition Localize = new LocalizedResourceDefinition(LocalizationResourceType.Sprite);

        public ImageElement() { }

        public override void Constructor()
        {
            SetColor.Handler = SetColorHandler;
            SetSprite.Handler = SetSpriteHandler;
            SetFillAmount.Handler = SetFillAmountHandler;

            Localize.SubsribeToChanged(OnLocalizeValueChanged);
        }

        private void SetColorHandler(Color color)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.color = color;
                Complete.Execute();
            });
        }

        private void SetSpriteHandler(VSObject value)
        {
            DoActionAfterValidation(() =>
            {
                // The sprite is unwrapped from the VSObject with Get<Sprite>, so the incoming
                // value must not be null.
                unityObject.sprite = value.Get<Sprite>();
                Complete.Execute();
            });
        }

        private void SetFillAmountHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.fillAmount = value;
                Complete.Execute();
            });
        }

        private void OnLocalizeValueChanged(object newValue)
        {
            DoActionAfterValidation(() =>
            {
                // Direct cast, so the localized value must be a Sprite or null; any other type
                // throws here.
                Sprite sprite = (Sprite)newValue;
                unityObject.sprite = sprite;
            });
        }
    }
}
