/*
 * Interpolates between two floats with Mathf.Lerp, which clamps t to 0..1: from 0 to 10, t 0.25
 * gives 2.5 and t 2 gives 10.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathLerp", Path = "Math/Simple", Tooltip = "Linear interpolation of a value in given limits", Color = "#FFEB04FF")]
    public class MathLerp : MathInterpolationAbstract<float>
    {
        protected override float Interpolate(float from, float to, float t) => Mathf.Lerp(from, to, t);
    }
}
