/*
 * Holds three lazily created child nodes, two NM at positions 1 and 3 and an MO at position 2,
 * each parented to this DDI and cached after the first read.
 */
namespace Alrora.Core.HL7
{
    public class DDI : HL7Node
    {
        private NM delayDays;
        private MO monetaryAmount;
        private NM numberOfDays;

        public NM DelayDays_01 => this.delayDays ?? (this.delayDays = new NM {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public MO MonetaryAmount_02 => this.monetaryAmount ?? (this.monetaryAmount = new MO {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public NM NumberOfDays_03 => this.numberOfDays ?? (this.numberOfDays = new NM {
            Parent = ((HL7Node)(this)),
            Position = 3
        });
    }
}
