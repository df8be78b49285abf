/*
 * Blends between two stored colors each time a float arrives on Tt. SetFrom and SetTo replace the
 * endpoints, which start from DefaultFrom and DefaultTo, and the blend goes to Result, optionally
 * after t is reshaped through a linked AnimationCurve.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ColorLerp", Path = "Math/Color", Tooltip = "Linear interpolation of a color in given limits", Color = "#FFEB04FF")]
    public class ColorLerp : Element
    {
        public INPUT_POINT<Color> SetFrom = new INPUT_POINT<Color>();
        public INPUT_POINT<Color> SetTo = new INPUT_POINT<Color>();
        public INPUT_POINT<float> Tt = new INPUT_POINT<float>();
        public OUTPUT_POINT<Color> Result = new OUTPUT_POINT<Color>();

        public Color DefaultFrom;
        public Color DefaultTo;
        public VARIABLE_LINK<AnimationCurve> Curve = new VARIABLE_LINK<AnimationCurve>();

        Color _from;
        Color _to;

        public override void Constructor()
        {
            _from = DefaultFrom;
            _to = DefaultTo;
            SetFrom.Handler = SetFromHandler;
            SetTo.Handler = SetToHandler;
            Tt.Handler = InputTimeHandler;
        }

        void SetFromHandler(Color value)
        {
            _from = value;
        }

        void SetToHandler(Color value)
        {
            _to = value;
        }

        void InputTimeHandler(float value)
        {
            // With a curve linked, t is first mapped through it, e.g. a curve giving 0.8 at 0.5
            // turns t = 0.5 into an 80% blend; Color.Lerp clamps its factor to 0..1 either way.
            if (Curve.VariableWasSet)
            {
                Result.Execute(Color.Lerp(_from, _to, Curve.Value.Evaluate(value)));
            }
            else
            {
                Result.Execute(Color.Lerp(_from, _to, value));
            }
        }
    }
}
