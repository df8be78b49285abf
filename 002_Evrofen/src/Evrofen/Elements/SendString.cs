/*
 * String variant of the link send element, with all behaviour inherited from SendAbstract<string>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "SendString", Path = "Utils/Link", Tooltip = "Send string value to another element", Color = "#FF9900FF")]
    public class SendString : SendAbstract<string> { }
}
