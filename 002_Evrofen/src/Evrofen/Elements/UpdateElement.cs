/*
 * Relays each call of the private Update method into the graph by executing the DoUpdate output
 * point, which carries no value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "Update", Path = "Mono", Tooltip = "Call Update Mono method", Color = "#00FF00FF")]
    public class UpdateElement : Element
    {
        public OUTPUT_POINT DoUpdate = new OUTPUT_POINT();

        [ExecuteOrder(Order = 1)]
        private void Update()
        {
            DoUpdate.Execute();
        }
    }
}
