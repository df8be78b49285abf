/*
 * Declares the Vector4 form of SubscriberVariableAbstract, listed under the
 * Utils/Variable/Subscriber path, adding no members of its own.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SubscriberVariableVector4", Path = @"Utils/Variable/Subscriber", Tooltip = @"Subscriber for an event of setting and changing the value of Vector4 variable", Color = @"#FFEB04FF")]
    public class SubscriberVariableVector4 : SubscriberVariableAbstract<Vector4>
    { }

}
