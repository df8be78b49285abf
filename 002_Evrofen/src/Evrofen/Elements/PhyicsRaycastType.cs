namespace Evrofen.Elements
{
    /// <summary>
    /// Whether a cast starts from a Ray input or from a source point and a direction.
    /// </summary>
    public enum PhyicsRaycastType
    {
        ByRay,
        ByDirection,
    }
}
