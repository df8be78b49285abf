/*
 * Keeps a list of string callbacks and passes each animation event's string parameter to all of
 * them in registration order. Registering a handler that is already in the list does nothing, so
 * it never fires twice for one event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen
{
	public class AnimationEventHelper : MonoBehaviour
	{
        public void RegisterEventHandler(Action<string> handler)
        {
            if (!_handlers.Contains(handler))
            {
                _handlers.Add(handler);
            }
        }

        public void UnregisterEventHandler(Action<string> handler)
        {
            if (_handlers.Contains(handler))
            {
                _handlers.Remove(handler);
            }
        }

        private void AnimationEventHandler(string param)
        {
            foreach (var item in _handlers)
            {
                item(param);
            }
        }

        private List<Action<string>> _handlers = new List<Action<string>>();
    }
}
