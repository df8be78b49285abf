/*
 * Adds two vectors of the size picked by the inherited Vector setting and sends the sum to the
 * output point of that size. Each VectorNOperation override returns its sum boxed as object, and
 * HandlerResult unboxes it back to the type that Vector selects. GetOutputPoints exposes only that
 * one output, under the name Result.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorAddition", Path = "Math/Vector", Tooltip = "Return the sum of two vectors", Color = "#FFEB04FF")]
    public class VectorAddition : VectorMultiplyOperationAbstract, IOutputPointParse
    {
        public OUTPUT_POINT<Vector2> ResultVector2 = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> ResultVector3 = new OUTPUT_POINT<Vector3>();
        public OUTPUT_POINT<Vector4> ResultVector4 = new OUTPUT_POINT<Vector4>();
        /// <summary>
        /// Unboxing succeeds only when result is exactly the boxed type that matches Vector, so a
        /// Vector3 sum with Vector set to _Vector2 throws InvalidCastException. Any other Vector
        /// value emits nothing.
        /// </summary>
        protected override void HandlerResult(object result)
        {
            switch (Vector)
            {
                case VectorType._Vector2: ResultVector2.Execute((Vector2)result); break;
                case VectorType._Vector3: ResultVector3.Execute((Vector3)result); break;
                case VectorType._Vector4: ResultVector4.Execute((Vector4)result); break;
            }
        }
        /// <summary>
        /// Example: (1,2) plus (3,-1) gives (4,1).
        /// </summary>
        protected override object Vector2Operation(Vector2 first, Vector2 second) => first + second;
        protected override object Vector3Operation(Vector3 first, Vector3 second) => first + second;
        protected override object Vector4Operation(Vector4 first, Vector4 second) => first + second;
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
