/*
 * VSObject variant of the link send element, with all behaviour inherited from
 * SendAbstract<VSObject>.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "SendVSObject", Path = "Utils/Link", Tooltip = "Send VSObject value to another element",  Color = "#FF9900FF")]
    public class SendVSObject : SendAbstract<VSObject> { }
}
