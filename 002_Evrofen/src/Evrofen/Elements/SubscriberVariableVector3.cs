/*
 * Declares the Vector3 form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members of its own.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableVector3", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of Vector3 variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableVector3 : SubscriberVariableAbstract<Vector3>
    { }

}
