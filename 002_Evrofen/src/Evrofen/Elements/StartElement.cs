/*
 * Relays each call of the private Start method into the graph by executing the DoStart output
 * point, which carries no value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "Start", Path = "Mono", Tooltip = "Call Start Mono method", Color = "#00FF00FF")]
    public class StartElement : Element
    {
        public OUTPUT_POINT DoStart = new OUTPUT_POINT();

        [ExecuteOrder(Order = 1)]
        private void Start()
        {
            DoStart.Execute();
        }
    }
}
