/*
 * Lets the diagram force a GridLayoutGroup to refresh: the UpdateGrid input runs
 * UpdateGridHandler, which switches the component off and back on inside DoActionAfterValidation.
 */
using DorvoRix;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "GridLayoutGroup",
        Path = "GUI",
        Tooltip = "Unity GUI grid layout group",
        Color = "#A7DB2FFF")]
    public class GridLayoutGroupElement : VSObjectAbstract<GridLayoutGroup>
    {
        public INPUT_POINT UpdateGrid = new INPUT_POINT();

        public GridLayoutGroupElement()
        {
        }

        public override void Constructor()
        {
            UpdateGrid.Handler = UpdateGridHandler;
        }

        private void UpdateGridHandler()
        {
            DoActionAfterValidation(() =>
            {
                // Off then on, in that order, so the component always ends enabled.
                unityObject.enabled = false;
                unityObject.enabled = true;
            });
        }
    }
}
