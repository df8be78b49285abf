/*
 * Closes the generic Variable base over Vector4 arrays, listed under Variable/Array.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Vector4 []", Path = "Variable/Array", Tooltip = "Variable of Vector4[] type", Color = "#00FFFFFF")]
    public class VariableArrayVector4 : Variable<Vector4[]>
    { }

}
