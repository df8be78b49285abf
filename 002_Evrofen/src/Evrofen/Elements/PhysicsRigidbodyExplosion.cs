/*
 * Applies an explosion force to one Rigidbody when DoExplosion fires. Position, force and radius
 * start from the Default fields and can be overwritten by their inputs. UpwardsModifier and Mode
 * are read straight from the fields at explosion time, and Complete fires right after the force
 * inside DoActionAfterValidation.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbodyExplosion", Path = "Physics/3D/Force", Tooltip = "Simulate the explosion effect for Rigidbody", Color = "#AEBCFFFF")]
    public class PhysicsRigidbodyExplosion : VSObjectAbstract<Rigidbody>
    {
        public Vector3 DefaultPosition;

        public float DefaultForce;

        public float DefaultRadius;

        [ViewInDiagram]
        public ForceMode Mode;

        public float UpwardsModifier;

        public INPUT_POINT<Vector3> SetPosition = new INPUT_POINT<Vector3>();

        public INPUT_POINT<float> SetForce = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetRadius = new INPUT_POINT<float>();

        public INPUT_POINT DoExplosion = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        
        Vector3 _position;

        float _force;

        float _radius;

        public override void Constructor()
        {
            SetPosition.Handler = SetPositionHandler;
            SetForce.Handler = SetForceHandler;
            SetRadius.Handler = SetRadiusHandler;
            DoExplosion.Handler = DoExplosionHandler;

            // The defaults are copied here once, so changing a Default field after Constructor has
            // no effect. For example, with DefaultForce 10, firing SetForce 25 makes the next
            // explosion use 25.
            _position = DefaultPosition;
            _force = DefaultForce;
            _radius = DefaultRadius;
        }

        private void SetPositionHandler(Vector3 value)
        {
            _position = value;
        }

        private void SetForceHandler(float value)
        {
            _force = value;
        }

        private void SetRadiusHandler(float value)
        {
            _radius = value;
        }

        private void DoExplosionHandler()
        {
            DoActionAfterValidation(() =>
            {
                // The applied force fades with the body's distance from _position. A body outside
                // _radius gets none.
                unityObject.AddExplosionForce(_force, _position, _radius, UpwardsModifier, Mode);
                Complete.Execute();
            });
        }
    }
}
