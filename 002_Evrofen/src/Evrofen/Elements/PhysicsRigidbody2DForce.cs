/*
 * Applies a 2D force to a Rigidbody2D with the chosen ForceMode2D, as a plain, at-position or
 * relative force. The force and position values, and which of the three methods runs, come from
 * PhysicsForceAbstract.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbody2DForce", Path = "Physics/2D/Force", Tooltip = "Add a force for Rigidbody2D", Color = "#AEBCFFFF")]
    public class PhysicsRigidbody2DForce : PhysicsForceAbstract<Rigidbody2D, Vector2>
    {
        [ViewInDiagram]
        public ForceMode2D Mode;

        protected override void DoAddForce()
        {
            unityObject.AddForce(force, Mode);
            Complete.Execute();
        }

        protected override void DoAddForceAtPos()
        {
            unityObject.AddForceAtPosition(force, position, Mode);
            Complete.Execute();
        }

        /// <summary>
        /// AddRelativeForce reads force in the body's local axes, so (1, 0) pushes along its
        /// rotated right side.
        /// </summary>
        protected override void DoAddRelativeForce()
        {
            unityObject.AddRelativeForce(force, Mode);
            Complete.Execute();
        }
    }
}
