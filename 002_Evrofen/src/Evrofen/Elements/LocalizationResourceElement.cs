/*
 * Turns a localization tag's resource into graph outputs, both on demand through Get and whenever
 * the tag reports a new value. Text resources come as a KeyValuePair<string, Font>, and only the
 * string is emitted on StringValueChanged. Sprite, Texture and AudioClip resources are wrapped in
 * a VSObject and emitted on VSObjectValueChanged. Constructor subscribes to the tag and Dispose
 * unsubscribes. GetOutputPoints exposes a single point named ResourceValue matching the resource
 * type.
 */
using UnityEngine;
using DorvoRix;
using Evrofen.Localization;
using System.Collections.Generic;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizationResource", Path = "Localization", Tooltip = "Return the value of a localization resource when the language is changed", Color = "#64A3FBFF")]
    public class LocalizationResourceElement : Element, IOutputPointParse, System.IDisposable
    {
        public INPUT_POINT Get = new INPUT_POINT();
        public OUTPUT_POINT<string> StringValueChanged = new OUTPUT_POINT<string>();
        public OUTPUT_POINT<VSObject> VSObjectValueChanged = new OUTPUT_POINT<VSObject>();

        [ViewInDiagram]
        public LocalizationTagDefinition LocalizationTag;

        public override void Constructor()
        {
            Get.Handler = GetHandler;
            // Subscription starts here and is released only in Dispose, so each constructed
            // element should be disposed when it goes away.
            LocalizationTag.SubsribeToChanged(OnResourceValueChanged);
        }

        void GetHandler()
        {
            switch (LocalizationTag.ResourceType)
            {
                case LocalizationResourceType.Text:
                    // The explicit cast unboxes the stored pair, so a text resource of any other
                    // type throws rather than emitting; the font part is dropped.
                    KeyValuePair<string, Font> resource_object = (KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag(LocalizationTag.Tag);
                    StringValueChanged.Execute(resource_object.Key);
                    break;
                case LocalizationResourceType.Sprite:
                    // With as, a resource of another type becomes null, and a VSObject wrapping
                    // null is still emitted.
                    Sprite resource_sprite = GameLocalization.Instance.GetResourceByTag(LocalizationTag.Tag) as Sprite;
                    VSObjectValueChanged.Execute(new VSObject(resource_sprite));
                    break;
                case LocalizationResourceType.Texture:
                    Texture resource_texture = GameLocalization.Instance.GetResourceByTag(LocalizationTag.Tag) as Texture;
                    VSObjectValueChanged.Execute(new VSObject(resource_texture));
                    break;
                case LocalizationResourceType.AudioClip:
                    AudioClip resource_audio = GameLocalization.Instance.GetResourceByTag(LocalizationTag.Tag) as AudioClip;
                    VSObjectValueChanged.Execute(new VSObject(resource_audio));
                    break;
            }
        }

        /// <summary>
        /// Same mapping as GetHandler, but for the value pushed by the tag; here every branch casts
        /// directly, so a value of the wrong type throws instead of becoming null.
        /// </summary>
        void OnResourceValueChanged(object newValue)
        {
            switch (LocalizationTag.ResourceType)
            {
                case LocalizationResourceType.Text:
                    KeyValuePair<string, Font> resource_object = (KeyValuePair<string, Font>)newValue;
                    StringValueChanged.Execute(resource_object.Key);
                    break;
                case LocalizationResourceType.Sprite:
                    VSObjectValueChanged.Execute(new VSObject((Sprite)newValue));
                    break;
                case LocalizationResourceType.Texture:
                    VSObjectValueChanged.Execute(new VSObject((Texture)newValue));
                    break;
                case LocalizationResourceType.AudioClip:
                    VSObjectValueChanged.Execute(new VSObject((AudioClip)newValue));
                    break;
            }
        }

        public void Dispose()
        {
            LocalizationTag.Unsubscribe();
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // No output point is exposed until the tag has a non-empty data asset GUID; any
            // resource type outside the four cases also leaves the dictionary empty.
            if (LocalizationTag.LocalizationDataAssetGUID.Length > 0)
            {
                switch (LocalizationTag.ResourceType)
                {
                    case LocalizationResourceType.Text:
                        dictionary.Add("ResourceValue", StringValueChanged);
                        break;
                    case LocalizationResourceType.Sprite:
                        dictionary.Add("ResourceValue", VSObjectValueChanged);
                        break;
                    case LocalizationResourceType.Texture:
                        dictionary.Add("ResourceValue", VSObjectValueChanged);
                        break;
                    case LocalizationResourceType.AudioClip:
                        dictionary.Add("ResourceValue", VSObjectValueChanged);
                        break;
                }
            }
            return dictionary;
        }
    }
}
