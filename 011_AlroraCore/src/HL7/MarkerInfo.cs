namespace Alrora.Core.HL7
{
    /// <summary>
    /// Contains information about text in a source string that needs to be overwritten.
    /// This is typically used for HL7 streaming to write the future offset of various
    /// elements of the HL7 protocol when they are known.
    /// </summary>
    /// <remarks>
    /// This structure contains 2 pieces of data. The StartOffset indicates where in the source
    /// string the text begins.  The Length indicates how long the available text is at that offset.
    /// </remarks>
    public struct MarkerInfo
    {
        /// <summary>
        /// The offset in the string where the value that needs to be overwritten was found.
        /// This is the beginning index in the string
        /// </summary>
        public readonly int StartOffset;

        /// <summary>The length of the text that needs to be overwritten</summary>
        public readonly int Length;

        /// <summary>
        /// Initialise a new instance of the <see cref="T:Alrora.Core.HL7.MarkerInfo" /> structure
        /// </summary>
        /// <param name="start">The beginning index of the text</param>
        /// <param name="length">The length of the string</param>
        public MarkerInfo(int start, int length)
        {
            // Both values are fixed at construction. For example, MarkerInfo(10, 6) marks the six
            // characters at offsets 10 through 15, which can later be overwritten once their final
            // value is known.
            this.StartOffset = start;
            this.Length = length;
        }
    }
}
