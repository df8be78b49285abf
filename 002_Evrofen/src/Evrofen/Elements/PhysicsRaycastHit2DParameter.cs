/*
 * Splits a RaycastHit2D from PhysicsParameterAbstract into outputs in this order: the hit
 * collider's GameObject, its Rigidbody2D as a VSObject, then the hit point and the distance.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRaycastHit2DParameter", Path = "Physics/2D/Parameter", Tooltip = "Get RaycastHit2D parameters", Color = "#AEBCFFFF")]
    public class PhysicsRaycastHit2DParameter : PhysicsParameterAbstract<RaycastHit2D>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT<VSObject> RigidBody = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT<Vector2> Point = new OUTPUT_POINT<Vector2>();

        public OUTPUT_POINT<float> Distance = new OUTPUT_POINT<float>();

        protected override void DataHandler(RaycastHit2D value)
        {
            GameObj.Execute(new VSObject(value.collider.gameObject));

            // A hit on a collider with no attached Rigidbody2D skips the RigidBody output. Point
            // and Distance are still sent afterward.
            if (value.rigidbody != null)
            {
                RigidBody.Execute(new VSObject(value.rigidbody));
            }

            Point.Execute(value.point);
            Distance.Execute(value.distance);
        }
    }
}
