/*
 * Splits a Collision from PhysicsParameterAbstract into three outputs: the other object as a
 * VSObject, the relative velocity, and one contact point.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollisionParameter", Path = "Physics/3D/Parameter", Tooltip = "Get Collision parameters", Color = "#AEBCFFFF")]
    public class PhysicsCollisionParameter : PhysicsParameterAbstract<Collision>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public OUTPUT_POINT<Vector3> RelativeVelocity = new OUTPUT_POINT<Vector3>();

        public OUTPUT_POINT<Vector3> ContactPoint = new OUTPUT_POINT<Vector3>();

        protected override void DataHandler(Collision value)
        {
            GameObj.Execute(new VSObject(value.gameObject));
            RelativeVelocity.Execute(value.relativeVelocity);
            // A collision with no contacts still fires GameObj and RelativeVelocity but skips
            // ContactPoint. When there are several contacts, only the first contact's point is
            // sent.
            if (value.contacts.Length > 0)
            {
                ContactPoint.Execute(value.contacts[0].point);
            }
        }
    }
}
