using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the "set or get" elements: SetExternal writes the incoming value, SetInternal writes
    /// Value, both then fire CompleteSet; Get sends the current value to ReturnValue. HideFlag hides
    /// the set or the get points.
    /// </summary>
    public abstract class SetGetAbstract<T> : Element, IInputPointParse, IOutputPointParse
    {
        public HideSetGetFlags HideFlag;

        [ViewInDiagram]
        public T Value;

        public INPUT_POINT<T> SetExternal = new INPUT_POINT<T>();
        public INPUT_POINT SetInternal = new INPUT_POINT();
        public INPUT_POINT Get = new INPUT_POINT();

        public OUTPUT_POINT CompleteSet = new OUTPUT_POINT();
        public OUTPUT_POINT<T> ReturnValue = new OUTPUT_POINT<T>();

        public override void Constructor()
        {
            SetExternal.Handler = SetExternalHandler;
            SetInternal.Handler = SetInternalHandler;
            Get.Handler = GetHandler;
        }

        private void SetExternalHandler(T value)
        {
            SetValue(value);

            CompleteSet.Execute();
        }

        private void SetInternalHandler()
        {
            SetValue(Value);

            CompleteSet.Execute();
        }

        private void GetHandler()
        {
            ReturnValue.Execute(GetValue());
        }

        protected abstract void SetValue(T value);

        protected abstract T GetValue();

        public Dictionary<string, object> GetInputPoints()
        {
            return SetGetPoints.Inputs(HideFlag, SetExternal, SetInternal, Get);
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            return SetGetPoints.Outputs(HideFlag, CompleteSet, ReturnValue);
        }
    }
}
