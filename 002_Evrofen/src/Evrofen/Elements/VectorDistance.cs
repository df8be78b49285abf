/*
 * Computes the Euclidean distance between two vectors of the selected size and emits it as a
 * float; for example (0,0) and (3,4) give 5.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorDistance", Path = "Math/Vector", Tooltip = "Return the distance between two vectors", Color = "#FFEB04FF")]
    public class VectorDistance : VectorMultiplyOperationAbstract
    {
        public OUTPUT_POINT<float> Result = new OUTPUT_POINT<float>();
        /// <summary>
        /// Every VectorNOperation override returns the float from its Distance call, which is the
        /// type this float unboxing requires.
        /// </summary>
        protected override void HandlerResult(object result) => Result.Execute((float)result);
        protected override object Vector2Operation(Vector2 first, Vector2 second) => Vector2.Distance(first, second);
        protected override object Vector3Operation(Vector3 first, Vector3 second) => Vector3.Distance(first, second);
        protected override object Vector4Operation(Vector4 first, Vector4 second) => Vector4.Distance(first, second);
    }
}
