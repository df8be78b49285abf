using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Sends a random value between min and max on each Do signal; min and max start from
    /// DefaultMin and DefaultMax and are replaced by any value sent to SetMin or SetMax.
    /// </summary>
    public abstract class RandomRangeAbstract<T> : Element
    {
        public T DefaultMin;
        public T DefaultMax;

        public INPUT_POINT<T> SetMin = new INPUT_POINT<T>();
        public INPUT_POINT<T> SetMax = new INPUT_POINT<T>();
        public INPUT_POINT Do = new INPUT_POINT();
        public OUTPUT_POINT<T> Result = new OUTPUT_POINT<T>();

        T _min;
        T _max;

        public override void Constructor()
        {
            _min = DefaultMin;
            _max = DefaultMax;
            SetMin.Handler = SetMinHandler;
            SetMax.Handler = SetMaxHandler;
            Do.Handler = DoHandler;
        }

        void SetMinHandler(T value)
        {
            _min = value;
        }

        void SetMaxHandler(T value)
        {
            _max = value;
        }

        void DoHandler()
        {
            Result.Execute(RandomOperation(_min, _max));
        }

        protected abstract T RandomOperation(T min, T max);
    }
}
