/*
 * Sums the int values onto the inherited InternalOperand, returning InternalOperand alone for an
 * empty list. Example: 5 with 2 and -3 gives 4; sums beyond int range wrap in an unchecked
 * context.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathAdditionInt", Path = "Math/Simple", Tooltip = "Add external and internal operands of int type", Color = "#FFEB04FF")]
    public class MathAdditionInt : MathMultiplyOperationAbstract<int>
    {
        protected override int Operation(System.Collections.Generic.List<int> values)
        {
            int result = InternalOperand;
            foreach (var v in values) result += v;
            return result;
        }
    }
}
