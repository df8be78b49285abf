/*
 * Supplies the float comparison for IfConditionAbstract by switching on the Condition field; any
 * condition value not listed yields false.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfFloat", Path = "Branching/If", Tooltip = "Branching using «if» condition for float values", Color = "#97DD7FFF")]
    public class IfFloat : IfConditionAbstract<float>
    {
        protected override bool Compare(float first, float second)
        {
            switch (Condition)
            {
                case BranchingConditionType.Equal:
                    return first == second;
                case BranchingConditionType.Less:
                    // For example, Less with 1.5 and 2 returns true.
                    return first < second;
                case BranchingConditionType.More:
                    return first > second;
                case BranchingConditionType.LessEqual:
                    return first <= second;
                case BranchingConditionType.MoreEqual:
                    // For example, MoreEqual with 2 and 2 returns true, while More with the same
                    // values returns false.
                    return first >= second;
                default:
                    return false;
            }
        }
    }
}
