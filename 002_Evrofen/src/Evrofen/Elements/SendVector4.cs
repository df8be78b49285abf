/*
 * Vector4 variant of the link send element; its empty body inherits everything from
 * SendAbstract<Vector4>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SendVector4", Path = "Utils/Link", Tooltip = "Send Vector4 value to another element", Color = "#FF9900FF")]
    public class SendVector4 : SendAbstract<Vector4> { }
}
