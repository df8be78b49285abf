/*
 * Registers a VSObject variant of the array sampling element, with all behaviour inherited from
 * ArraySamplingAbstract<VSObject>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "ArrayVSObjectSampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from VSObject array", Color = "#FFEB04FF")]
    public class ArrayVSObjectSampling : ArraySamplingAbstract<VSObject> { }
}
