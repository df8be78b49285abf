using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// A single operation bounded by min and max: they start from DefaultMin and DefaultMax and are
    /// replaced by any value sent to SetMin or SetMax.
    /// </summary>
    public abstract class MathMinMaxAbstract<T> : MathSingleOperationAbstract<T>
    {
        public T DefaultMin;
        public T DefaultMax;

        public INPUT_POINT<T> SetMin = new INPUT_POINT<T>();
        public INPUT_POINT<T> SetMax = new INPUT_POINT<T>();

        protected T min;
        protected T max;

        public override void Constructor()
        {
            base.Constructor();

            min = DefaultMin;
            max = DefaultMax;

            SetMin.Handler = SetMinHandler;
            SetMax.Handler = SetMaxHandler;
        }

        void SetMinHandler(T value) => min = value;

        void SetMaxHandler(T value) => max = value;
    }
}
