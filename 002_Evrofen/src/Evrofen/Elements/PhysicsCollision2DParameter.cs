/*
 * Splits a Collision2D into graph outputs: the collision's GameObject wrapped as a VSObject, the
 * relative velocity, and the first contact point.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollision2DParameter", Path = "Physics/2D/Parameter", Tooltip = "Get Collision2D parameters", Color = "#AEBCFFFF")]
    public class PhysicsCollision2DParameter : PhysicsParameterAbstract<Collision2D>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();
        public OUTPUT_POINT<Vector2> RelativeVelocity = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector2> ContactPoint = new OUTPUT_POINT<Vector2>();

        protected override void DataHandler(Collision2D value)
        {
            GameObj.Execute(new VSObject(value.gameObject));
            RelativeVelocity.Execute(value.relativeVelocity);
            // A collision can report no contacts; then ContactPoint is not executed, while GameObj
            // and RelativeVelocity still are.
            if (value.contacts.Length > 0)
                ContactPoint.Execute(value.contacts[0].point);
        }
    }
}
