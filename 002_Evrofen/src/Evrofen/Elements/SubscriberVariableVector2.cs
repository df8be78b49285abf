/*
 * Declares the Vector2 form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members of its own.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableVector2", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of Vector2 variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableVector2 : SubscriberVariableAbstract<Vector2>
    { }

}
