/*
 * Holds six lazily created children: an ST at position 1 followed by five NM nodes at positions 2
 * through 6, each parented to this ERL and cached in its own field.
 */
namespace Alrora.Core.HL7
{
    public class ERL : HL7Node
    {
        private ST segmentID;
        private NM segmentSequence;
        private NM fieldPosition;
        private NM fieldRepetition;
        private NM componentNumber;
        private NM subComponentNumber;

        public ST SegmentID_01 => this.segmentID ?? (this.segmentID = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        /// <summary>
        /// The five NM getters differ only in field and Position. For example, ComponentNumber_05
        /// yields an NM with Position 5 and Sub_ComponentNumber_06 one with Position 6.
        /// </summary>
        public NM SegmentSequence_02 => this.segmentSequence ?? (this.segmentSequence = new NM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public NM FieldPosition_03 => this.fieldPosition ?? (this.fieldPosition = new NM {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public NM FieldRepetition_04 => this.fieldRepetition ?? (this.fieldRepetition = new NM {
            Parent = ((HL7Node)(this)),
            Position = 4
        });

        public NM ComponentNumber_05 => this.componentNumber ?? (this.componentNumber = new NM {
            Parent = ((HL7Node)(this)),
            Position = 5
        });

        public NM Sub_ComponentNumber_06 => this.subComponentNumber ?? (this.subComponentNumber = new NM {
            Parent = ((HL7Node)(this)),
            Position = 6
        });
    }
}
