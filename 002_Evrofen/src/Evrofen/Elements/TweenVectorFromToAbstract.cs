/*
 * Extends the from-to tween with motion parameters. A serializable TweenMotionDefinition carries
 * the motion type, amplitude, peaks and axis fluctuation. The element copies these into protected
 * fields for subclasses to read, and its inputs can overwrite those fields later. GetInputPoints
 * lists the motion inputs only when a motion is selected, then adds the endpoint and timer inputs.
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [Serializable]
    public class TweenMotionDefinition : IWrapperData
    {
        public TweenMotionType Motion;
        public float Amplitude;
        public float Peaks;
        public Vector3 AxisFluctuation;

        /// <summary>
        /// Reports only the motion type, under the key "MotionType"; the numeric parameters are
        /// left out.
        /// </summary>
        public KeyValuePair<string, string> GetInfo()
        {
            string motionInfo = Motion.ToString();
            return new KeyValuePair<string, string>("MotionType", motionInfo);
        }
    }

    public abstract class TweenVectorFromToAbstract<T> : TweenFromToAbstract<T>, IInputPointParse
    {
        [ViewInDiagram]
        public TweenMotionDefinition MotionParameter;

        protected Vector3 axisFluctuation;
        protected float amplitude;
        protected float peaks;

        public INPUT_POINT<Vector3> SetAxisFluctuation = new INPUT_POINT<Vector3>();
        public INPUT_POINT<float> SetAmplitude = new INPUT_POINT<float>();
        public INPUT_POINT<float> SetPeaks = new INPUT_POINT<float>();

        public override void Constructor()
        {
            base.Constructor();

            SetAxisFluctuation.Handler = SetAxisFluctuationHandler;
            SetAmplitude.Handler = SetAmplitudeHandler;
            SetPeaks.Handler = SetPeaksHandler;

            // These are value-type copies taken once after base setup, so later edits to
            // MotionParameter do not reach the fields; only the Set* inputs change them.
            axisFluctuation = MotionParameter.AxisFluctuation;
            amplitude = MotionParameter.Amplitude;
            peaks = MotionParameter.Peaks;
        }

        private void SetAxisFluctuationHandler(Vector3 value)
        {
            axisFluctuation = value;
        }

        private void SetAmplitudeHandler(float value)
        {
            amplitude = value;
        }

        private void SetPeaksHandler(float value)
        {
            peaks = value;
        }

        public Dictionary<string, object> GetInputPoints()
        {
            var points = new Dictionary<string, object>();

            // With Motion set to None, only From, To, Start and Break are listed, but the motion
            // handlers are still wired and the fields keep their inspector values. The keys differ
            // from the field names; for example, "Amplitude" maps to SetAmplitude.
            if (MotionParameter.Motion != TweenMotionType.None)
            {
                points.Add("AxisFluctuation", SetAxisFluctuation);
                points.Add("Amplitude", SetAmplitude);
                points.Add("Peacks", SetPeaks);
            }

            points.Add("From", From);
            points.Add("To", To);
            // Start and Break are inherited from the timer base.
            points.Add("Start", Start);
            points.Add("Break", Break);

            return points;
        }
    }
}
