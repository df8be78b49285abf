/*
 * Two operand kinds, integer or floating-point, declared in that order.
 */
namespace Evrofen.Elements
{
    public enum MathOperandType
    {
        Int,
        Float,
    }
}
