/*
 * Holds a CWE at position 1 and a DTM at position 2; each getter builds its child once, with this
 * DLD as Parent, and returns the cached node afterwards.
 */
namespace Alrora.Core.HL7
{
    public class DLD : HL7Node
    {
        private CWE dischargeToLocation;
        private DTM effectiveDate;

        public CWE DischargeToLocation_01 => this.dischargeToLocation ?? (this.dischargeToLocation = new CWE {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public DTM EffectiveDate_02 => this.effectiveDate ?? (this.effectiveDate = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
