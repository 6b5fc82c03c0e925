/*
 * Lists the operators a binary expression node can carry: logical, comparison, arithmetic, power,
 * membership and null coalescing.
 */
namespace Alrora.Share.Expression.Domain
{
    /// <summary>
    /// Used for binary expressions e.g: 2 * 3
    /// </summary>
    public enum BinaryExpressionType
    {
        And,
        Or,
        NotEqual,
        LesserOrEqual,
        GreaterOrEqual,
        Lesser,
        Greater,
        Equal,
        Minus,
        Plus,
        Modulo,
        Div,
        Times,
        Pow,
        In,
        NullCoalesce
    }
}
