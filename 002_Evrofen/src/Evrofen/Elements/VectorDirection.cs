/*
 * Emits a fixed unit direction vector each time the valueless Get input fires, taking the constant
 * from the Vector and DirectionType fields. Both output points always exist, but GetOutputPoints
 * exposes only the one that matches Vector. That point is named after the chosen direction, so the
 * diagram shows a single output such as Left.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "VectorDirection", Path = "Math/Vector", Tooltip = "Return the world direction (left, right etc.)", Color = "#FFEB04FF")]
    public class VectorDirection : Element, IOutputPointParse
    {
        public VectorType Vector;
        
        public DirectionTypeEnum DirectionType;
        
        public INPUT_POINT Get = new INPUT_POINT();
        
        public OUTPUT_POINT<Vector2> Vector2Out = new OUTPUT_POINT<Vector2>();
        public OUTPUT_POINT<Vector3> Vector3Out = new OUTPUT_POINT<Vector3>();

        public override void Constructor()
        {
            Get.Handler = GetHandler;
        }
        /// <summary>
        /// Uses Unity's constants; for example Vector3.forward is (0,0,1) and Vector2.left is
        /// (-1,0). A Vector value other than _Vector2 or _Vector3 sends nothing.
        /// </summary>
        private void GetHandler()
        {
            switch(Vector)
            {
                case VectorType._Vector2:
                {
                    // The Vector2 branch covers only Left, Right, Up and Down, so Forward or Back
                    // with _Vector2 sends nothing.
                    switch(DirectionType)
                    {
                        case DirectionTypeEnum.Left: Vector2Out.Execute(Vector2.left); break;
                        case DirectionTypeEnum.Right: Vector2Out.Execute(Vector2.right); break;
                        case DirectionTypeEnum.Up: Vector2Out.Execute(Vector2.up); break;
                        case DirectionTypeEnum.Down: Vector2Out.Execute(Vector2.down); break;
                    }
                    break;
                }
                case VectorType._Vector3:
                {
                    switch (DirectionType)
                    {
                        case DirectionTypeEnum.Left: Vector3Out.Execute(Vector3.left); break;
                        case DirectionTypeEnum.Right: Vector3Out.Execute(Vector3.right); break;
                        case DirectionTypeEnum.Up: Vector3Out.Execute(Vector3.up); break;
                        case DirectionTypeEnum.Down: Vector3Out.Execute(Vector3.down); break;
                        case DirectionTypeEnum.Forward: Vector3Out.Execute(Vector3.forward); break;
                        case DirectionTypeEnum.Back: Vector3Out.Execute(Vector3.back); break;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Keys come from DirectionType.ToString(), so renaming an enum member renames the exposed
        /// point. A Vector value other than _Vector2 or _Vector3 returns an empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add(DirectionType.ToString(), Vector2Out); break;
                case VectorType._Vector3: points.Add(DirectionType.ToString(), Vector3Out); break;
            }

            return points;
        }
    }
}
