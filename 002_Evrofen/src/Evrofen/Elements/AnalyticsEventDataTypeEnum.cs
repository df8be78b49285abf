namespace Evrofen.Elements
{
    /// <summary>
    /// The type of one custom analytics event parameter, which sets the type of its input point.
    /// </summary>
    public enum AnalyticsEventDataTypeEnum
    {
        Bool,
        Int,
        Float,
        String,
    }
}
