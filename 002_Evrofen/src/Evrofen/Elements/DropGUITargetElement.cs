/*
 * Tests a screen point against the bound RectTransform with RectangleContainsScreenPoint. No
 * camera is passed, which fits a screen-space overlay canvas. The result stays false unless the
 * validated action runs.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент области Unity GUI, в которую можно уронить объект
    /// </summary>
    [ElementDefinition(Name = "DropTargetUnityGUI", Path = "GamePlay/Mechanics/DragAndDrop", Tooltip = "Drop target for the dragged Unity GUI object", Color = "#FFEB04FF")]
    public class DropGUITargetElement : DropTargetAbstract<RectTransform>
    {
        public override bool DropAreaContainsPoint(Vector3 point)
        {
            bool returnedValue = false;
            DoActionAfterValidation(() =>
            {
                returnedValue = RectTransformUtility.RectangleContainsScreenPoint(cacheComponent, point);
            });
            return returnedValue;
        }
    }
}
