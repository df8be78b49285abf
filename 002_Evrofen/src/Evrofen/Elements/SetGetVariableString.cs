/*
 * Declares the string form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet path.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableString", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of string variable", Color = @"#FFEB04FF")]
    public class SetGetVariableString : SetGetVariableAbstract<string>
    { }

}
