using UnityEngine;

using Evrofen;

namespace Evrofen.Localization
{
    /// <summary>
    /// The kind of asset a localisation entry resolves to.
    /// </summary>
    public enum LocalizationResourceType
    {
        Text,
        Image,
        Texture,
        Audio,
        Sprite = Image,
    }
}
