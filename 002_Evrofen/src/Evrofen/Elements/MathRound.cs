/*
 * Rounds to the nearest whole float with Mathf.Round, which sends halves to the even neighbour:
 * 2.5 gives 2 and 3.5 gives 4.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathRound", Path = "Math/Simple", Tooltip = "Round the input value", Color = "#FFEB04FF")]
    public class MathRound : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => Mathf.Round(value);
    }
}
