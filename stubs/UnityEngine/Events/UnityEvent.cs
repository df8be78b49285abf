// Stand-in for UnityEngine.Events.UnityEvent (the Unity engine is not available here): listeners added at run time
// only, called in the order they were added; a listener that throws is logged and the others still run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        private int _owner;

        protected void Add(Delegate call)
        {
            if (call == null)
            {
                throw new ArgumentNullException(nameof(call));
            }
            _listeners.Add(call);
        }

        // Removes every listener with the same target and method, as Unity does.
        protected void Remove(Delegate call)
        {
            _listeners.RemoveAll(l => call != null && l.Target == call.Target && l.Method == call.Method);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        // Listeners added or removed while the event runs take effect from its next Invoke.
        protected void Call(Action<Delegate> invoke)
        {
            foreach (var listener in _listeners.ToArray())
            {
                try
                {
                    invoke(listener);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The event of a component: a copy made by Instantiate gets a new, empty one, as run-time listeners are not copied.
        internal static T Of<T>(ref T evt, Object owner) where T : UnityEventBase, new()
        {
            if (evt == null || ((UnityEventBase)evt)._owner != owner.GetInstanceID())
            {
                evt = new T();
                ((UnityEventBase)evt)._owner = owner.GetInstanceID();
            }
            return evt;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            Call(l => ((UnityAction)l)());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(l => ((UnityAction<T0>)l)(arg0));
        }
    }
}
