/*
 * Multiplies the inherited InternalOperand by every float in the list. An empty list returns
 * InternalOperand, and an InternalOperand of 0 makes every result 0. Example: 2 with 3 and 0.5
 * gives 3.
 */
using DorvoRix;
using System.Collections.Generic;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathMultiplificationFloat", Path = "Math/Simple", Tooltip = "Multiply external and internal operands of float type", Color = "#FFEB04FF")]
    public class MathMultiplificationFloat : MathMultiplyOperationAbstract<float>
    {
        protected override float Operation(List<float> values)
        {
            float result = InternalOperand;
            foreach (var v in values) result *= v;
            return result;
        }
    }
}
