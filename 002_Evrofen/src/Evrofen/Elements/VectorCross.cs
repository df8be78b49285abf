/*
 * Takes the cross product of two Vector3 values and emits it as a Vector3; for example
 * Vector3.right crossed with Vector3.up gives (0,0,1).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorCross", Path = "Math/Vector", Tooltip = "Return the vector product between two vectors (Vector2/4 are not supported)", Color = "#FFEB04FF")]
    public class VectorCross : VectorMultiplyOperationAbstract
    {
        public OUTPUT_POINT<Vector3> Result = new OUTPUT_POINT<Vector3>();
        protected override void HandlerResult(object result) => Result.Execute((Vector3)result);
        /// <summary>
        /// Vector2 and Vector4 inputs yield Vector3.zero, which keeps the result a boxed Vector3 so
        /// the unboxing in HandlerResult succeeds.
        /// </summary>
        protected override object Vector2Operation(Vector2 first, Vector2 second) => Vector3.zero;
        protected override object Vector3Operation(Vector3 first, Vector3 second) => Vector3.Cross(first, second);
        protected override object Vector4Operation(Vector4 first, Vector4 second) => Vector3.zero;
    }
}
