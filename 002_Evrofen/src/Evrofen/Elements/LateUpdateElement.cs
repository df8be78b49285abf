/*
 * Relays each call of the private LateUpdate method into the graph by executing the DoLateUpdate
 * output point, which carries no value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LateUpdate", Path = "Mono", Tooltip = "Call LateUpdate Mono method", Color = "#00FF00FF")]
    public class LateUpdateElement : Element
    {
        public OUTPUT_POINT DoLateUpdate = new OUTPUT_POINT();

        [ExecuteOrder(Order = 1)]
        private void LateUpdate()
        {
            DoLateUpdate.Execute();
        }
    }
}
