/*
 * Splits a 3D RaycastHit from PhysicsParameterAbstract into outputs in this order: the hit
 * collider's GameObject, its Rigidbody as a VSObject, then the world hit point and the distance
 * along the ray.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRaycastHitParameter", Path = "Physics/3D/Parameter", Tooltip = "Get RaycastHit parameters", Color = "#AEBCFFFF")]
    public class PhysicsRaycastHitParameter : PhysicsParameterAbstract<RaycastHit>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT<VSObject> RigidBody = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT<Vector3> Point = new OUTPUT_POINT<Vector3>();

        public OUTPUT_POINT<float> Distance = new OUTPUT_POINT<float>();

        protected override void DataHandler(RaycastHit value)
        {
            GameObj.Execute(new VSObject(value.collider.gameObject));

            // A hit on a collider with no attached Rigidbody skips the RigidBody output, while
            // Point and Distance still follow.
            if (value.rigidbody != null)
            {
                RigidBody.Execute(new VSObject(value.rigidbody));
            }

            Point.Execute(value.point);
            Distance.Execute(value.distance);
        }
    }
}
