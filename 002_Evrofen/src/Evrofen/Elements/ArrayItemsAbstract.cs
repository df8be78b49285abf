using System;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the array items elements: Get sends the item at an index, Contains reports whether
    /// a value is in the array and at which index.
    /// </summary>
    public abstract class ArrayItemsAbstract<T> : Element
    {
        public VARIABLE_LINK<T[]> Variable = new VARIABLE_LINK<T[]>();

        public INPUT_POINT<int> Get = new INPUT_POINT<int>();
        public INPUT_POINT<T> Contains = new INPUT_POINT<T>();
        public OUTPUT_POINT<T> ReturnValue = new OUTPUT_POINT<T>();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT<int> Index = new OUTPUT_POINT<int>();

        public override void Constructor()
        {
            this.Get.Handler = GetHandler;
            this.Contains.Handler = ContainsHandler;
        }

        void GetHandler(int index)
        {
            if (index >= 0 && index < this.Variable.Value.Length)
            {
                this.ReturnValue.Execute(this.Variable.Value[index]);
            }
            else
            {
                #region debug
                Debug.LogWarningFormat("[Evrofen VS]: index out of range. [Element: {0}]", this.name);
                #endregion
            }
        }

        /// <summary>
        /// Index gets -1 when the value is missing.
        /// </summary>
        void ContainsHandler(T value)
        {
            int index = ChekingValueContains(value);

            this.Result.Execute(index >= 0);

            this.Index.Execute(index);
        }

        /// <summary>
        /// Returns the index of the first item equal to value, or -1.
        /// </summary>
        protected virtual int ChekingValueContains(T value)
        {
            return Array.IndexOf(this.Variable.Value, value);
        }
    }
}
