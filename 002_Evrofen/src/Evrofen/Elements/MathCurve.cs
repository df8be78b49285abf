/*
 * Samples an AnimationCurve at each float that arrives on Tt and sends the sampled value out of
 * ReturnValue. The curve is read through Curve.Value on every call, so a relinked curve applies
 * from the next input onward.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathCurve", Path = "Math/Simple", Tooltip = "Get a value from animation curve", Color = "#FFEB04FF")]
    public class MathCurve : Element
    {
        public INPUT_POINT<float> Tt = new INPUT_POINT<float>();
        public OUTPUT_POINT<float> ReturnValue = new OUTPUT_POINT<float>();
        public VARIABLE_LINK<AnimationCurve> Curve = new VARIABLE_LINK<AnimationCurve>();

        public override void Constructor()
        {
            Tt.Handler = TimeHandler;
        }
        private void TimeHandler(float value)
        {
            ReturnValue.Execute(Curve.Value.Evaluate(value));
        }
    }
}
