/*
 * Enables or disables the single Collider2D held by _2DCollider. SetExternal applies the boolean
 * it receives and SetInternal applies the stored InternalValue. Both go through SetValue, which
 * writes enabled and then executes Complete.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollider2DState", Path = "Physics/2D/Parameter", Tooltip = "Enable or disable selected Collider2D in GameObject", Color = "#AEBCFFFF")]
    public class PhysicsCollider2DState : Element
    {
        public bool InternalValue;
        [ViewInDiagram] public VSObject _2DCollider;

        public INPUT_POINT<bool> SetExternal = new INPUT_POINT<bool>();
        public INPUT_POINT SetInternal = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetExternal.Handler = SetExternalHandler;
            SetInternal.Handler = SetInternalHandler;
        }

        private void SetExternalHandler(bool value)
        {
            SetValue(value);
        }

        private void SetInternalHandler()
        {
            SetValue(InternalValue);
        }

        private void SetValue(bool value)
        {
            // Complete fires only after enabled has been written, so anything chained to it sees
            // the new state.
            _2DCollider.Get<Collider2D>().enabled = value;
            Complete.Execute();
        }
    }
}
