namespace Evrofen.Elements
{
    /// <summary>
    /// How a force is applied: at the centre of mass, at a position, or in the body's local space.
    /// </summary>
    public enum PhysicForceType
    {
        Force,
        ForceAtPos,
        RelativeForce,
    }
}
