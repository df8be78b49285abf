/*
 * Outputs the logical negation of each incoming bool, so true becomes false and false becomes
 * true.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathReverseBool", Path = "Math/Simple", Tooltip = "Reverse of the input value of boolean type", Color = "#FFEB04FF")]
    public class MathReverseBool : MathSingleOperationAbstract<bool>
    {
        protected override bool Operation(bool value) => !value;
    }
}
