/*
 * Closes the generic Variable base over AnimationCurve, listed under the Variable/Base path.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "AnimationCurve", Path = "Variable/Base", Tooltip = "Variable of AnimationCurve type", Color = "#00FFFFFF")]
    public class VariableAnimationCurve : Variable<AnimationCurve>
    { }

}
