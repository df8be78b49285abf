/*
 * Splits an incoming vector into its components and sends each one out on a separate float output
 * point. Each input size has its own handler. GetOutputPoints exposes only the coordinates that
 * the inherited Vector size actually has: X and Y for Vector2, through X, Y, Z and W for Vector4.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorGetCoordinate", Path = "Math/Vector", Tooltip = "Return the coordinates of vector2/3/4", Color = "#FFEB04FF")]
    public class VectorGetCoordinate : VectorSingleOperationAbstract, IOutputPointParse
    {
        public OUTPUT_POINT<float> X = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> Y = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> Z = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> W = new OUTPUT_POINT<float>();

        /// <summary>
        /// Wires the three inherited vector inputs to their handlers; all three are wired whatever
        /// value Vector holds.
        /// </summary>
        public override void Constructor()
        {
            Vector2In.Handler = Vector2InHandler;
            Vector3In.Handler = Vector3InHandler;
            Vector4In.Handler = Vector4InHandler;
        }
        private void Vector2InHandler(Vector2 value)
        {
            X.Execute(value.x);
            Y.Execute(value.y);
        }
        /// <summary>
        /// Components go out in the order X, Y, Z, so (1,2,3) fires X with 1, then Y with 2, then Z
        /// with 3.
        /// </summary>
        private void Vector3InHandler(Vector3 value)
        {
            X.Execute(value.x);
            Y.Execute(value.y);
            Z.Execute(value.z);
        }
        private void Vector4InHandler(Vector4 value)
        {
            X.Execute(value.x);
            Y.Execute(value.y);
            Z.Execute(value.z);
            W.Execute(value.w);
        }
        /// <summary>
        /// A Vector value other than the three listed returns an empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("X", X); points.Add("Y", Y); break;
                case VectorType._Vector3: points.Add("X", X); points.Add("Y", Y); points.Add("Z", Z); break;
                case VectorType._Vector4: points.Add("X", X); points.Add("Y", Y); points.Add("Z", Z); points.Add("W", W); break;
            }

            return points;
        }
    }
}
