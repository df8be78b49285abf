/*
 * Scales an incoming vector by a float and sends the result to the output of the same size. The
 * scale factor lives in _operand; Constructor seeds it from InternalOperand, and each Operand
 * input overwrites it, so every later vector uses the latest factor. The Vector field only
 * controls which input and output points the diagram sees.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorMultiplification", Path = "Math/Vector", Tooltip = "Multiply vector and float value", Color = "#FFEB04FF")]
    public class VectorMultiplification : Element, IInputPointParse, IOutputPointParse
    {
        public INPUT_POINT<Vector2> Vector2In = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector3> Vector3In = new INPUT_POINT<Vector3>();
        public INPUT_POINT<Vector4> Vector4In = new INPUT_POINT<Vector4>();
        public INPUT_POINT<float> Operand = new INPUT_POINT<float>();

        public OUTPUT_POINT<Vector2> ResultVector2 = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> ResultVector3 = new OUTPUT_POINT<Vector3>();
        public OUTPUT_POINT<Vector4> ResultVector4 = new OUTPUT_POINT<Vector4>();

        public VectorType Vector;
        public float InternalOperand;

        /// <summary>
        /// Latest scale factor, shared by all three vector handlers; it keeps its value until the
        /// next Operand input or Constructor call.
        /// </summary>
        float _operand;

        public override void Constructor()
        {
            _operand = InternalOperand;
            Operand.Handler = OperandHandler;
            Vector2In.Handler = Vector2InHandler;
            Vector3In.Handler = Vector3InHandler;
            Vector4In.Handler = Vector4InHandler;
        }
        /// <summary>
        /// Order matters, because an operand must arrive before a vector to affect it. Example:
        /// InternalOperand 2 turns (1,2,3) into (2,4,6); after Operand 0.5, the same vector gives
        /// (0.5,1,1.5).
        /// </summary>
        private void OperandHandler(float value) => _operand = value;
        private void Vector2InHandler(Vector2 value) => ResultVector2.Execute(value * _operand);
        private void Vector3InHandler(Vector3 value) => ResultVector3.Execute(value * _operand);
        private void Vector4InHandler(Vector4 value) => ResultVector4.Execute(value * _operand);
        /// <summary>
        /// Always exposes Operand, plus one vector input keyed by its field name, such as
        /// Vector3In; any other Vector value exposes only Operand.
        /// </summary>
        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            points.Add("Operand", Operand);

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("Vector2In", Vector2In); break;
                case VectorType._Vector3: points.Add("Vector3In", Vector3In); break;
                case VectorType._Vector4: points.Add("Vector4In", Vector4In); break;
            }

            return points;
        }
        /// <summary>
        /// Exposes one output under the name Result, or none for a Vector value outside the three
        /// sizes.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("Result", ResultVector2); break;
                case VectorType._Vector3: points.Add("Result", ResultVector3); break;
                case VectorType._Vector4: points.Add("Result", ResultVector4); break;
            }

            return points;
        }
    }

}
