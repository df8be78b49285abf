/*
 * Declares the string form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members.
 */
namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableString", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of string variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableString : SubscriberVariableAbstract<string>
    { }

}
