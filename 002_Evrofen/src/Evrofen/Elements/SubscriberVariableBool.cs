/*
 * Declares the bool form of SubscriberVariableAbstract, listed under Utils/Variable/Subscriber
 * with no members.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableBool", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of bool variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableBool : SubscriberVariableAbstract<bool>
    { }

}
