/*
 * Closes the generic Variable base over float under Variable/Base.
 */
using DorvoRix;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Float", Path = @"Variable/Base", Tooltip = @"Variable of float type", Color = @"#00FFFFFF")]
    public class VariableFloat : Variable<float>
    { }

}
