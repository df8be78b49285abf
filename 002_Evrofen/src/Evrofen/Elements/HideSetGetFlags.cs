/*
 * In SetGetPoints, None keeps every point, HideSet drops the set points, HideGet the get points.
 */
namespace Evrofen.Elements
{
    public enum HideSetGetFlags
    {
        None,
        HideSet,
        HideGet,
    }
}
