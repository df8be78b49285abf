/*
 * Joins a key and a value into a HashtablePair for elements such as HashtableItems; the two may
 * arrive on separate inputs in either order.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    
    [ElementDefinition(Name = "HashtableCreatePair", Path = "Utils/Dynamic/Hashtable", Tooltip = "Create a key-value pair for Hashtable", Color = "#FFEB04FF")]
    public class HashtableCreatePair : Element
    {
        public INPUT_POINT<object> Key = new INPUT_POINT<object>();
        public INPUT_POINT<object> Value = new INPUT_POINT<object>();
        public OUTPUT_POINT<HashtablePair> Pair = new OUTPUT_POINT<HashtablePair>();
        /// <summary>
        /// The latest inputs are kept and never cleared, so once both are set each new key or value
        /// re-sends a pair: key A then value 1 gives (A, 1), and a later value 2 gives (A, 2).
        /// </summary>
        private object _key;
        private object _value;

        public override void Constructor()
        {
            this.Key.Handler = KeyHandler;
            this.Value.Handler = ValueHandler;
        }

        void KeyHandler(object key)
        {
            this._key = key;

            // A pair is emitted only while the other half is non-null; a null input is stored but
            // blocks output until it is replaced.
            if (this._value != null)
            {
                this.Pair.Execute(new HashtablePair(this._key, this._value));
            }
        }

        void ValueHandler(object value)
        {
            this._value = value;

            if (this._key != null)
            {
                this.Pair.Execute(new HashtablePair(this._key, this._value));
            }
        }
    }
}
