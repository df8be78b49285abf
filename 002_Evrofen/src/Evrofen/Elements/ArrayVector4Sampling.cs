/*
 * Registers a Vector4 variant of the array sampling element; the empty class inherits all
 * behaviour from ArraySamplingAbstract<Vector4>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "ArrayVector4Sampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from Vector4 array", Color = "#FFEB04FF")]
    public class ArrayVector4Sampling : ArraySamplingAbstract<Vector4> { }
}
