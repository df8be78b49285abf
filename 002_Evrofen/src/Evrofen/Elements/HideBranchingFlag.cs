/*
 * Three choices: hide no branching points, the external ones, or the internal ones.
 */
namespace Evrofen.Elements
{
    public enum HideBranchingFlag
    {
        None,
        HideExternal,
        HideInternal,
    }
}
