/*
 * Presents the parser's current position as HL7 coordinates plus the value found there. The
 * message text and encoding characters are read from the owning parser.
 */
using System;
using System.Linq;
using System.Text;

namespace Alrora.Core.HL7
{
    public partial class ParserState
    {
        private readonly HL7Parser _parser;
        private int _repeat;
        private int _component;
        private int _subcomponent;

        public string Message
        {
            get
            {
                return this._parser.Message;
            }
        }

        public bool IsSegmentPath
        {
            // Field 0 means the position is on the segment itself rather than inside a field.
            get { return this.Field == 0; }
        }

        /// <summary>
        /// The value with its escape sequences decoded by the parser's encoding characters.
        /// </summary>
        public string DecodedValue
        {
            get 
            {
                // Without a parser, the raw Value is returned as it stands.
                return this._parser == null ? this.Value : this._parser.EncodingCharacters.UnescapeValue(this.Value);
            }
        }

        public HL7Path Path
        {
            // For a segment position, field, repeat, component and subcomponent are left out of
            // the path.
            get { return this.Field == 0 ? new HL7Path(this.Segment, this.SegmentRepeat) : 
                new HL7Path(this.Segment, this.SegmentRepeat, Field, Repeat, Component, Subcomponent); }
        }

        public bool Equals(HL7Path path)
        {
            // Segment names match case-insensitively, so "pid" equals "PID". Every numeric
            // coordinate must match exactly.
            return (this.Field == path.Field &&
                this.Repeat == path.Repeat &&
                this.Component == path.Component &&
                this.Subcomponent == path.Subcomponent &&
                this.SegmentRepeat == path.SegmentRepeat &&
                string.Compare(this.Segment, path.Segment, StringComparison.OrdinalIgnoreCase) == 0 );
        }

        public override string ToString()
        {
            // Shows the path's text, an equals sign and the raw, undecoded value in single quotes.
            return string.Format("{0}='{1}'", this.Path, this.Value);
        }
    }
}
