/*
 * Declares the float form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableFloat", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of float variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableFloat : SubscriberVariableAbstract<float>
    { }

}
