/*
 * Closes the generic Variable base over VSObject arrays under Variable/Array.
 */
using DorvoRix;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "VSObject []", Path = "Variable/Array", Tooltip = "Variable of VSObject[] type", Color = "#00FFFFFF")]
    public class VariableArrayVSObject : Variable<VSObject[]>
    { }

}
