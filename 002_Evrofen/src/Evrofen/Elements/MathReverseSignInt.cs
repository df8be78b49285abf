/*
 * Negates an int: 7 gives -7. int.MinValue has no positive counterpart and stays itself in an
 * unchecked context.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathReverseSignInt", Path = "Math/Simple", Tooltip = "Reverse the sign of the input value of int type", Color = "#FFEB04FF")]
    public class MathReverseSignInt : MathSingleOperationAbstract<int>
    {
        protected override int Operation(int value) => -value;
    }
}
