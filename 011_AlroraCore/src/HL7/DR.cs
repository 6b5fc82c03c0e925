/*
 * Holds two DTM children at positions 1 and 2 in separate fields, so the start and end getters
 * never return the same node; each is created on first read.
 */
namespace Alrora.Core.HL7
{
    public partial class DR : HL7Node
    {
        private DTM rangeStartDateTime;
        private DTM rangeEndDateTime;

        public DTM RangeStartDateTime_01 => this.rangeStartDateTime ?? (this.rangeStartDateTime = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public DTM RangeEndDateTime_02 => this.rangeEndDateTime ?? (this.rangeEndDateTime = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
