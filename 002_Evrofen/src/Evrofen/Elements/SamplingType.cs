/*
 * Sequence reads in order, Random picks any index each step, Shuffle reads in a drawn order.
 */
namespace Evrofen.Elements
{
    public enum SamplingType
    {
        Sequence,
        Random,
        Shuffle,
    }
}
