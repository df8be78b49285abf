/*
 * Supplies RandomRangeAbstract with a float draw; Unity's float Random.Range returns a value from
 * min to max, both ends inclusive.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "RandomRangeFloat", Path = "Math/Random", Tooltip = "Return random float value between min and max", Color = "#FFEB04FF")]
    public class RandomRangeFloat : RandomRangeAbstract<float>
    {
        protected override float RandomOperation(float min, float max)
        {
            return Random.Range(min, max);
        }
    }
}
