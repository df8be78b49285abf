namespace Evrofen.Elements
{
    /// <summary>
    /// What WWWElement makes of the downloaded data, and so which output it fires.
    /// </summary>
    public enum WWWDataType
    {
        Bundle,
        Text,
        Texture,
        AudioClip,
    }
}
