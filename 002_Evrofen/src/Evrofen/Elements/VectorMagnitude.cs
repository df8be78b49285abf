/*
 * Emits the length of an incoming Vector2, Vector3 or Vector4 on the single Magnitude output; the
 * length is the square root of the summed squared components.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorMagnitude", Path = "Math/Vector", Tooltip = "Return the magnitude of the input vector2/3/4", Color = "#FFEB04FF")]
    public class VectorMagnitude : VectorSingleOperationAbstract
    {
        public OUTPUT_POINT<float> Magnitude = new OUTPUT_POINT<float>();

        public override void Constructor()
        {
            Vector2In.Handler = Vector2InHandler;
            Vector3In.Handler = Vector3InHandler;
            Vector4In.Handler = Vector4InHandler;
        }
        /// <summary>
        /// Example: (3,4) gives 5 and (1,2,2) gives 3. All three inputs share one float output, so
        /// it is present whatever the vector size.
        /// </summary>
        private void Vector2InHandler(Vector2 value) => Magnitude.Execute(value.magnitude);
        private void Vector3InHandler(Vector3 value) => Magnitude.Execute(value.magnitude);
        private void Vector4InHandler(Vector4 value) => Magnitude.Execute(value.magnitude);
    }
}
