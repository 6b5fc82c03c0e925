namespace Alrora.Share.Expression.Domain
{
    /// <summary>
    /// Used for unary expression types e.g: -7 and !a
    /// </summary>
    public enum UnaryExpressionType
    {
        /// <summary>
        /// Not is logical negation, as in !a, and Negate is arithmetic, as in -7.
        /// </summary>
        Not,
        Negate
    }

    /// <summary>
    /// Value types Integer,String,DateTime,Float,and Boolean
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// Value kinds an expression can produce.
        /// </summary>
        Integer,
        String,
        DateTime,
        Float,
        Boolean
    }

    
}
