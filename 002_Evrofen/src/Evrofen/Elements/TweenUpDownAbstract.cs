/*
 * Runs a two-leg tween on the inherited timer: first from From to Up over UpTime, then from Up to
 * Down over DownTime, and each leg can be reshaped by its own curve. TweenHelper.UpDownEnumarator
 * drives the legs and the loop type, and hands each value back to be emitted through Value.
 * Endpoint inputs only hold until a run completes or is broken, because both paths call
 * ResetToDefault. Inputs therefore have to arrive again before the next start to be used.
 */
#define DEBUG_DISABLED

using System;
using System.Collections;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class TweenUpDownAbstract<T> : TimerAbstract, IOutputPointParse
    {
        [ViewInDiagram]
        public TweenLoopType LoopType;
        [ViewInDiagram]
        public float UpTime;
        [ViewInDiagram]
        public float DownTime;

        public bool ResetToFromIfBreak = false;

        [Header("Default Values")]
        [Space(5f)]
        public T DefaultFromValue;
        public T DefaultUpValue;
        public T DefaultDownValue;

        private T _valueFrom;
        private T _valueUp;
        private T _valueDown;

        public INPUT_POINT<T> From = new INPUT_POINT<T>();
        public INPUT_POINT<T> Up = new INPUT_POINT<T>();
        public INPUT_POINT<T> Down = new INPUT_POINT<T>();
        public OUTPUT_POINT<T> Value = new OUTPUT_POINT<T>();

        [HideInDiagram]
        public VARIABLE_LINK<AnimationCurve> CurveUp = new VARIABLE_LINK<AnimationCurve>();
        [HideInDiagram]
        public VARIABLE_LINK<AnimationCurve> CurveDown = new VARIABLE_LINK<AnimationCurve>();

        public override void Constructor()
        {
            base.Constructor();

            From.Handler = FromHandler;
            Up.Handler = UpHandler;
            Down.Handler = DownHandler;

            // Seeds the working endpoints with the same routine that completion and break use.
            ResetToDefault();
        }

        protected override IEnumerator TimerEnumerator()
        {
            Func<float, T> fromToStep;
            // Curves are chosen once per TimerEnumerator call. CurveUp only reshapes the first leg
            // and CurveDown only the second, and each lambda reads the current endpoint fields on
            // every step.
            if (CurveUp.VariableWasSet)
                fromToStep = relativeTime => Tween(_valueFrom, _valueUp, CurveUp.Value.Evaluate(relativeTime));
            else
                fromToStep = relativeTime => Tween(_valueFrom, _valueUp, relativeTime);

            Func<float, T> upDownStep;
            if (CurveDown.VariableWasSet)
                upDownStep = relativeTime => Tween(_valueUp, _valueDown, CurveDown.Value.Evaluate(relativeTime));
            else
                upDownStep = relativeTime => Tween(_valueUp, _valueDown, relativeTime);

            return TweenHelper.UpDownEnumarator(UpTime, DownTime, LoopType, fromToStep, upDownStep, value =>
            {
                Value.Execute(value);
                // After each emitted value, the inherited breakTimer flag goes back to
                // TweenHelper.
                return breakTimer;

            }, () =>
            {
                // ResetToDefault runs before Complete fires, so From, Up or Down values sent by
                // handlers that react to Complete survive into the next run.
                ResetEnumerators();
                ResetToDefault();
                Complete.Execute();
            });
        }

        protected override void BreakHandler()
        {
            base.BreakHandler();

            // _valueFrom is emitted before the reset, so it is the latest From input. For example,
            // with From set to 5 and a default of 0, the element emits 5 and the working From then
            // returns to 0.
            if (ResetToFromIfBreak)
                Value.Execute(_valueFrom);

            ResetToDefault();
        }

        protected abstract T Tween(T from, T to, float t);

        private void FromHandler(T value)
        {
            _valueFrom = value;
        }

        private void UpHandler(T value)
        {
            _valueUp = value;
        }

        private void DownHandler(T value)
        {
            _valueDown = value;
        }

        /// <summary>
        /// Overwrites any input values with the inspector defaults; it is called from Constructor,
        /// from completion and from break.
        /// </summary>
        private void ResetToDefault()
        {
            _valueFrom = DefaultFromValue;
            _valueUp = DefaultUpValue;
            _valueDown = DefaultDownValue;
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
