/*
 * Carries one parse diagnostic as event arguments: its location as an offset and length, an
 * optional HL7 path, its text, and whether it is flagged as an error. The constructor builds
 * Message from the given text, path and offset, and the unformatted text is not kept.
 */
using System;

namespace Alrora.Core.HL7
{
    public class ParserError : EventArgs
    {
        private int _position;
        private int _length;
        private string _message;
        private HL7Path? _path;
        private bool _isError;

        /// <summary>
        /// All properties have private setters, so an instance cannot change once constructed.
        /// </summary>
        public int Position
        {
            get { return _position; }
            private set { _position = value; }
        }

        public int Length
        {
            get { return _length; }
            private set { _length = value; }
        }

        public string Message
        {
            get { return _message; }
            private set { _message = value; }
        }

        public HL7Path? HL7Path
        {
            get { return _path; }
            private set { _path = value; }
        }

        public bool IsError
        {
            get { return _isError; }
            private set { _isError = value; }
        }

        public ParserError(string message, HL7Path? path, int position, int length, bool isError)
        {
            this.HL7Path = path;
            this.Position = position;
            this.Length = length;
            // Example: "bad value" at position 12 with no path gives "bad value at offset 12".
            // With a path, the path's text and a colon come first.
            this.Message = path == null ? string.Format("{0} at offset {1}", message, this.Position) :
                string.Format("{0}: {1} at offset {2}", path.Value.ToString(), message, this.Position);
            this.IsError = isError;
        }

        public override string ToString()
        {
            return this.Message;
        }
    }
}
