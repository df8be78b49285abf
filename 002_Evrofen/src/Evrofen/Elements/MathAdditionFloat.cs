/*
 * Adds every externally supplied float to the inherited InternalOperand and returns the sum, so an
 * empty list returns InternalOperand itself. Example: InternalOperand 2 with 1.5 and 3 gives 6.5.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathAdditionFloat", Path = "Math/Simple", Tooltip = "Add external and internal operands of float type", Color = "#FFEB04FF")]
    public class MathAdditionFloat : MathMultiplyOperationAbstract<float>
    {
        protected override float Operation(List<float> values)
        {
            float result = InternalOperand;
            foreach (var v in values) result += v;
            return result;
        }
    }
}
