/*
 * ForEachLoopAbstract bound to Vector3 items, registered under Loops; the base class does the
 * looping.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachVector3", Path = "Loops", Tooltip = "«Foreach» loop using array of Vector3 items", Color = "#97DD7FFF")]
    public class ForEachVector3 : ForEachLoopAbstract<Vector3>
    {

    }
}
