/*
 * Walks the linked Hashtable on demand. DoByKeys emits every key and DoByValues every value, each
 * one through the shared ReturnValue output, with no completion signal afterwards.
 */
using System.Collections;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachHashtable", Path = "Loops", Tooltip = "«Foreach» loop using hashtable keys or values", Color = "#97DD7FFF")]
    public class ForEachHashtable : Element
    {
        public INPUT_POINT DoByKeys = new INPUT_POINT();
        public INPUT_POINT DoByValues = new INPUT_POINT();
        public OUTPUT_POINT<object> ReturnValue = new OUTPUT_POINT<object>();
        public VARIABLE_LINK<Hashtable> Variable = new VARIABLE_LINK<Hashtable>();

        public override void Constructor()
        {
            DoByKeys.Handler = DoByKeysHandler;
            DoByValues.Handler = DoByValuesHandler;
        }

        void DoByKeysHandler()
        {
            // Hashtable order is unspecified; keys and values come out in matching order only
            // while the table is unchanged between the two passes.
            foreach (var obj in Variable.Value.Keys)
            {
                ReturnValue.Execute(obj);
            }
        }

        void DoByValuesHandler()
        {
            foreach (var obj in Variable.Value.Values)
            {
                ReturnValue.Execute(obj);
            }
        }
    }
}
