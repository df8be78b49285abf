/*
 * Closes the generic Variable base over List<object>, listed under the Variable/Dynamic path.
 */
using DorvoRix;
using System.Collections.Generic;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "List", Path = @"Variable/Dynamic", Tooltip = @"Variable of List<object> type", Color = @"#00FFFFFF")]
    public class VariableList : Variable<List<object>>
    { }

}
