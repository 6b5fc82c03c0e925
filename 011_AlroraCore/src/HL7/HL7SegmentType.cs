namespace Alrora.Core.HL7
{
    /// <summary>
    /// Specifies the type of segment read.
    /// </summary>
    public enum HL7SegmentType
    {
        /// <summary>
        /// Segment that is not valid for this purpose.
        /// </summary>
        /// <remarks>
        /// The raw value of the segment may still be read if necessary.
        /// </remarks>
        Invalid,

        /// <summary>
        /// Standard MSH segment used to identify a message.
        /// </summary>
        Normal,

        /// <summary>
        /// Message starts with a MSH.
        /// </summary>
        MSH,

        /// <summary>
        /// Message starts with a batch header.
        /// </summary>
        BHS,

        /// <summary>
        /// Message starts with a file header.
        /// </summary>
        FHS
    }
}
