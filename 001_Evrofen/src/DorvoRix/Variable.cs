/*
 * Observable value holders: Variable is an untyped base over Element, and Variable<T> keeps a
 * serialized value. Its setter raises OnChanged only when the value differs, then raises OnSet on
 * every assignment.
 */
using System;
using UnityEngine;

namespace DorvoRix
{
    public abstract class Variable : Element{ }

    public abstract class Variable<T> : Variable
    {
        public new delegate void Changed();
        public delegate void Set(T newValue);

        public event Changed OnChanged;
        public event Set OnSet;

        [SerializeField]
        private T _value;

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                bool _changed = false;

                // Difference is decided by Equals: 5 to 5 fires only OnSet(5), null to "a" fires
                // OnChanged and then OnSet("a"), and "a" to null also counts as a change.
                if (_value == null && value != null ||
                   (_value != null && !_value.Equals( value )))
                {
                    _changed = true;
                }

                _value = value;

                if (_changed && OnChanged != null)
                {
                    OnChanged();
                }

                if (OnSet != null)
                {
                    OnSet(_value);
                }
            }
        }

        /// <summary>
        /// Detaches every subscriber from both events.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (OnSet != null)
            {
                foreach (Delegate d in OnSet.GetInvocationList())
                {
                    OnSet -= (Set)d;
                }
            }
            if (OnChanged != null)
            {
                foreach (Delegate d in OnChanged.GetInvocationList())
                {
                    OnChanged -= (Changed)d;
                }
            }
        }
    }
}
