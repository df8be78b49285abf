/*
 * ForEachLoopAbstract bound to VSObject items; the base class does the looping.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachVSSOject", Path = "Loops", Tooltip = "«Foreach» loop using array of VSObject items", Color = "#97DD7FFF")]
    public class ForEachVSObject : ForEachLoopAbstract<VSObject>
    {

    }
}
