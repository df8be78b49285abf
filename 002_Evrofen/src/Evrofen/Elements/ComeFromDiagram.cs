/*
 * Receives GoToDiagramEvent through the GlobalEvent singleton: Constructor subscribes, Dispose
 * unsubscribes, and OnGoToDiagramEvent fires Data with the payload or Empty when there is none. A
 * receiver matches a sender whose definition has the ids swapped: GoToDiagram with ToId "B" and
 * FromId "A" raises To "B", From "A", which is caught here when DiagramId.FromId is "B" and ToId
 * is "A".
 */
using System;
using System.Linq;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ComeFromDiagram", Path = "Diagram/Utils", Tooltip = "Receive an event from another diagram", Color = "#00B5FFFF")]
    public class ComeFromDiagram : Element, IDisposable
    {
        [ViewInDiagram] 
        public DiagramEventDefinition DiagramId;
        
        public OUTPUT_POINT<object> Data = new OUTPUT_POINT<object>();
        public OUTPUT_POINT Empty = new OUTPUT_POINT();

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }
        
        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
        
        [GlobalEvent.HandlerEvent]
        void OnGoToDiagramEvent(GoToDiagramEvent ev)
        {
            // Ordinal, case-sensitive match of the event's ToDiagramId against DiagramId.FromId and
            // of its FromDiagramId against DiagramId.ToId; String.Compare returns 0 when both are null.
            if (String.Compare(ev.ToDiagramId, DiagramId.FromId, StringComparison.Ordinal) == 0 && String.Compare(ev.FromDiagramId, DiagramId.ToId,StringComparison.Ordinal) == 0)
            {
                // A null payload goes to Empty, so null passed in as data still arrives as Empty.
                if (ev.Data == null)
                {
                    Empty.Execute();
                }
                else
                {
                    Data.Execute(ev.Data);
                }
            }
        }
    }

    public class GoToDiagramEvent : GlobalEvent.BaseEvent<GoToDiagramEvent>
    {
        public string FromDiagramId { get; private set; }
        public string ToDiagramId { get; private set; }
        public object Data { get; private set; }

        /// <summary>
        /// Takes the target id first and the source id second, the reverse of the property order
        /// above.
        /// </summary>
        public GoToDiagramEvent(string toDiagramId, string fromDiagramId, object data)
        {
            FromDiagramId = fromDiagramId;
            ToDiagramId = toDiagramId;
            Data = data;
        }
    }
}
