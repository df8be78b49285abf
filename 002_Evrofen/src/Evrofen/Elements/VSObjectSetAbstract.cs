using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the elements that set one value on the target object: SetExternal sets the input's value,
    /// SetInternal the subclass's stored value; Complete fires after the object took it.
    /// </summary>
    public abstract class VSObjectSetAbstract<TObject, TValue> : VSObjectAbstract<TObject> where TObject : UnityEngine.Object
    {
        public INPUT_POINT<TValue> SetExternal = new INPUT_POINT<TValue>();
        public INPUT_POINT SetInternal = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SetExternal.Handler = SetValue;
            SetInternal.Handler = () => { SetValue(GetInternalValue()); };
        }

        private void SetValue(TValue value)
        {
            DoActionAfterValidation(() =>
            {
                SetValueToParam(value);
                Complete.Execute();
            });
        }

        protected abstract TValue GetInternalValue();

        protected abstract void SetValueToParam(TValue value);
    }
}
