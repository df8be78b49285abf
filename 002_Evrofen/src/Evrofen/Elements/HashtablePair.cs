/*
 * Plain value type holding one untyped key and one untyped value, both set by the constructor.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public struct HashtablePair 
    {
        public object Key;
        public object Value;

        public HashtablePair(object key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
