/*
 * Graph element that takes a Collider from the PhysicsParameterAbstract base and outputs, wrapped
 * as a VSObject, the GameObject that collider is attached to.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsColliderParameter", Path = "Physics/3D/Parameter", Tooltip = "Get Collider parameters", Color = "#AEBCFFFF")]
    public class PhysicsColliderParameter : PhysicsParameterAbstract<Collider>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        protected override void DataHandler(Collider value)
        {
            GameObj.Execute(new VSObject(value.gameObject));
        }
    }
}
