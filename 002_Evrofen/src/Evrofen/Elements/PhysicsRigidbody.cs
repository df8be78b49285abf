/*
 * Sets useGravity, mass, drag or angularDrag on the Rigidbody held by the VSObjectAbstract base,
 * with one input per property. Each handler captures its value in a lambda and passes it to
 * SetValue. SetValue runs that assignment and then Complete together inside
 * DoActionAfterValidation, so downstream nodes see Complete in the same step as the write.
 */
using System;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbody", Path = "Physics/3D/Parameter", Tooltip = "Set Rigidbody parameters", Color = "#AEBCFFFF")]
    public class PhysicsRigidbody : VSObjectAbstract<Rigidbody>
    {
        public INPUT_POINT<bool> SetUseGravity = new INPUT_POINT<bool>();

        public INPUT_POINT<float> SetMass = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetDrag = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetAngularDrag = new INPUT_POINT<float>();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetUseGravity.Handler = SetUseGravityHandler;
            SetMass.Handler = SetMassHandler;
            SetDrag.Handler = SetDragHandler;
            SetAngularDrag.Handler = SetAngularDragHandler;
        }

        private void SetUseGravityHandler(bool value)
        {
            SetValue(() => unityObject.useGravity = value);
        }

        private void SetMassHandler(float value)
        {
            SetValue(() => unityObject.mass = value);
        }

        private void SetDragHandler(float value)
        {
            SetValue(() => unityObject.drag = value);
        }

        private void SetAngularDragHandler(float value)
        {
            SetValue(() => unityObject.angularDrag = value);
        }

        /// <summary>
        /// Because the write and Complete share one lambda, Complete never fires when the write
        /// does not run or throws. Any new setter should go through this method for the same
        /// reason.
        /// </summary>
        private void SetValue(Action specialAction)
        {
            DoActionAfterValidation(() =>
            {
                specialAction();
                Complete.Execute();
            });
        }
    }
}
