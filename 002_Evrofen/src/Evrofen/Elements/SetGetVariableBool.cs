/*
 * Declares the bool form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet path.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableBool", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of bool variable", Color = @"#FFEB04FF")]
    public class SetGetVariableBool : SetGetVariableAbstract<bool>
    { }

}
