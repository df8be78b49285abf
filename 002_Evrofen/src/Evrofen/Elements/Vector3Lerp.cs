/*
 * Interpolates between two Vector3 values with Vector3.Lerp, which clamps t to 0..1: from (0,0,0)
 * to (2,4,6), t 0.5 gives (1,2,3).
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "Vector3Lerp", Path = "Math/Vector", Tooltip = "Return linearly interpolated value between two vectors (Vector3)", Color = "#FFEB04FF")]
    public class Vector3Lerp : MathInterpolationAbstract<Vector3>
    {
        protected override Vector3 Interpolate(Vector3 from, Vector3 to, float t) => Vector3.Lerp(from, to, t);
    }

}
