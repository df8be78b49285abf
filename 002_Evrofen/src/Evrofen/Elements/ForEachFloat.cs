/*
 * ForEachLoopAbstract bound to float items; the base class does all the looping.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachFloat", Path = "Loops", Tooltip = "«Foreach» loop using array of float items", Color = "#97DD7FFF")]
    public class ForEachFloat : ForEachLoopAbstract<float>
    {

    }
}
