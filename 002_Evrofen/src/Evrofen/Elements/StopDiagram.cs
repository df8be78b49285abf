using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using Random = System.Random;
using Object = System.Object;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "StopDiagram", Path = "Diagram/Utils", Tooltip = "Stop a diagram instance", Color = "#00B5FFFF")]
    public class StopDiagram : Element
    {
        public INPUT_POINT<string> InstanceId = new INPUT_POINT<string>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            InstanceId.Handler = InstanceIdHandler;
        }

        /// <summary>
        /// Forwards the instance id unchanged to the DiagramController singleton, which does the
        /// stopping; no check on the id is made here. Complete fires after the stop.
        /// </summary>
        private void InstanceIdHandler(string value)
        {
            MonoBehaviourSingleton<DiagramController>.Instance.StopDiagramInstance(value);
            Complete.Execute();
        }
    }
    
}
