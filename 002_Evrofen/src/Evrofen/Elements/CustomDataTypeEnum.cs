namespace Evrofen.Elements
{
    /// <summary>
    /// The kind of value a SaveLoadCustomDataDefinition stores in PlayerPrefs.
    /// </summary>
    public enum CustomDataTypeEnum
    {
        Int,
        Float,
        String,
    }
}
