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
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (HideFlag)
            {
                case HideSetGetFlags.HideSet:
                    points.Add("Get", Get);
                    break;
                case HideSetGetFlags.HideGet:
                    points.Add("SetExternal", SetExternal);
                    points.Add("SetInternal", SetInternal);
                    break;
                case HideSetGetFlags.None:
                    points.Add("SetExternal", SetExternal);
                    points.Add("SetInternal", SetInternal);
                    points.Add("Get", Get);
                    break;
            }

            return points;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (HideFlag)
            {
                case HideSetGetFlags.HideSet:
                    points.Add("ReturnValue", ReturnValue);
                    break;
                case HideSetGetFlags.HideGet:
                    points.Add("CompleteSet", CompleteSet);
                    break;
                case HideSetGetFlags.None:
                    points.Add("ReturnValue", ReturnValue);
                    points.Add("CompleteSet", CompleteSet);
                    break;
            }

            return points;
        }
    }
}
