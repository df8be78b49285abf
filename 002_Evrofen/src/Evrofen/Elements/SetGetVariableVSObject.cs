/*
 * Declares the VSObject form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet
 * path.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableVSObject", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of VSObject variable", Color = @"#FFEB04FF")]
    public class SetGetVariableVSObject : SetGetVariableAbstract<VSObject>
    { }

}
