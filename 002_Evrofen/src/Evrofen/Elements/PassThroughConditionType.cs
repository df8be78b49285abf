/*
 * Four pass-through conditions named for all values true, all false, one true or one false.
 */
namespace Evrofen.Elements
{
    public enum PassThroughConditionType
    {
        AllTrue,
        AllFalse,
        OneTrue,
        OneFalse,
    }
}
