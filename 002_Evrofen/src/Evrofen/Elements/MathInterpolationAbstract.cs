/*
 * Keeps a from and a to value, seeded from DefaultFrom and DefaultTo by Constructor and replaced
 * by anything sent to SetFrom or SetTo, and on each Tt signal sends Interpolate(from, to, t) to
 * Result. When the Curve link is set, t is first evaluated through the curve, so the curve remaps
 * time; otherwise t is passed on unchanged and unclamped, leaving its range to the subclass.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Interpolates between From and To by the t sent to Tt, optionally reshaping t through a
    /// curve, as ColorLerp does for colours.
    /// </summary>
    public abstract class MathInterpolationAbstract<T> : Element
    {
        public INPUT_POINT<T> SetFrom = new INPUT_POINT<T>();
        public INPUT_POINT<T> SetTo = new INPUT_POINT<T>();
        public INPUT_POINT<float> Tt = new INPUT_POINT<float>();
        public OUTPUT_POINT<T> Result = new OUTPUT_POINT<T>();

        public T DefaultFrom;
        public T DefaultTo;
        public VARIABLE_LINK<AnimationCurve> Curve = new VARIABLE_LINK<AnimationCurve>();

        T _from;
        T _to;

        public override void Constructor()
        {
            // Seeding here means each Constructor call discards values set earlier through the
            // inputs.
            _from = DefaultFrom;
            _to = DefaultTo;
            SetFrom.Handler = SetFromHandler;
            SetTo.Handler = SetToHandler;
            Tt.Handler = InputTimeHandler;
        }

        void SetFromHandler(T value)
        {
            _from = value;
        }

        void SetToHandler(T value)
        {
            _to = value;
        }

        void InputTimeHandler(float value)
        {
            if (Curve.VariableWasSet)
            {
                Result.Execute(Interpolate(_from, _to, Curve.Value.Evaluate(value)));
            }
            else
            {
                Result.Execute(Interpolate(_from, _to, value));
            }
        }

        protected abstract T Interpolate(T from, T to, float t);
    }
}
