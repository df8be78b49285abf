/*
 * Drives a Unity RawImage from the diagram: SetColor and SetTexture write color or texture and
 * then fire Complete, inside DoActionAfterValidation. Localize, a texture-typed localized
 * resource, delivers new textures to OnLocalizeValueChanged, which swaps the texture without
 * firing Complete. Constructor binds both inputs and subscribes to Localize.
 */
using Evrofen.Localization;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "RawImage",
        Path = "GUI",
        Tooltip = "Unity GUI raw image",
        Color = "#A7DB2FFF")]
    public class RawImageElement : VSObjectAbstract<RawImage>
    {
        public INPUT_POINT<Color> SetColor = new INPUT_POINT<Color>();
        public INPUT_POINT<VSObject> SetTexture = new INPUT_POINT<VSObject>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public LocalizedResourceDefinition Localize = new LocalizedResourceDefinition(LocalizationResourceType.Texture);

        public RawImageElement() { }

        public override void Constructor()
        {
            SetColor.Handler = SetColorHandler;
            SetTexture.Handler = SetTextureHandler;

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

        /// <summary>
        /// Public, unlike the other handlers, so it can also be called directly; the VSObject is
        /// unwrapped with Get&lt;Texture&gt; and must not be null.
        /// </summary>
        public void SetTextureHandler(VSObject value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.texture = value.Get<Texture>();
                Complete.Execute();
            });
        }

        private void OnLocalizeValueChanged(object newValue)
        {
            DoActionAfterValidation(() =>
            {
                // Direct cast, so the localized value must be a Texture or null.
                Texture texture = (Texture)newValue;
                unityObject.texture = texture;
            });
        }
    }
}
