/*
 * ForEachLoopAbstract bound to string items; the base class does the looping.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachString", Path = "Loops", Tooltip = "«Foreach» loop using array of string items", Color = "#97DD7FFF")]
    public class ForEachString : ForEachLoopAbstract<string>
    {

    }
}
