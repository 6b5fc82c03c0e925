/*
 * Holds the state of one collapsed region in plain read-write properties with no checks or logic:
 * MIME text, an HL7Path, original encoded and non-encoded values with a length, an offset,
 * replacement text, a mouse-over flag and an ID.
 */
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Until set, the strings and Path are null, the ints are 0 and IsMouseOver is false.
    /// </summary>
    public class CollapsedRegionTag
    {       
        private string _mime;
        public string Mime
        {
            get { return _mime; }
            set { _mime = value; }
        }
        private HL7Path _path;
        public HL7Path Path
        {
            get { return _path; }
            set { _path = value; }
        }
        /// <summary>
        /// Nothing ties this length to either original string, so any consistency between them is
        /// up to callers.
        /// </summary>
        private int _originalValueLength;
        public int OriginalValueLength
        {
            get { return _originalValueLength; }
            set { _originalValueLength = value; }
        }
        private string _originalEncodedValue;
        public string OriginalEncodedValue
        {
            get { return _originalEncodedValue; }
            set { _originalEncodedValue = value; }
        }
        private string _originalNonEncodedValue;
        public string OriginalNonEncodedValue
        {
            get { return _originalNonEncodedValue; }
            set { _originalNonEncodedValue = value; }
        }
        /// <summary>
        /// Any int is accepted here, negatives included.
        /// </summary>
        private int _offset;
        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
        private string _replacementText;
        public string ReplacementText
        {
            get { return _replacementText; }
            set { _replacementText = value; }
        }
        /// <summary>
        /// Only callers change this flag; the class never sets it itself.
        /// </summary>
        private bool _isMouseOver;
        public bool IsMouseOver
        {
            get { return _isMouseOver; }
            set { _isMouseOver = value; }
        }
        private int _id;
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
