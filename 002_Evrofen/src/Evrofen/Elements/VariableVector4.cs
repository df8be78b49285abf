/*
 * Closes the generic Variable base over Vector4, listed under the Variable/Base path.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Vector4", Path = "Variable/Base", Tooltip = "Variable of Vector4 type", Color = "#00FFFFFF")]
    public class VariableVector4 : Variable<Vector4>
    { }

}
