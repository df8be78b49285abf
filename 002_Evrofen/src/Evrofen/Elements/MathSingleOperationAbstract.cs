/*
 * Single-operand math base: each value arriving on Operand goes straight through the subclass's
 * Operation, and the result is sent on Result, one output per input.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class MathSingleOperationAbstract<T> : Element
    {
        public INPUT_POINT<T> Operand = new INPUT_POINT<T>();
        public OUTPUT_POINT<T> Result = new OUTPUT_POINT<T>();

        public override void Constructor()
        {
            Operand.Handler = OperandHandler;
        }

        private void OperandHandler(T value)
        {
            Result.Execute(Operation(value));
        }

        protected abstract T Operation(T value);
    }
}
