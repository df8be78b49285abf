/*
 * Interpolates between two Vector4 values with Vector4.Lerp, which clamps t to 0..1: from all
 * zeros to (2,2,2,2), t 0.25 gives (0.5,0.5,0.5,0.5).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "Vector4Lerp", Path = "Math/Vector", Tooltip = "Return linearly interpolated value between two vectors (Vector4)", Color = "#FFEB04FF")]
    public class Vector4Lerp : MathInterpolationAbstract<Vector4>
    {
        protected override Vector4 Interpolate(Vector4 from, Vector4 to, float t) => Vector4.Lerp(from, to, t);
    }
}
