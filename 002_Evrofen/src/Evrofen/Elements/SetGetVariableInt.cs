/*
 * Declares the int form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet path.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableInt", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of int variable", Color = @"#FFEB04FF")]
    public class SetGetVariableInt : SetGetVariableAbstract<int>
    { }

}
