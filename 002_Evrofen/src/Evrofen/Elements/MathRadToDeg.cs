/*
 * Multiplies radians by a constant to get degrees; for example about 3.14159 gives 180, and 1
 * gives about 57.3.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathRadToDeg", Path = "Math/Simple",  Tooltip = "Сonvert the input value in radians to degrees", Color = "#FFEB04FF")]
    public class MathRadToDeg : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => 57.2957802f * value;
    }
}
