/*
 * Base for elements that take a value on the Value input and hand it to the subclass's CastValue.
 * When that returns false, it logs an error naming the element, the value and the value's runtime
 * type.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class CastToTypeAbstract<T> : Element
    {
        public INPUT_POINT<T> Value = new INPUT_POINT<T>(); 

        public override void Constructor()
        {
            Value.Handler = ValueHandler;
        }

        private void ValueHandler(T value)
        {
            bool isSuccessfullyCast = CastValue(value);
            if(!isSuccessfullyCast)
                Debug.LogErrorFormat("[Evrofen VS]: Element [{0}] error cast [value = {1}, type = {2}]]", name, value, value.GetType().Name);
        }

        protected abstract bool CastValue(T value); 
    }
}
