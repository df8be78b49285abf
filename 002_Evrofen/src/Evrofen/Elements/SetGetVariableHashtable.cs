/*
 * Declares the Hashtable form of SetGetVariableAbstract, listed under Utils/Variable/SetGet, with
 * no members of its own.
 */
using System.Collections;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableHashtable", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of hashtable variable", Color = @"#FFEB04FF")]
    public class SetGetVariableHashtable : SetGetVariableAbstract<Hashtable>
    { }

}
