/*
 * Relays a linked variable's events as diagram outputs: a set event forwards the new value through
 * OnSet, and a change event fires OnChanged with no value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class SubscriberVariableAbstract<T> : Element
    {
        public OUTPUT_POINT OnChanged = new OUTPUT_POINT();
        public OUTPUT_POINT<T> OnSet = new OUTPUT_POINT<T>();

        public VARIABLE_LINK<T> Variable = new VARIABLE_LINK<T>();

        public override void Constructor()
        {
            // Subscription happens in Constructor, so events raised before it runs are not
            // relayed.
            Variable.AddChangedEventHandler(ChangedHandler);
            Variable.AddSetEventHandler(SetHandler);
        }

        private void SetHandler(T newValue)
        {
            OnSet.Execute(newValue);
        }

        private void ChangedHandler()
        {
            OnChanged.Execute();
        }
    }
}
