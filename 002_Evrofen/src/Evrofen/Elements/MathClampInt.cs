/*
 * Clamps ints through the int overload of Mathf.Clamp, so no rounding happens: with min 1 and max
 * 5, 9 gives 5.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathClampInt", Path = "Math/Simple", Tooltip = "Clamp a int value between min and max", Color = "#FFEB04FF")]
    public class MathClampInt : MathMinMaxAbstract<int>
    {
        protected override int Operation(int value) => Mathf.Clamp(value, min, max);
    }
}
