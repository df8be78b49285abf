/*
 * Forwards Unity pointer-down and pointer-up events on this object to two actions set through
 * RegisterHandlers; an action that is null is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PTools
{
    /// <summary>
    /// Calls the registered actions when the pointer goes down and up on its object.
    /// </summary>
    public class ESUpDownHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Action _onPointerDown;
        private Action _onPointerUp;

        /// <summary>
        /// Replaces both actions at once, so passing null for one clears it, and a later press or
        /// release on that side then does nothing.
        /// </summary>
        public void RegisterHandlers(Action onPointerDown, Action onPointerUp)
        {
            _onPointerDown = onPointerDown;
            _onPointerUp = onPointerUp;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_onPointerDown != null)
            {
                _onPointerDown();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_onPointerUp != null)
            {
                _onPointerUp();
            }
        }
    }
}
