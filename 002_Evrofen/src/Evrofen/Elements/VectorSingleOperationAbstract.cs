using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the operations on one vector: the subclasses wire the handlers of the three inputs,
    /// and only the input of the size chosen in Vector is exposed.
    /// </summary>
    public abstract class VectorSingleOperationAbstract : Element, IInputPointParse
    {
        public VectorType Vector;

        public INPUT_POINT<Vector2> Vector2In = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector3> Vector3In = new INPUT_POINT<Vector3>();
        public INPUT_POINT<Vector4> Vector4In = new INPUT_POINT<Vector4>();

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("Vector2In", Vector2In); break;
                case VectorType._Vector3: points.Add("Vector3In", Vector3In); break;
                case VectorType._Vector4: points.Add("Vector4In", Vector4In); break;
            }

            return points;
        }
    }
}
