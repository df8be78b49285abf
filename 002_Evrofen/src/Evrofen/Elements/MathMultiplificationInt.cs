/*
 * Multiplies InternalOperand by each int in turn and returns InternalOperand for an empty list.
 * Example: 2 with 3 and 4 gives 24; products beyond int range wrap in an unchecked context.
 */
using DorvoRix;
using System.Collections.Generic;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathMultiplificationInt", Path = "Math/Simple", Tooltip = "Multiply external and internal operands of int type", Color = "#FFEB04FF")]
    public class MathMultiplificationInt : MathMultiplyOperationAbstract<int>
    {
        protected override int Operation(List<int> values)
        {
            int result = InternalOperand;
            foreach (var v in values) result *= v;
            return result;
        }
    }
}
