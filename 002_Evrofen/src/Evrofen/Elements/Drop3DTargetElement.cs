/*
 * Counts a point as inside the drop area when it lies within the collider's axis-aligned world
 * bounds, so the empty corners of that box also count. The result stays false unless the validated
 * action runs.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент 3D области, в которую можно уронить объект
    /// </summary>
    [ElementDefinition(Name = "DropTarget3D", Path = "GamePlay/Mechanics/DragAndDrop", Tooltip = "Drop target for the dragged 3D object", Color = "#FFEB04FF")]
    public class Drop3DTargetElement : DropTargetAbstract<Collider>
    {
        public override bool DropAreaContainsPoint(Vector3 point)
        {
            bool returnedValue = false;
            DoActionAfterValidation(() =>
            {
                returnedValue = cacheComponent.bounds.Contains(point);
            });
            return returnedValue;
        }
    }
}
