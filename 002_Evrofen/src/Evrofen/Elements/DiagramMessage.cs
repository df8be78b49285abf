/*
 * Receives DiagramMessage events from the GlobalEvent singleton, subscribing in Constructor and
 * unsubscribing in Dispose, and defines that event as an integer id plus an optional object
 * payload.
 */
using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ReceiveMessage", Path = "Diagram/Messages", Tooltip = "Receive specific message", Color = "#FF9900FF")]
    public class ReceiveMessageElement : Element, IDisposable
    {
        [ViewInDiagram] 
        public DiagramMessageDefinition Message;
        
        public OUTPUT_POINT<object> DataMessage = new OUTPUT_POINT<object>();
        public OUTPUT_POINT EmptyMessage = new OUTPUT_POINT();

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }
        
        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
        
        [GlobalEvent.HandlerEvent]
        void OnDiagramMessage(DiagramMessage ev)
        {
            // Matches on Id alone: a message sent with Id 5 reaches every subscribed receiver
            // whose Message.Id is 5. A null payload goes to EmptyMessage, so null sent through a
            // data input arrives as empty.
            if (ev.MessageId == Message.Id)
            {
                if (ev.Data != null)
                {
                    DataMessage.Execute(ev.Data);
                }
                else
                {
                    EmptyMessage.Execute();
                }
            }
        }
    }

    public class DiagramMessage : GlobalEvent.BaseEvent<DiagramMessage>
    {
        public int MessageId { get; private set; }
        public object Data { get; private set; }

        public DiagramMessage(int messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }
    }
}
