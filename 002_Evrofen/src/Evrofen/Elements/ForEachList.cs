/*
 * On Do, emits each item of the linked List<object> through ReturnValue in list order; no
 * completion output follows the last item.
 */
using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ForEachList", Path = "Loops", Tooltip = "«Foreach» loop using List<object> items", Color = "#97DD7FFF")]
    public class ForEachList : Element
    {
        public INPUT_POINT Do = new INPUT_POINT();
        public OUTPUT_POINT<object> ReturnValue = new OUTPUT_POINT<object>();
        public VARIABLE_LINK<List<object>> Variable = new VARIABLE_LINK<List<object>>();

        public override void Constructor()
        {
            Do.Handler = DoHandler;
        }

        void DoHandler()
        {
            // A List enumerator throws if the list is changed while it is being walked.
            foreach (var obj in Variable.Value)
            {
                ReturnValue.Execute(obj);
            }
        }
    }
}
