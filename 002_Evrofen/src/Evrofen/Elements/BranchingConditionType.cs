/*
 * Names five comparisons: equality, strictly less or more, and their inclusive forms.
 */
namespace Evrofen.Elements
{
    public enum BranchingConditionType
    {
        Equal,
        Less,
        More,
        LessEqual,
        MoreEqual,
    }
}
