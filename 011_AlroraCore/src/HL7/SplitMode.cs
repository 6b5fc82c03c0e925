namespace Alrora.Core.HL7
{
    /// <summary>
    /// Specifies the split behaviour when transforming a complete HL7 message to a series of numbered files
    /// </summary>
    public enum SplitMode
    {
        /// <summary>
        /// Split into N number of files, one for each X lines
        /// </summary>
        SplitByLineCount,
        /// <summary>
        /// Split into a number of files, each limited by message size
        /// </summary>
        SplitByMessageSize
    }
}
