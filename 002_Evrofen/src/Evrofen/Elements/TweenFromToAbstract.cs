/*
 * Tweens a value of type T between two endpoints over Time seconds, running on the inherited
 * timer. The endpoints start at the defaults, and the From and To inputs can replace them at any
 * time. TimerEnumerator builds a step function and hands it to TweenHelper, which sends each
 * interpolated value out through Value. An optional Curve reshapes the step argument before the
 * subclass's Tween interpolates.
 */
#define DEBUG_DISABLED

using System;
using System.Collections;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class TweenFromToAbstract<T> : TimerAbstract, IOutputPointParse
    {
        [ViewInDiagram]
        public TweenLoopType LoopType;
        [ViewInDiagram]
        public float Time;

        public bool ResetToStartIfBreak = false;

        [Header("Default Values")]
        [Space(5f)]
        public T DefaultFromValue;
        public T DefaultToValue;

        private T _valueFrom;
        private T _valueTo;

        public INPUT_POINT<T> From = new INPUT_POINT<T>();
        public INPUT_POINT<T> To = new INPUT_POINT<T>();
        public OUTPUT_POINT<T> Value = new OUTPUT_POINT<T>();

        [HideInDiagram]
        public VARIABLE_LINK<AnimationCurve> Curve = new VARIABLE_LINK<AnimationCurve>();

        public override void Constructor()
        {
            base.Constructor();

            From.Handler = FromHandler;
            To.Handler = ToHandler;

            _valueFrom = DefaultFromValue;
            _valueTo = DefaultToValue;
        }

        protected override IEnumerator TimerEnumerator()
        {
            Func<float, T> tweenStep;
            // The lambdas read _valueFrom and _valueTo on every step, so a From or To that arrives
            // mid-tween takes effect on the next step. With Curve linked, the step argument goes
            // through Curve.Evaluate first; for example, a curve that gives 0.25 at 0.5 makes
            // Tween receive 0.25.
            if (Curve.VariableWasSet)
                tweenStep = t => Tween(_valueFrom, _valueTo, Curve.Value.Evaluate(t));
            else
                tweenStep = t => Tween(_valueFrom, _valueTo, t);

            return TweenHelper.FromToEnumerator(Time, LoopType, tweenStep, value =>
            {
                Value.Execute(value);
                // After each emitted value, the inherited breakTimer flag goes back to
                // TweenHelper.
                return breakTimer;

            }, () =>
            {
                // On completion the enumerators are reset before Complete fires, and the endpoints
                // keep their last input values.
                ResetEnumerators();
                Complete.Execute();
            });
        }

        protected override void BreakHandler()
        {
            base.BreakHandler();

            // This emits the latest From input, which is not always DefaultFromValue, because this
            // class never restores the endpoints.
            if (ResetToStartIfBreak)
                Value.Execute(_valueFrom);
        }

        protected abstract T Tween(T from, T to, float t);

        private void FromHandler(T value)
        {
            _valueFrom = value;
        }

        private void ToHandler(T value)
        {
            _valueTo = value;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            var outputs = new Dictionary<string, object>();
            outputs.Add("Value", Value);
            // Complete is listed only for the Simple loop type.
            if (LoopType == TweenLoopType.Simple)
                outputs.Add("Complete", Complete);

            return outputs;
        }
    }
}
