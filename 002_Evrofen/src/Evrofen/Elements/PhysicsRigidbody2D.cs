/*
 * Sets gravityScale, mass, drag or angularDrag on the Rigidbody2D held by the VSObjectAbstract
 * base, with one input per property. Each handler wraps its assignment in a lambda and passes it
 * to SetValue. SetValue runs the write and then Complete inside DoActionAfterValidation, so the
 * two always happen together.
 */
using UnityEngine;
using DorvoRix;
using System;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbody2D", Path = "Physics/2D/Parameter", Tooltip = "Set Rigidbody2D parameters", Color = "#AEBCFFFF")]
    public class PhysicsRigidbody2D : VSObjectAbstract<Rigidbody2D>
    {
        public INPUT_POINT<float> SetGravityScale = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetMass = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetDrag = new INPUT_POINT<float>();

        public INPUT_POINT<float> SetAngularDrag = new INPUT_POINT<float>();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetGravityScale.Handler = SetGravityScaleHandler;
            SetMass.Handler = SetMassHandler;
            SetDrag.Handler = SetDragHandler;
            SetAngularDrag.Handler = SetAngularDragHandler;
        }

        /// <summary>
        /// gravityScale multiplies the global 2D gravity for this body alone. For example, 0 makes
        /// it ignore gravity and 2 doubles the pull.
        /// </summary>
        private void SetGravityScaleHandler(float value)
        {
            SetValue(() => unityObject.gravityScale = value);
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
        /// Keeping the write and Complete in one lambda means Complete is skipped whenever the
        /// write is skipped or throws.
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
