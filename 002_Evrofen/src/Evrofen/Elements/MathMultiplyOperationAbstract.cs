using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the operations on several operands: InternalOperand and the values of the external
    /// operand points "Operand 1" to "Operand N". Once every external operand has arrived, the
    /// result is sent and a new round starts.
    /// </summary>
    public abstract class MathMultiplyOperationAbstract<T> : Element, IInputPointParse
    {
        public int NumberOfOperands;

        [ViewInDiagram]
        public T InternalOperand;

        public OUTPUT_POINT<T> Result = new OUTPUT_POINT<T>();

        private Dictionary<string, object> _inputPoints = new Dictionary<string, object>();
        private SortedDictionary<int, T> _operands = new SortedDictionary<int, T>();

        public override void Constructor()
        {
            this._inputPoints.Clear();

            for (int i = 0; i < this.NumberOfOperands; i++)
            {
                INPUT_POINT<T> input = new INPUT_POINT<T>();

                int operandIndex = i;

                input.Handler = (value) =>
                {
                    OperandHandler(value, operandIndex);
                };

                this._inputPoints.Add(StringExt.Fmt("Operand {0}", i + 1), input);
            }
        }

        /// <summary>
        /// A repeated operand before the round ends overwrites its earlier value.
        /// </summary>
        void OperandHandler(T value, int index)
        {
            this._operands[index] = value;

            if (this._operands.Count == this.NumberOfOperands)
            {
                List<T> values = new List<T>(this._operands.Values);

                this._operands.Clear();

                this.Result.Execute(Operation(values));
            }
        }

        protected abstract T Operation(List<T> values);

        public Dictionary<string, object> GetInputPoints()
        {
            return this._inputPoints;
        }
    }
}
