/*
 * Swaps a texture on a GameObject's material when the localized Texture changes. Inside the base
 * class's DoActionAfterValidation, the new texture is set on material MaterialIndex of the
 * object's Renderer under the shader property TextureShaderName, then Changed fires. Dispose drops
 * the subscription.
 */
using UnityEngine;
using DorvoRix;
using Evrofen.Localization;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizeTexture", Path = "Localization", Tooltip = "Localize GameObject texture", Color = "#64A3FBFF")]
    public class LocalizeTextureElement : VSObjectAbstract<GameObject>, System.IDisposable
    {
        public string TextureShaderName;
        public int MaterialIndex;

        public OUTPUT_POINT Changed = new OUTPUT_POINT();

        [ViewInDiagram]
        public LocalizedResourceDefinition LocalizationParameter = new LocalizedResourceDefinition(LocalizationResourceType.Texture);

        public override void Constructor()
        {
            LocalizationParameter.SubsribeToChanged(OnLocalizeValueChanged);
        }

        void OnLocalizeValueChanged(object newValue)
        {
            DoActionAfterValidation(() =>
            {
                Texture new_sprite = (Texture)newValue;
                Renderer obj_renderer = unityObject.GetComponent<Renderer>();

                // Reading Renderer.materials gives this renderer its own material instances, so
                // other objects sharing the material keep their texture.
                obj_renderer.materials[MaterialIndex].SetTexture(TextureShaderName, new_sprite);

                Changed.Execute();
            });
        }

        public void Dispose()
        {
            LocalizationParameter.Unsubscribe();
        }
    }
}
