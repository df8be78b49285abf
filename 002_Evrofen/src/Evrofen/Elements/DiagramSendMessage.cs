/*
 * Raises a DiagramMessage through GlobalEvent from either of two inputs; Constructor binds
 * DataMessage to send the incoming value and EmptyMessage to send no payload.
 */
using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SendMessage", Path = "Diagram/Messages", Tooltip = "Send specific message", Color = "#FF9900FF")]
    public class SendMessageElement : Element
    {
        [ViewInDiagram] 
        public DiagramMessageDefinition Message;

        public INPUT_POINT<object> DataMessage = new INPUT_POINT<object>();
        public INPUT_POINT EmptyMessage = new INPUT_POINT();

        public override void Constructor()
        {
            DataMessage.Handler = DataMessageHandler;
            EmptyMessage.Handler = EmptyMessageHandler;
        }

        /// <summary>
        /// Both inputs raise a DiagramMessage with the selected definition's Id; ReceiveMessage
        /// elements with that Id pick it up.
        /// </summary>
        private void DataMessageHandler(object data)
        {
            GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(Message.Id, data));
        }

        private void EmptyMessageHandler()
        {
            // With a null payload, ReceiveMessage elements fire EmptyMessage rather than
            // DataMessage.
            GlobalEvent.BaseEvent<DiagramMessage>.Call(new DiagramMessage(Message.Id, null));
        }
    }
}
