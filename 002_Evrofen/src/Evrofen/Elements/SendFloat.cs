/*
 * Float variant of the link send element, with all behaviour inherited from SendAbstract<float>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "SendFloat", Path = "Utils/Link", Tooltip = "Send float value to another element",  Color = "#FF9900FF")]
    public class SendFloat : SendAbstract<float> { }
}
