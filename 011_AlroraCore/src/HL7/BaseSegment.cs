namespace Alrora.Core.HL7
{
    /// <summary>
    /// Base of the typed segments (PID, MSH, OBR...): a typed view over an HL7Segment. The fields
    /// of the derived class read and write that segment, so changes show in its message.
    /// </summary>
    public class BaseSegment
    {
        private readonly string segmentName;
        private HL7Segment segment;

        /// <param name="segmentName">The name of the segments this class types</param>
        public BaseSegment(string segmentName)
        {
            this.segmentName = segmentName;
        }

        /// <summary>The name of the segment</summary>
        public string SegmentName
        {
            get { return segment != null ? segment.SegmentName : segmentName; }
        }

        /// <summary>
        /// The segment read and written. A typed segment made on its own gets a new, empty segment
        /// of its name on first use (which can then be appended to a message).
        /// </summary>
        public HL7Segment Segment
        {
            get { return segment ?? (segment = new HL7Segment(segmentName)); }
            set { segment = value; }
        }

        /// <summary>The value of a field of the segment</summary>
        public string this[int field]
        {
            get { return Segment[field]; }
            set { Segment[field] = value; }
        }

        /// <summary>The position of the segment in its message, or -1 when it is in none</summary>
        public int IndexOf(BaseSegment baseSegment)
        {
            HL7Segment seg = baseSegment.Segment;
            if (seg.Message == null)
                return -1;
            return seg.Message.Segments.IndexOf(seg);
        }

        /// <summary>Creates the field at the position on first use</summary>
        protected void createField<T>(ref T field, int position) where T : HL7Node, new()
        {
            if (field == null)
                field = new T { Segment = Segment, Ordinal = position };
        }

        /// <summary>Creates the repeating field at the position on first use</summary>
        protected void createField<T>(ref FieldNodeList<T> field, int position) where T : HL7Node, new()
        {
            if (field == null)
                field = new FieldNodeList<T>(Segment, position);
        }
    }
}
