/*
 * Computes the absolute value of an int or a float that arrives at an input point and sends it out
 * on the matching output point. Both typed input handlers are wired at construction. OperandType
 * only decides which pair of points GetInputPoints and GetOutputPoints expose, under the shared
 * names Operand and Result.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathAbs", Path = "Math/Simple", Tooltip = "Return the module of input value", Color = "#FFEB04FF")]
    public class MathAbs : Element, IInputPointParse, IOutputPointParse
    {
        /// <summary>
        /// Picks int or float for the exposed points; any value other than Int or Float leaves both
        /// point dictionaries empty.
        /// </summary>
        [ViewInDiagram] public MathOperandType OperandType;

        public INPUT_POINT<int> OperandInt = new INPUT_POINT<int>();
        public INPUT_POINT<float> OperandFloat = new INPUT_POINT<float>();
        public OUTPUT_POINT<int> ResultInt = new OUTPUT_POINT<int>();
        public OUTPUT_POINT<float> ResultFloat = new OUTPUT_POINT<float>();

        public override void Constructor()
        {
            OperandInt.Handler = OperandIntHandler;
            OperandFloat.Handler = OperandFloatHandler;
        }
        /// <summary>
        /// Example: -7 comes out as 7, and -2.5 comes out as 2.5.
        /// </summary>
        private void OperandIntHandler(int value) => ResultInt.Execute(Mathf.Abs(value));
        private void OperandFloatHandler(float value) => ResultFloat.Execute(Mathf.Abs(value));
        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (OperandType)
            {
                case MathOperandType.Int: points.Add("Operand", OperandInt); break;
                case MathOperandType.Float: points.Add("Operand", OperandFloat); break;
            }

            return points;
        }
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (OperandType)
            {
                case MathOperandType.Int: points.Add("Result", ResultInt); break;
                case MathOperandType.Float: points.Add("Result", ResultFloat); break;
            }

            return points;
        }
    }
}
