/*
 * ForEachLoopAbstract bound to int items; the base class does the looping.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachInt", Path = "Loops", Tooltip = "«Foreach» loop using array of int items", Color = "#97DD7FFF")]
    public class ForEachInt : ForEachLoopAbstract<int>
    {

    }
}
