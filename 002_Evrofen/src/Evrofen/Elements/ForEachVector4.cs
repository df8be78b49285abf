/*
 * ForEachLoopAbstract bound to Vector4 items, registered under Loops; the base class does the
 * looping.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachVector4", Path = "Loops", Tooltip = "«Foreach» loop using array of Vector4 items", Color = "#97DD7FFF")]
    public class ForEachVector4 : ForEachLoopAbstract<Vector4>
    {

    }
}
