/*
 * Closes the generic Variable base over Color, listed under Variable/Base.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Color", Path = "Variable/Base", Tooltip = "Variable of color type", Color = "#00FFFFFF")]
    public class VariableColor : Variable<Color>
    { }

}
