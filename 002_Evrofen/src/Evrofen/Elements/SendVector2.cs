/*
 * Vector2 variant of the link send element; its empty body inherits everything from
 * SendAbstract<Vector2>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SendVector2", Path = "Utils/Link", Tooltip = "Send Vector2 value to another element",  Color = "#FF9900FF")]
    public class SendVector2 : SendAbstract<Vector2> { }
}
