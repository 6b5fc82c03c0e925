/*
 * Holds an ST at position 1, NM nodes at positions 2 and 3, and a CWE at position 4, each created
 * on first read and parented to this ELD.
 */
namespace Alrora.Core.HL7
{
    public class ELD : HL7Node
    {
        private ST segmentID;
        private NM segmentSequence;
        private NM fieldPosition;
        private CWE codeIdentifyingError;

        public ST SegmentID_01 => this.segmentID ?? (this.segmentID = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        /// <summary>
        /// SegmentSequence_02 and FieldPosition_03 are separate NM nodes in their own fields, told
        /// apart by Position 2 versus 3.
        /// </summary>
        public NM SegmentSequence_02 => this.segmentSequence ?? (this.segmentSequence = new NM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public NM FieldPosition_03 => this.fieldPosition ?? (this.fieldPosition = new NM {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public CWE CodeIdentifyingError_04 => this.codeIdentifyingError ?? (this.codeIdentifyingError = new CWE {
            Parent = ((HL7Node)(this)),
            Position = 4
        });
    }
}
