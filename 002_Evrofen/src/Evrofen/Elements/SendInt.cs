/*
 * Int variant of the link send element, inheriting everything from SendAbstract<int>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "SendInt", Path = "Utils/Link", Tooltip = "Send int value to another element", Color = "#FF9900FF")]
    public class SendInt : SendAbstract<int> { }
}
