using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the elements that set or get one value of the target object: SetExternal sets the input's
    /// value and SetInternal the stored Value, then CompleteSet fires; Get sends the value to ReturnValue.
    /// HideFlag hides the set or the get points.
    /// </summary>
    public abstract class VSObjectSetGetAbstract<TObject, TValue> : VSObjectAbstract<TObject>, IInputPointParse, IOutputPointParse where TObject : UnityEngine.Object
    {
        public HideSetGetFlags HideFlag;
        public INPUT_POINT<TValue> SetExternal = new INPUT_POINT<TValue>();
        public INPUT_POINT SetInternal = new INPUT_POINT();
        public INPUT_POINT Get = new INPUT_POINT();

        public OUTPUT_POINT CompleteSet = new OUTPUT_POINT();
        public OUTPUT_POINT<TValue> ReturnValue = new OUTPUT_POINT<TValue>();

        [ViewInDiagram]
        public TValue Value;

        public override void Constructor()
        {
            SetExternal.Handler = SetValue;
            SetInternal.Handler = () => { SetValue(Value); };
            Get.Handler = () => { DoActionAfterValidation(() => { ReturnValue.Execute(VSObjectGetValue()); }); };
        }

        private void SetValue(TValue value)
        {
            DoActionAfterValidation(() =>
            {
                VSObjectSetValue(value);
                CompleteSet.Execute();
            });
        }

        protected abstract TValue VSObjectGetValue();

        protected abstract void VSObjectSetValue(TValue value);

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
