/*
 * Reports whether a point lies inside the bound Collider2D, using OverlapPoint. The result stays
 * false unless the validated action runs.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент 2D области, в которую можно уронить объект
    /// </summary>
    [ElementDefinition(Name = "DropTarget2D", Path = "GamePlay/Mechanics/DragAndDrop", Tooltip = "Drop target for the dragged 2D object", Color = "#FFEB04FF")]
    public class Drop2DTargetElement : DropTargetAbstract<Collider2D>
    {
        public override bool DropAreaContainsPoint(Vector3 point)
        {
            bool returnValue = false;
            DoActionAfterValidation(() =>
            {
                returnValue = cacheComponent.OverlapPoint(point);
            });
            return returnValue;
        }
    }
}
