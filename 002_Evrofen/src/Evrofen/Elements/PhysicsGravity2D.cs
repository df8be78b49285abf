/*
 * Sets the Physics2D.gravity vector from SetGravity, then executes Complete; for example, (0,
 * -9.81) pulls downward.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsGravity2D", Path = "Physics/2D", Tooltip = "Set gravity direction and force for 2D physic", Color = "#AEBCFFFF")]
    public class PhysicsGravity2D : Element
    {
        public INPUT_POINT<Vector2> SetGravity = new INPUT_POINT<Vector2>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetGravity.Handler = SetGravityHandler;
        }

        private void SetGravityHandler(Vector2 value)
        {
            // This is a global physics setting, so it affects every 2D body in the scene, not only
            // this element's object.
            Physics2D.gravity = value;
            Complete.Execute();
        }
    }
}
