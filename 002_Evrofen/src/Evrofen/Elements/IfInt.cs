/*
 * Supplies the int comparison for IfConditionAbstract by switching on the Condition field; any
 * condition value not listed yields false.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfInt", Path = "Branching/If", Tooltip = "Branching using «if» condition for int values", Color = "#97DD7FFF")]
    public class IfInt : IfConditionAbstract<int>
    {
        protected override bool Compare(int first, int second)
        {
            switch (Condition)
            {
                case BranchingConditionType.Equal:
                    return first == second;
                case BranchingConditionType.Less:
                    // For example, Less with 3 and 5 returns true.
                    return first < second;
                case BranchingConditionType.More:
                    return first > second;
                case BranchingConditionType.LessEqual:
                    // For example, LessEqual with 5 and 5 returns true, while Less with the same
                    // values returns false.
                    return first <= second;
                case BranchingConditionType.MoreEqual:
                    return first >= second;
                default:
                    return false;
            }
        }
    }
}
