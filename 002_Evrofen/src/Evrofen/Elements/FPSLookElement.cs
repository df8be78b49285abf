/*
 * Rotates the bound object from two float inputs. Each frame it adds the latest input, times a
 * sensitivity, to stored yaw and pitch angles, clamps them, and applies them on top of the
 * rotation captured in Start. Inputs are stored, not applied directly, so one value keeps turning
 * the object every frame until a new value arrives. GetInputPoints offers only the enabled axes.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент, поворачивающий игровой объект в определенном диапазоне углов
    /// </summary>
    [ElementDefinition(Name = "FPSLook", Path = "GamePlay/Mechanics/FPS", Tooltip = "first person look controller", Color = "#FFEB04FF")]
    public class FPSLookElement : VSObjectAbstract<GameObject>, IInputPointParse
    {
        public INPUT_POINT<float> LookByX = new INPUT_POINT<float>();
        public INPUT_POINT<float> LookByY = new INPUT_POINT<float>();

        [Header("Common Settings")]
        [ViewInDiagram]
        public bool UseLookByX = true;

        [ViewInDiagram]
        public bool UseLookByY = true;

        [ViewInDiagram]
        public float SensitivityX = 10f;

        [ViewInDiagram]
        public float SensitivityY = 10f;

        [Header("Angle Settings")]
        public float MinXAngle = -360.0f;
        public float MaxXAngle = 360.0f;

        public float MinYAngle = -60.0f;
        public float MaxYAngle = 60.0f;

        /// <summary>
        /// Last values received from the inputs, kept until replaced. A constant 1 at sensitivity
        /// 10 turns the object 10 degrees every frame.
        /// </summary>
        private float _lookXValue;
        private float _lookYValue;
        /// <summary>
        /// Accumulated angles in degrees, measured from the initial rotation.
        /// </summary>
        private float _rotationX = 0f;
        private float _rotationY = 0f;

        private Quaternion _targetInitialRotation;

        public override void Constructor()
        {
            LookByX.Handler = (value) => LookByXHandler(value);
            LookByY.Handler = (value) => LookByYHandler(value);
        }

        private void LookByXHandler(float value)
        {
            _lookXValue = value;
        }

        private void LookByYHandler(float value)
        {
            _lookYValue = value;
        }

        private void Start()
        {
            DoActionAfterValidation(() =>
            {
                // Captured once, so each frame sets an absolute offset from this rotation instead
                // of building on the previous frame.
                _targetInitialRotation = unityObject.transform.localRotation;
            });
        }

        private void Update()
        {
            DoActionAfterValidation(() =>
            {
                Quaternion xQuaternion = Quaternion.identity;
                Quaternion yQuaternion = Quaternion.identity;

                if (UseLookByX)
                {
                    _rotationX = ClampAngle(_rotationX + _lookXValue * SensitivityX, MinXAngle, MaxXAngle);
                    // Yaw turns about the local up axis.
                    xQuaternion = Quaternion.AngleAxis(_rotationX, Vector3.up);
                }

                if (UseLookByY)
                {
                    _rotationY = ClampAngle(_rotationY + _lookYValue * SensitivityY, MinYAngle, MaxYAngle);
                    // Pitch turns about -right, so a positive angle tilts the object's forward
                    // upward.
                    yQuaternion = Quaternion.AngleAxis(_rotationY, -Vector3.right);
                }

                // Pitch is applied after yaw, so it tilts within the already-yawed frame.
                unityObject.transform.localRotation = _targetInitialRotation * xQuaternion * yQuaternion;
            });
        }

        private float ClampAngle(float angle, float min, float max)
        {
            // Wraps by 360 only once before clamping. For example, -370 becomes -10, and with
            // limits of -60 and 60 a value of 70 clamps to 60.
            if (angle < -360f)
            {
                angle += 360f;
            }
            if (angle > 360f)
            {
                angle -= 360f;
            }
            return Mathf.Clamp(angle, min, max);
        }

        /// <summary>
        /// Only the enabled axes are offered as input points, keyed by their field names.
        /// </summary>
        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> returnedDictionary = new Dictionary<string, object>();
            if (UseLookByX)
            {
                returnedDictionary.Add("LookByX", LookByX);
            }if (UseLookByY)
            {
                returnedDictionary.Add("LookByY", LookByY);
            }

            return returnedDictionary;
        }
    }
}
