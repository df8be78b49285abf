/*
 * Serializable localization data: a LocalizationData asset lists languages and tag declarations,
 * and each language holds resources. Each resource carries a tag plus one field per resource type,
 * and GameLocalization reads only the field matching the tag's declared type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Localization
{
    [Serializable]
    public class LanguageData
    {
        public string Name = "Language";
        public List<LocalizationResource> Resources;
    }

    [Serializable]
    public class LocalizationResource
    {
        public string Tag;
        public string StringData;
        public Font FontData;
        public Sprite SpriteData;
        public Texture TextureData;
        public AudioClip AudioData;
    }

    [Serializable]
    public class LocalizationTagParameter
    {
        public string Name;
        public LocalizationResourceType ResourceType;
    }

    public class LocalizationData : ScriptableObject
    {
        public List<LanguageData> Languages;
        public List<LocalizationTagParameter> Tags;
    }
}
