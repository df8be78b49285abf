using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the elements that set or get one value of a component of the target game object (the first of type TComponent): SetExternal sets the input's
    /// value and SetInternal the stored Value, then CompleteSet fires; Get sends the value to ReturnValue.
    /// HideFlag hides the set or the get points.
    /// </summary>
    public abstract class GameObjectComponentSetGetAbstract<TComponent, TValue> : GameObjectComponentAbstract<TComponent>, IInputPointParse, IOutputPointParse where TComponent : UnityEngine.Component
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
            base.Constructor();
            SetExternal.Handler = SetValue;
            SetInternal.Handler = () => { SetValue(Value); };
            Get.Handler = () => { DoActionAfterValidation(() => { ReturnValue.Execute(ComponentGetValue()); }); };
        }

        private void SetValue(TValue value)
        {
            DoActionAfterValidation(() =>
            {
                ComponentSetValue(value);
                CompleteSet.Execute();
            });
        }

        protected abstract TValue ComponentGetValue();

        protected abstract void ComponentSetValue(TValue value);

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
