/*
 * Declares the Color form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members of its own.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableColor", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of Color variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableColor : SubscriberVariableAbstract<Color>
    { }

}
