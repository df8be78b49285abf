/*
 * Branches a diagram on a bool: each value arriving at ValueToBeChecked, whose handler Constructor
 * sets, fires True when the value is true and False otherwise, so exactly one output fires per
 * value.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfBool", Path = "Branching/If", Tooltip = "Branching using «if» condition for bool values", Color = "#97DD7FFF")]
    public class IfBool : Element
    {
        public INPUT_POINT<bool> ValueToBeChecked = new INPUT_POINT<bool>();

        public OUTPUT_POINT True = new OUTPUT_POINT();
        public OUTPUT_POINT False = new OUTPUT_POINT();

        public override void Constructor()
        {
            ValueToBeChecked.Handler = ValueToBeCheckedHandler;
        }
        
        private void ValueToBeCheckedHandler(bool value)
        {
            if (value)
            {
                True.Execute();
            }
            else
            {
                False.Execute();
            }
        }
    }
}
