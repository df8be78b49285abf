/*
 * Backs the set/get base with a linked variable, so SetValue writes that variable and GetValue
 * reads its current Value.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class SetGetVariableAbstract<T> : SetGetAbstract<T>
    {
        public VARIABLE_LINK<T> Variable = new VARIABLE_LINK<T>();

        protected override void SetValue(T value)
        {
            Variable.Value = value;
        }

        protected override T GetValue()
        {
            return Variable.Value;
        }
    }
}
