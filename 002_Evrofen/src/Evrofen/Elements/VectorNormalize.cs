/*
 * Rescales an incoming vector to unit length and sends it out on the output of the same size. All
 * three inputs are wired at construction. GetOutputPoints exposes only the output that matches the
 * inherited Vector setting, keyed by its field name, such as Vector3Out.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorNormalize", Path = "Math/Vector", Tooltip = "Return the normalized input vector2/3/4", Color = "#FFEB04FF")]
    public class VectorNormalize : VectorSingleOperationAbstract, IOutputPointParse
    {
        public OUTPUT_POINT<Vector2> Vector2Out = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> Vector3Out = new OUTPUT_POINT<Vector3>();
        public OUTPUT_POINT<Vector4> Vector4Out = new OUTPUT_POINT<Vector4>();

        public override void Constructor()
        {
            Vector2In.Handler = Vector2InHandler;
            Vector3In.Handler = Vector3InHandler;
            Vector4In.Handler = Vector4InHandler;
        }
        /// <summary>
        /// Example: (3,4) gives (0.6,0.8). Unity's normalized returns a zero vector when the input
        /// is too short to normalize, so (0,0) gives (0,0).
        /// </summary>
        private void Vector2InHandler(Vector2 value) => Vector2Out.Execute(value.normalized);
        private void Vector3InHandler(Vector3 value) => Vector3Out.Execute(value.normalized);
        private void Vector4InHandler(Vector4 value) => Vector4Out.Execute(value.normalized);
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("Vector2Out", Vector2Out); break;
                case VectorType._Vector3: points.Add("Vector3Out", Vector3Out); break;
                case VectorType._Vector4: points.Add("Vector4Out", Vector4Out); break;
            }

            return points;
        }
    }
}
