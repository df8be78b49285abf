/*
 * Raises a GoToDiagramEvent from either input, carrying the ids of the selected DiagramId and the
 * input value, or null for Empty; ComeFromDiagram elements with matching ids receive it.
 */
using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "GoToDiagram", Path = "Diagram/Utils", Tooltip = "Go to selected diagram", Color = "#00B5FFFF")]
    public class GoToDiagram : Element
    {
        [ViewInDiagram] 
        public DiagramEventDefinition DiagramId;
        
        public INPUT_POINT<object> Data = new INPUT_POINT<object>();
        public INPUT_POINT Empty = new INPUT_POINT();

        public override void Constructor()
        {
            Data.Handler = DataHandler;
            Empty.Handler = EmptyHandler;
        }

        private void DataHandler(object data)
        {
            // ToId is passed first because the GoToDiagramEvent constructor takes the target id
            // before the source id.
            GlobalEvent.BaseEvent<GoToDiagramEvent>.Call(new GoToDiagramEvent(DiagramId.ToId, DiagramId.FromId, data));
        }
        
        private void EmptyHandler()
        {
            GlobalEvent.BaseEvent<GoToDiagramEvent>.Call(new GoToDiagramEvent(DiagramId.ToId, DiagramId.FromId, null));
        }
    }
}
