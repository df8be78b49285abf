/*
 * ForEachLoopAbstract bound to Color items, registered under Loops; the base class does the
 * looping.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachColor", Path = "Loops", Tooltip = "«Foreach» loop using array of Color items", Color = "#97DD7FFF")]
    public class ForEachColor : ForEachLoopAbstract<Color>
    {

    }
}
