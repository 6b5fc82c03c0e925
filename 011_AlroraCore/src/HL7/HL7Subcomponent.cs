namespace Alrora.Core.HL7
{
    /// <summary>
    /// The leaf of the HL7 object model: one subcomponent value, held both decoded and as the
    /// escaped text written to the message.
    /// </summary>
    public class HL7Subcomponent
    {
        private string value = string.Empty;
        private string escapedValue = string.Empty;

        public HL7Component Component { get; internal set; }

        public int Index { get; internal set; }

        public int Offset { get; set; }

        /// <summary>The decoded value; setting it escapes it with the message's encoding characters</summary>
        public string Value
        {
            get { return value; }
            set
            {
                HL7Segment segment = GetSegment();
                EncodingCharacters encoding = segment != null && segment.Message != null ? segment.Message.EncodingCharacters : EncodingCharacters.Default;
                SetValue(value, encoding.EscapeValue(value ?? string.Empty), true);
            }
        }

        public string EscapedValue
        {
            get { return escapedValue; }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(escapedValue); }
        }

        public HL7Path Path
        {
            get
            {
                HL7Repeat repeat = Component?.Repeat;
                HL7Field field = repeat?.Field;
                HL7Segment segment = field?.Segment;
                return new HL7Path(segment?.SegmentName ?? "", segment?.Repeat ?? 1, field?.Index ?? 0, repeat?.Index ?? 1, Component?.Index ?? 1, Index);
            }
        }

        public HL7Segment GetSegment()
        {
            return Component?.GetSegment();
        }

        /// <summary>Sets the decoded and escaped value; change marks the segment dirty</summary>
        internal void SetValue(string value, string escapedValue, bool change)
        {
            this.value = value ?? string.Empty;
            this.escapedValue = escapedValue ?? string.Empty;
            if (change)
            {
                HL7Segment segment = GetSegment();
                if (segment != null)
                    segment.IsDirty = true;
            }
        }

        public void InternalSetSubcomponent(string value, string escapedValue, bool change)
        {
            SetValue(value, escapedValue, change);
        }

        public override string ToString()
        {
            return value;
        }
    }
}
