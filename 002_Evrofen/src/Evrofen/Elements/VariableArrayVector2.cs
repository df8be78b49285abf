/*
 * Closes the generic Variable base over Vector2 arrays, listed under Variable/Array.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Vector2 []", Path = "Variable/Array", Tooltip = "Variable of Vector2[] type", Color = "#00FFFFFF")]
    public class VariableArrayVector2 : Variable<Vector2[]>
    { }

}
