/*
 * Closes the generic Variable base over int under Variable/Base.
 */
using DorvoRix;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Int", Path = @"Variable/Base", Tooltip = @"Variable of int type", Color = @"#00FFFFFF")]
    public class VariableInt : Variable<int>
    { }

}
