/*
 * Color variant of the link send element; its empty body inherits everything from
 * SendAbstract<Color>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SendColor", Path = "Utils/Link", Tooltip = "Send Color value to another element", Color = "#FF9900FF")]
    public class SendColor : SendAbstract<Color> { }
}
