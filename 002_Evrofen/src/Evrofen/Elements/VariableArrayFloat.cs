/*
 * Closes the generic Variable base over float arrays, listed under Variable/Array.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Float []", Path = "Variable/Array", Tooltip = "Variable of float[] type", Color = "#00FFFFFF")]
    public class VariableArrayFloat : Variable<float[]>
    { }

}
