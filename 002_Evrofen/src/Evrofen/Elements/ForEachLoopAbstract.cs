/*
 * When Do fires, sends each element of the array behind Variable on ReturnValue in array order,
 * then fires Complete once after the last element. An empty array fires only Complete.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class ForEachLoopAbstract<T> : Element
    {
        public INPUT_POINT Do = new INPUT_POINT(); 
        public OUTPUT_POINT<T> ReturnValue = new OUTPUT_POINT<T>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public VARIABLE_LINK<T[]> Variable = new VARIABLE_LINK<T[]>();

        public override void Constructor()
        {
            Do.Handler = DoInternalHandler;
        }

        private void DoInternalHandler()
        {
            foreach(var item in Variable.Value)
            {
                ReturnValue.Execute(item);
            }
            Complete.Execute();
        }
    }
}
