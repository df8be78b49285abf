/*
 * Sets Unity's global Physics.gravity to the incoming vector and then fires Complete, so the
 * change applies to the whole scene rather than to one object.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsGravity", Path = "Physics/3D", Tooltip = "Set gravity direction and force", Color = "#AEBCFFFF")]
    public class PhysicsGravity : Element
    {
        public INPUT_POINT<Vector3> SetGravity = new INPUT_POINT<Vector3>();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetGravity.Handler = SetGravityHandler;
        }

        private void SetGravityHandler(Vector3 value)
        {
            // For example, (0, -9.81, 0) pulls downward along Y, and (0, 0, 0) removes gravity for
            // every 3D rigidbody.
            Physics.gravity = value;
            Complete.Execute();
        }
    }
}
