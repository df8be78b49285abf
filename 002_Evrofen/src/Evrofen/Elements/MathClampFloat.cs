/*
 * Limits a float to the inherited min and max through Mathf.Clamp: with min 0 and max 10, 12 gives
 * 10 and -3 gives 0.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathClampFloat", Path = "Math/Simple", Tooltip = "Clamp a float value between min and max", Color = "#FFEB04FF")]
    public class MathClampFloat : MathMinMaxAbstract<float>
    {
        protected override float Operation(float value) => Mathf.Clamp(value, min, max);
    }
}
