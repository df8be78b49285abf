/*
 * Unpacks a Collider2D handed to DataHandler by the inherited parameter logic, wrapping the
 * collider's GameObject in a new VSObject and executing GameObj with it.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollider2DParameter", Path = "Physics/2D/Parameter", Tooltip = "Get Collider2D parameters", Color = "#AEBCFFFF")]
    public class PhysicsCollider2DParameter : PhysicsParameterAbstract<Collider2D>
    {
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        protected override void DataHandler(Collider2D value)
        {
            GameObj.Execute(new VSObject(value.gameObject));
        }
    }
}
