namespace Alrora.Core
{
    /// <summary>
    /// Specifies the content invariance of a document or document part.
    /// </summary>
    public enum InvariantType
    {
        /// <summary>
        /// Doc or doc part is not content variant signaled by a non-hidden invariant.
        /// </summary>
        Invariant,

        /// <summary>
        /// Invariance is achieved by ignoring the evaluation of nested properties.
        /// </summary>
        EvaluatePropertiesWithinThisComplexType
    }
}
