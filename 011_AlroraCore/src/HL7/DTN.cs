/*
 * Holds an IS at position 1 and an NM at position 2, each created once on first read with this DTN
 * as Parent.
 */
namespace Alrora.Core.HL7
{
    public class DTN : HL7Node
    {
        private IS dayType;
        private NM numberOfDays;

        public IS DayType_01 => this.dayType ?? (this.dayType = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public NM NumberOfDays_02 => this.numberOfDays ?? (this.numberOfDays = new NM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
