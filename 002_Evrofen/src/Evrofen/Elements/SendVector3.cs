/*
 * Vector3 variant of the link send element; its empty body inherits everything from
 * SendAbstract<Vector3>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SendVector3", Path = "Utils/Link", Tooltip = "Send Vector3 value to another element",  Color = "#FF9900FF")]
    public class SendVector3 : SendAbstract<Vector3> { }
}
