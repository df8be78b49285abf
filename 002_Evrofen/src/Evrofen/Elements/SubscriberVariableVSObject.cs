/*
 * Declares the VSObject form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableVSObject", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of VSObject variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableVSObject : SubscriberVariableAbstract<VSObject>
    { }

}
