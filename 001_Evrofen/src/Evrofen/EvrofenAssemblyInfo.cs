namespace Evrofen
{
    /// <summary>
    /// Marker that AssemblyHelper looks up by name to find the assembly holding the elements.
    /// </summary>
    public static class EvrofenAssemblyInfo
    {
    }
}
