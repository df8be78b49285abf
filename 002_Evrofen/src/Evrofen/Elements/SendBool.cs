/*
 * Bool variant of the link send element, with all behaviour inherited from SendAbstract<bool>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "SendBool", Path = "Utils/Link", Tooltip = "Send bool value to another element", Color = "#FF9900FF")]
    public class SendBool : SendAbstract<bool> { }
}
