using System;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the elements that work on a scene object: the object comes through the variable
    /// link UnityObject and is resolved again whenever the variable holds another VSObject. No
    /// Constructor is needed, since most subclasses do not call the base one.
    /// </summary>
    public abstract class VSObjectAbstract<T> : Element where T : UnityEngine.Object
    {
        public VARIABLE_LINK<VSObject> UnityObject = new VARIABLE_LINK<VSObject>();

        private VSObject _resolvedFrom;
        private T _unityObject;

        /// <summary>
        /// Null while the link is not made or the object is missing; a destroyed object compares
        /// equal to null.
        /// </summary>
        protected T unityObject
        {
            get
            {
                if (!UnityObject.VariableWasSet)
                {
                    return null;
                }

                var value = UnityObject.Value;

                if (!ReferenceEquals(value, _resolvedFrom))
                {
                    _resolvedFrom = value;
                    _unityObject = value == null ? null : value.Get<T>();
                }

                return _unityObject;
            }
        }

        /// <summary>
        /// Runs the action only when the object is valid, otherwise the optional failure handler.
        /// </summary>
        protected virtual void DoActionAfterValidation(Action action, Action failedValidationHandler = null)
        {
            if (unityObject != null)
            {
                action.Invoke();
            }
            else if (failedValidationHandler != null)
            {
                failedValidationHandler.Invoke();
            }
        }
    }
}
