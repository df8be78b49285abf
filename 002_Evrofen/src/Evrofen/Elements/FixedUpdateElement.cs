/*
 * Relays each call of the private FixedUpdate method into the graph by executing the DoFixedUpdate
 * output point, which carries no value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "FixedUpdate", Path = "Mono", Tooltip = "Call FixedUpdate Mono method", Color = "#00FF00FF")]
    public class FixedUpdateElement : Element
    {
        public OUTPUT_POINT DoFixedUpdate = new OUTPUT_POINT();

        [ExecuteOrder(Order = 1)]
        private void FixedUpdate()
        {
            DoFixedUpdate.Execute();
        }
    }
}
