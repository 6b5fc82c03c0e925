namespace Alrora.Core
{
    /// <summary>
    /// Specifies a diff operation performed when comparing strings.
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// Removed difference
        /// </summary>
        DELETE,

        /// <summary>
        /// Inserted difference
        /// </summary>
        INSERT,

        /// <summary>
        /// No change found
        /// </summary>
        EQUAL,

        /// <summary>
        /// Mixed change fount - deleted as well as inserted values.
        /// </summary>
        MIXED,

        /// <summary>
        /// <para>Do not compare text.</para>
        /// <para>Represents skipped comparisons, which are completed by an external comparison process or algorithm.</para>
        /// </summary>
        SKIPPED
    }
}
