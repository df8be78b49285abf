/*
 * Forwards the EventSystem's begin-drag, drag and end-drag callbacks for this GameObject to
 * delegates supplied by other code, so drag behaviour can be attached without subclassing. Each
 * Register method replaces the previous handler instead of adding to it, and an event with no
 * handler is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evrofen.DragDrop
{
    public class DragSourceHelper : MonoBehaviour,
        IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Null until registered; each On* method checks for null before invoking.
        /// </summary>
        Action<PointerEventData> _beginDrag;
        Action<PointerEventData> _endDrag;
        Action<PointerEventData> _drag;

        public void RegisterBeginDragHanlder(Action<PointerEventData> handler)
        {
            _beginDrag = handler;
        }

        public void RegisterEndDragHanlder(Action<PointerEventData> handler)
        {
            _endDrag = handler;
        }
        public void RegisterDragHanlder(Action<PointerEventData> handler)
        {
            _drag = handler;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_beginDrag != null)
            {
                _beginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_drag != null)
            {
                _drag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_endDrag != null)
            {
                _endDrag(eventData);
            }
        }
    }
}
