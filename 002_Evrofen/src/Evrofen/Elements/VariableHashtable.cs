/*
 * Closes the generic Variable base over Hashtable, listed under the Variable/Dynamic path.
 */
using DorvoRix;
using System.Collections;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Hashtable", Path = @"Variable/Dynamic", Tooltip = @"Variable of Hashtable type", Color = @"#00FFFFFF")]
    public class VariableHashtable : Variable<Hashtable>
    { }

}
