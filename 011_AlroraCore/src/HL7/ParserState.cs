using System;
using System.Linq;
using System.Text;

namespace Alrora.Core.HL7
{
    public class ParserState
    {
        private readonly HL7Parser hl7Parser;

        private int _messageOffset;
        private int _valueLength;
        private string _decodedValue;
        private string _value;
        private State _state;
        private string _path;
        private int _segmentRepeat;
        private int _field;
        private int _repeat;
        private int _component;
        private int _subcomponent;

        private bool usesEncodingCharacters;

        internal ParserState(HL7Parser hl7Parser) 
        {
            this.hl7Parser = hl7Parser;
        }

        public string Message
        {
            get
            {
                return this.hl7Parser.Message;
            }
        }

        public State CurrentState
        {
            get { return _state; }
            internal set { _state = value; }
        }

        public string Segment
        {
            get { return _path; }
            internal set { this._path = value; }
        }

        public int SegmentRepeat
        {
            get { return _segmentRepeat; }
            internal set { _segmentRepeat = value; }
        }

        public int Field
        {
            get { return _field; }
            private set { _field = value; }
        }

        public int Repeat
        {
            get { return _repeat; }
            private set { _repeat = value; }
        }

        public int Component
        {
            get { return _component; }
            private set { _component = value; }
        }

        public int Subcomponent
        {
            get { return _subcomponent; }
            private set { _subcomponent = value; }
        }

        internal bool UsesEncodingCharacters
        {
            get { return usesEncodingCharacters; }
            set { this.usesEncodingCharacters = value; }
        }

        public bool IsSegmentPath
        {
            get { return this.Field == 0; }
        }

        public string DecodedValue
        {
            get 
            {
                // Both cached strings are cleared by SetValue, so they are computed at most once
                // per position.
                if (_decodedValue == null)
                {
                    // An offset plus length past the end of the message yields empty rather than
                    // unescaping a truncated range; Value instead clamps the length.
                    if (_valueLength == 0 || _messageOffset + _valueLength > this.hl7Parser.Message.Length)
                        _decodedValue = string.Empty;
                    else
                        _decodedValue = this.UsesEncodingCharacters ? 
                            this.hl7Parser.EncodingCharacters.UnescapeValue(this.hl7Parser.Message, _messageOffset, _valueLength) : this.Value;
                }
                
                return _decodedValue; 
            }
        }

        public string Value
        {
            get 
            {
                if (_value == null)
                {
                    // A negative or out-of-range offset, or a zero or negative length, gives an
                    // empty value rather than an exception.
                    if (_messageOffset < 0 || _messageOffset >= this.hl7Parser.Message.Length || _valueLength <= 0)
                        _value = string.Empty;
                    else
                    {
                        //When we finish the MSH fields, we can get a valueLength larger than the rest of the message (if the terminating \r is missing)
                        int maxLen = (this.hl7Parser.Message.Length - _messageOffset);
                        // Clamps to the message end, e.g. offset 95 with length 10 in a
                        // 100-character message reads 5 characters.
                        int valueLength = _valueLength > maxLen ? maxLen : _valueLength;
                        // Control characters are only filtered when encoding characters are in
                        // use; otherwise the raw substring is returned unchanged.
                        _value = this.UsesEncodingCharacters ? GetValue(_messageOffset, valueLength) : this.hl7Parser.Message.Substring(_messageOffset, valueLength);
                    }
                }
                
                return _value;
            }
        }

        private string GetValue(int start, int length)
        {
            StringBuilder sb = new StringBuilder(length);
            for (int i = start; i < start + length; i++)
            {
                char c = this.hl7Parser.Message[i];
                // Keeps tab and every character from space upward; each other control character
                // becomes one space, so the value length never changes.
                if (c > 31 || c == 9 /*tab*/)
                    sb.Append(c);
                else
                {
                    // Reported as a warning at the exact message offset with length 1, and parsing
                    // continues.
                    this.hl7Parser.OnError(string.Format("Illegal character {0:x2} was replace with the space character", (int)c), this.Path, i, 1, false);
                    sb.Append(' ');
                }
            }

            return sb.ToString();
        }

        public HL7Path Path
        {
            // Field 0 means the state points at the segment itself, so the path carries only
            // segment name and repeat.
            get { return this.Field == 0 ? new HL7Path(this.Segment, this.SegmentRepeat) : 
                new HL7Path(this.Segment, this.SegmentRepeat, Field, Repeat, Component, Subcomponent); }
        }

        public bool Equals(HL7Path path)
        {
            // Segment names compare case-insensitively while all indices must match exactly.
            return (this.Field == path.Field &&
                this.Repeat == path.Repeat &&
                this.Component == path.Component &&
                this.Subcomponent == path.Subcomponent &&
                this.SegmentRepeat == path.SegmentRepeat &&
                string.Compare(this.Segment, path.Segment, StringComparison.OrdinalIgnoreCase) == 0 );
        }

        /// <summary>
        /// Changing the path does not reset the cached value; SetValue must be called for the new
        /// position.
        /// </summary>
        internal void SetPath(int field, int repeat, int component, int subcomponent)
        {
            this.Field = field;
            this.Repeat = repeat;
            this.Component = component;
            this.Subcomponent = subcomponent;
        }
       
        internal void SetValue(int messageOffset, int length)
        {
            // Clears both caches so Value and DecodedValue are recomputed from the new range.
            _value = _decodedValue = null;
            _messageOffset = messageOffset;
            this._valueLength = length;
        }

        public int Offset
        {
            get { return _messageOffset; }
        }

        public int Length
        {
            get { return _valueLength; }
        }

        public override string ToString()
        {
            return string.Format("{0}='{1}'", this.Path, this.Value);
        }
    }
}
