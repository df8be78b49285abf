/*
 * Rounds down toward negative infinity with Mathf.Floor and keeps the result a float: 2.7 gives 2
 * and -1.2 gives -2.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathFloor", Path = "Math/Simple", Tooltip = "Round the input value to the minimal nearest integer", Color = "#FFEB04FF")]
    public class MathFloor : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => Mathf.Floor(value);
    }
}
