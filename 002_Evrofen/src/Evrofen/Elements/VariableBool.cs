/*
 * Closes the generic Variable base over bool under Variable/Base.
 */
using DorvoRix;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Bool", Path = @"Variable/Base", Tooltip = @"Variable of bool type", Color = @"#00FFFFFF")]
    public class VariableBool : Variable<bool>
    { }

}
