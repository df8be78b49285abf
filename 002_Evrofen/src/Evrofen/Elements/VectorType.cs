/*
 * Chooses whether a vector element works on two, three or four components.
 */
namespace Evrofen.Elements
{
    public enum VectorType
    {
        _Vector2,
        _Vector3,
        _Vector4,
    }
}
