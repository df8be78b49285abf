using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// The «if equal» branch: the points of IfConditionAbstract with equality as the condition.
    /// </summary>
    public abstract class IfEqualAbstract<T> : IfConditionAbstract<T>
    {
        protected sealed override bool Compare(T first, T second)
        {
            return CompareEqual(first, second);
        }

        protected virtual bool CompareEqual(T first, T second)
        {
            return Equals(first, second);
        }
    }
}
