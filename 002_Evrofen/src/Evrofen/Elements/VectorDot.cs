/*
 * Computes the dot product of two vectors of the selected size and emits it as a float; for
 * example (1,2) and (3,4) give 1*3 + 2*4 = 11.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorDot", Path = "Math/Vector", Tooltip = "Return the dot product of two vectors", Color = "#FFEB04FF")]
    public class VectorDot : VectorMultiplyOperationAbstract
    {
        public OUTPUT_POINT<float> Result = new OUTPUT_POINT<float>();
        /// <summary>
        /// All three overrides return the float from Dot, matching the float unboxing done here.
        /// </summary>
        protected override void HandlerResult(object result) => Result.Execute((float)result);
        protected override object Vector2Operation(Vector2 first, Vector2 second) => Vector2.Dot(first, second);
        protected override object Vector3Operation(Vector3 first, Vector3 second) => Vector3.Dot(first, second);
        protected override object Vector4Operation(Vector4 first, Vector4 second) => Vector4.Dot(first, second);
    }
}
