/*
 * Negates a float: 2.5 gives -2.5, and 0 gives -0, which compares equal to 0.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathReverseSignFloat", Path = "Math/Simple", Tooltip = "Reverse the sign of the input value of float type", Color = "#FFEB04FF")]
    public class MathReverseSignFloat : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => -value;
    }
}
