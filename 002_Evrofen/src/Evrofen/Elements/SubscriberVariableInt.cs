/*
 * Declares the int form of SubscriberVariableAbstract, listed under Utils/Variable/Subscriber with
 * no members.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableInt", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of int variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableInt : SubscriberVariableAbstract<int>
    { }

}
