/*
 * Supplies RandomRangeAbstract with an int draw; Unity's int Random.Range excludes max, so min 1
 * and max 6 yield 1 to 5.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "RandomRangeInt", Path = "Math/Random", Tooltip = "Return random int value between min and max", Color = "#FFEB04FF")]
    public class RandomRangeInt : RandomRangeAbstract<int>
    {
        protected override int RandomOperation(int min, int max)
        {
            return Random.Range(min, max);
        }
    }
}
