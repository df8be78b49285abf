/*
 * Returns the reciprocal 1/value as a float: 4 gives 0.25, and 0 gives positive infinity rather
 * than throwing.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathReverseFraction", Path = "Math/Simple", Tooltip = "Reverse fraction for the input value", Color = "#FFEB04FF")]
    public class MathReverseFraction : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => 1 / value;
    }
}
