/*
 * Declares the List<object> form of SetGetVariableAbstract, listed under Utils/Variable/SetGet,
 * with no members of its own.
 */
using System.Collections.Generic;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableList", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of List<object> variable", Color = @"#FFEB04FF")]
    public class SetGetVariableList : SetGetVariableAbstract<List<object>>
    { }

}
