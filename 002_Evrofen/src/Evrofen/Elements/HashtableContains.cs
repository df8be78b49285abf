/*
 * Answers containment queries against the Hashtable held in Variable.Value. A key on ContainsKey
 * or a value on ContainsValue each sends one bool on Result, and both inputs share that single
 * output.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System.Collections;

    [ElementDefinition(Name = "HashtableContains", Path = "Utils/Dynamic/Hashtable", Tooltip = "Check Hashtable for a key or value containment", Color = "#FFEB04FF")]
    public class HashtableContains : HashtableOperationAbstract
    {
        public INPUT_POINT<object> ContainsKey = new INPUT_POINT<object>();
        public INPUT_POINT<object> ContainsValue = new INPUT_POINT<object>();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();

        public override void Constructor()
        {
            ContainsKey.Handler = ContainsKeyHandler;
            ContainsValue.Handler = ContainsValueHandler;
        }

        void ContainsKeyHandler(object key)
        {
            this.Result.Execute(this.Variable.Value.ContainsKey(key));
        } 

        void ContainsValueHandler(object value)
        {
            // Value lookup compares every stored value with Equals, so its cost grows with the
            // table size, unlike the hashed key lookup.
            this.Result.Execute(this.Variable.Value.ContainsValue(value));
        }
    }
}
