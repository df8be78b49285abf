/*
 * Declares the float form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet path.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableFloat", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of float variable", Color = @"#FFEB04FF")]
    public class SetGetVariableFloat : SetGetVariableAbstract<float>
    { }

}
