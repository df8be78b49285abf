/*
 * Graph element that switches the Collider found on the _3DCollider object on or off and then
 * fires Complete. SetExternal carries the flag in with the signal, while SetInternal uses the
 * InternalValue field stored on the element. Both paths end in SetValue, so the two inputs behave
 * the same apart from where the flag comes from.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsColliderState", Path = "Physics/3D/Parameter", Tooltip = "Enable or disable selected Collider in GameObject", Color = "#AEBCFFFF")]
    public class PhysicsColliderState : Element
    {
        [ViewInDiagram]
        public VSObject _3DCollider;

        public INPUT_POINT<bool> SetExternal = new INPUT_POINT<bool>();

        public INPUT_POINT SetInternal = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public bool InternalValue;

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
            // The Collider is looked up through Get<Collider> on every call, so the object held in
            // _3DCollider at signal time decides which collider changes.
            _3DCollider.Get<Collider>().enabled = value;
            Complete.Execute();
        }
    }
}
