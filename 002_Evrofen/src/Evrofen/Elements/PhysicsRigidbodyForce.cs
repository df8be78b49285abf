/*
 * Applies a 3D force to a Rigidbody with the chosen ForceMode, as a plain, at-position or relative
 * force picked through PhysicsForceAbstract. Each call runs together with its Complete inside
 * DoActionAfterValidation.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbodyForce", Path = "Physics/3D/Force", Tooltip = "Add a force for Rigidbody", Color = "#AEBCFFFF")]
    public class PhysicsRigidbodyForce : PhysicsForceAbstract<Rigidbody, Vector3>
    {
        [ViewInDiagram]
        public ForceMode Mode;

        protected override void DoAddForce()
        {
            DoActionAfterValidation(() => { unityObject.AddForce(force, Mode); Complete.Execute(); });
        }

        protected override void DoAddForceAtPos()
        {
            // A force applied away from the centre of mass also adds torque, so the body can start
            // spinning.
            DoActionAfterValidation(() => { unityObject.AddForceAtPosition(force, position, Mode); Complete.Execute(); });
        }

        protected override void DoAddRelativeForce()
        {
            DoActionAfterValidation(() => { unityObject.AddRelativeForce(force, Mode); Complete.Execute(); });
        }
    }
}
