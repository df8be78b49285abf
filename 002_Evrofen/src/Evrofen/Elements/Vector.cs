/*
 * Vector math elements for the graph. VectorSetCoordinate builds a vector one coordinate at a time
 * on top of DefaultValue and emits it as a Vector2, Vector3 or Vector4. The choice comes from its
 * Vector field, which also decides which input and output points it exposes. VectorSlerp gives its
 * base class spherical interpolation. VectorSubtraction gives it subtraction for each dimension
 * and unboxes the result to the output point matching Vector.
 */
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "VectorSetCoordinate", Path = "Math/Vector", Tooltip = "Set the coordinates of vector2/3/4", Color = "#FFEB04FF")]
    public class VectorSetCoordinate : DorvoRix.Element, IInputPointParse, IOutputPointParse
    {
        public VectorType Vector;
        public Vector4 DefaultValue;

        public INPUT_POINT<float> X = new INPUT_POINT<float>();
        public INPUT_POINT<float> Y = new INPUT_POINT<float>();
        public INPUT_POINT<float> Z = new INPUT_POINT<float>();
        public INPUT_POINT<float> W = new INPUT_POINT<float>();
        public INPUT_POINT Set = new INPUT_POINT();

        public OUTPUT_POINT<Vector2> Vector2Out = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> Vector3Out = new OUTPUT_POINT<Vector3>();
        public OUTPUT_POINT<Vector4> Vector4Out = new OUTPUT_POINT<Vector4>();

        private Vector4 _returnVector;

        public override void Constructor()
        {
            X.Handler = XHandler;
            Y.Handler = YHandler;
            Z.Handler = ZHandler;
            W.Handler = WHandler;
            Set.Handler = SetHandler;
            _returnVector = DefaultValue;
        }

        private void SetHandler()
        {
            // The vector is copied before the reset so the output carries the collected values.
            // For example, with DefaultValue (1,2,3,4), setting X to 5 and then firing Set with
            // _Vector3 emits (5,2,3), and a following Set without X emits (1,2,3).
            Vector4 returnVector = _returnVector;
            _returnVector = DefaultValue;

            switch (Vector)
            {
                // The Vector2 and Vector3 outputs rely on Unity's implicit conversion from
                // Vector4, which drops the unused trailing components; any other Vector value
                // emits nothing.
                case VectorType._Vector2:
                    Vector2Out.Execute(returnVector);
                    break;
                case VectorType._Vector3:
                    Vector3Out.Execute(returnVector);
                    break;
                case VectorType._Vector4:
                    Vector4Out.Execute(returnVector);
                    break;
            }
        }

        /// <summary>
        /// Setting Z or W while Vector is _Vector2 still changes the stored vector, but those
        /// components are dropped on output.
        /// </summary>
        private void XHandler(float value)
        {
            _returnVector.x = value;
        }

        private void YHandler(float value)
        {
            _returnVector.y = value;
        }

        private void ZHandler(float value)
        {
            _returnVector.z = value;
        }

        private void WHandler(float value)
        {
            _returnVector.w = value;
        }

        public Dictionary<string, object> GetInputPoints()
        {
            // Only the coordinates the selected dimension uses are exposed, plus Set, which is
            // added for every Vector value.
            Dictionary<string, object> inputs = new Dictionary<string, object>();
            switch (Vector)
            {
                case VectorType._Vector2:
                    inputs.Add("X", X);
                    inputs.Add("Y", Y);
                    break;
                case VectorType._Vector3:
                    inputs.Add("X", X);
                    inputs.Add("Y", Y);
                    inputs.Add("Z", Z);
                    break;
                case VectorType._Vector4:
                    inputs.Add("X", X);
                    inputs.Add("Y", Y);
                    inputs.Add("Z", Z);
                    inputs.Add("W", W);
                    break;
            }
            inputs.Add("Set", Set);
            return inputs;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            // Keys name the dimension (Vector2, Vector3, Vector4), unlike VectorSubtraction, which
            // always uses Result; an unmatched Vector value returns an empty dictionary.
            Dictionary<string, object> output = new Dictionary<string, object>();
            switch (Vector)
            {
                case VectorType._Vector2:
                    output.Add("Vector2", Vector2Out);
                    break;
                case VectorType._Vector3:
                    output.Add("Vector3", Vector3Out);
                    break;
                case VectorType._Vector4:
                    output.Add("Vector4", Vector4Out);
                    break;
            }
            return output;
        }
    }

    [ElementDefinition(Name = "VectorSlerp", Path = "Math/Vector", Tooltip = "Return a value of spherical interpolation between two vectors (Vector3).", Color = "#FFEB04FF")]
    public class VectorSlerp : MathInterpolationAbstract<Vector3>
    {
        /// <summary>
        /// Vector3.Slerp clamps t to 0..1, rotates the direction by angle and interpolates length
        /// linearly; for example, from (1,0,0) to (0,1,0) at t 0.5 gives about (0.707,0.707,0).
        /// </summary>
        protected override Vector3 Interpolate(Vector3 from, Vector3 to, float t)
        {
            return Vector3.Slerp(from, to, t);
        }
    }

    [ElementDefinition(Name = "VectorSubtraction", Path = "Math/Vector", Tooltip = "Return the value of subtraction of two vectors", Color = "#FFEB04FF")]
    public class VectorSubtraction : VectorMultiplyOperationAbstract, IOutputPointParse
    {
        public OUTPUT_POINT<Vector2> ResultVector2 = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> ResultVector3 = new OUTPUT_POINT<Vector3>();
        public OUTPUT_POINT<Vector4> ResultVector4 = new OUTPUT_POINT<Vector4>();

        /// <summary>
        /// Each unboxing cast succeeds only when the boxed value is exactly that case's type, so
        /// Vector must match the operation that produced result or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected override void HandlerResult(object result)
        {
            switch (Vector)
            {
                case VectorType._Vector2:
                    ResultVector2.Execute((Vector2)result);
                    break;
                case VectorType._Vector3:
                    ResultVector3.Execute((Vector3)result);
                    break;
                case VectorType._Vector4:
                    ResultVector4.Execute((Vector4)result);
                    break;
            }
        }

        protected override object Vector2Operation(Vector2 first, Vector2 second)
        {
            // Subtraction is component by component, e.g. (3,5) minus (1,2) gives (2,3); the
            // result is boxed to object for HandlerResult.
            return first - second;
        }

        protected override object Vector3Operation(Vector3 first, Vector3 second)
        {
            return first - second;
        }

        protected override object Vector4Operation(Vector4 first, Vector4 second)
        {
            return first - second;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            // Whatever the dimension, a single output is exposed under the key Result, pointing at
            // the field that HandlerResult executes for the same Vector value.
            Dictionary<string, object> output = new Dictionary<string, object>();
            switch (Vector)
            {
                case VectorType._Vector2:
                    output.Add("Result", ResultVector2);
                    break;
                case VectorType._Vector3:
                    output.Add("Result", ResultVector3);
                    break;
                case VectorType._Vector4:
                    output.Add("Result", ResultVector4);
                    break;
            }
            return output;
        }
    }
}
