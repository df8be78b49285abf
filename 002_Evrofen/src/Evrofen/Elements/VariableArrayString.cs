/*
 * Closes the generic Variable base over string arrays under Variable/Array.
 */
using DorvoRix;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "String []", Path = "Variable/Array", Tooltip = "Variable of string[] type", Color = "#00FFFFFF")]
    public class VariableArrayString : Variable<string[]>
    { }

}
