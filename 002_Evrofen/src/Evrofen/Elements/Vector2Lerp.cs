/*
 * Interpolates between two Vector2 values with Vector2.Lerp, which clamps t to 0..1: from (0,0) to
 * (4,2), t 0.5 gives (2,1) and t 3 gives (4,2).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "Vector2Lerp", Path = "Math/Vector", Tooltip = "Return linearly interpolated value between two vectors (Vector2)", Color = "#FFEB04FF")]
    public class Vector2Lerp : MathInterpolationAbstract<Vector2>
    {
        protected override Vector2 Interpolate(Vector2 from, Vector2 to, float t) => Vector2.Lerp(from, to, t);
    }
}
