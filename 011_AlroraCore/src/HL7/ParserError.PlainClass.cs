/*
 * Describes one problem found by HL7Parser: a message, an optional HL7Path, and the start index
 * and length in the parsed text. IsError separates errors, which make the Message setter throw,
 * from warnings.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// Message metadata when processing HL7Parser
    /// </summary>
    public class ParserError
    {
        public ParserError(string message, HL7Path? path, int startIndex, int length, bool isError)
        {
            IsError = isError;
            Message = message;
            Path = path;
            StartIndex = startIndex;
            Length = length;
        }

        public bool IsError { get; private set; }
        public string Message { get; private set; }
        public HL7Path? Path { get; private set; }
        public int StartIndex { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// Prefixes 'Error: ' only for errors.
        /// </summary>
        public override string ToString()
        {
            return $"{(IsError ? "Error: " : "")}{Message}";
        }
    }
}
