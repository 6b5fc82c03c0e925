namespace Alrora.Core.HL7
{
    /// <summary>
    /// Used by HL7Parser when Seeking values
    /// </summary>
    public class SeekInfo
    {
        public SeekResult SeekResult { get; set; }
        public int StartOffset { get; set; }
        public HL7Path Path { get; set; }
        /// <summary>
        /// The field the parser was on after the seek. SeekValues compares it to the sought field
        /// to decide whether more repeats follow.
        /// </summary>
        public int NextField { get; set; }
        public string Value { get; set; }
        public override string ToString()
        {
            return string.Format("[{0}, Result: '{1}', At Offset: '{2}', Path '{3}']", Value, SeekResult, StartOffset, Path);
        }
    }

    /// <summary>
    /// The result of an HL7 Seek operation.
    /// </summary>
    public enum SeekResult
    {
        /// <summary>
        /// SegmentNotFound and Fail share 0, so they compare equal and either name may print for
        /// that value.
        /// </summary>
        SegmentNotFound = 0, Fail = 0,
        NotFound = 1,
        Found = 2,
    }
}
