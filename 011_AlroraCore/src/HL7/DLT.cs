/*
 * Holds four lazily created children: an NR at position 1, NM nodes at positions 2 and 4, and an
 * ID at position 3, each parented to this DLT.
 */
namespace Alrora.Core.HL7
{
    public class DLT : HL7Node
    {
        private NR normalRange;
        private NM numericThreshold;
        private ID changeComputation;
        private NM daysRetained;

        public NR NormalRange_01 => this.normalRange ?? (this.normalRange = new NR {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        /// <summary>
        /// NumericThreshold_02 and DaysRetained_04 share the NM type but use separate fields, so
        /// each returns its own node with its own Position.
        /// </summary>
        public NM NumericThreshold_02 => this.numericThreshold ?? (this.numericThreshold = new NM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public ID ChangeComputation_03 => this.changeComputation ?? (this.changeComputation = new ID {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public NM DaysRetained_04 => this.daysRetained ?? (this.daysRetained = new NM {
            Parent = ((HL7Node)(this)),
            Position = 4
        });
    }
}
