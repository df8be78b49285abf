/*
 * ForEachLoopAbstract bound to Vector2 items, registered under Loops; the base class does the
 * looping.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachVector2", Path = "Loops", Tooltip = "«Foreach» loop using array of Vector2 items", Color = "#97DD7FFF")]
    public class ForEachVector2 : ForEachLoopAbstract<Vector2>
    {

    }
}
