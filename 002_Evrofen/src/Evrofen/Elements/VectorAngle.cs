/*
 * Measures the unsigned angle in degrees, 0 to 180, between two vectors and emits it as a float;
 * for example (1,0) and (0,1) give 90.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorAngle", Path = "Math/Vector", Tooltip = "Return the angle between two vectors (Vector4 is not supported)", Color = "#FFEB04FF")]
    public class VectorAngle : VectorMultiplyOperationAbstract
    {
        public OUTPUT_POINT<float> Result = new OUTPUT_POINT<float>();
        protected override void HandlerResult(object result) => Result.Execute((float)result);
        protected override object Vector2Operation(Vector2 first, Vector2 second) => Vector2.Angle(first, second);
        protected override object Vector3Operation(Vector3 first, Vector3 second) => Vector3.Angle(first, second);
        /// <summary>
        /// Returns a float literal so that the float unboxing in HandlerResult still succeeds; a
        /// boxed int 0 would fail that cast.
        /// </summary>
        protected override object Vector4Operation(Vector4 first, Vector4 second) => 0f;
    }
}
