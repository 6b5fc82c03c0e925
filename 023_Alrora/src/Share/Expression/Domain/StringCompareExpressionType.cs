namespace Alrora.Share.Expression.Domain
{
    /// <summary>
    /// Used for string comparisons
    /// </summary>
    public enum StringCompareExpressionType
    {
        /// <summary>
        /// Ways a string can be matched: regex, like pattern, or substring.
        /// </summary>
        Regex,
        Like,
        Contains
    }
}
