/*
 * Holds a DTM at position 1 and a CWE at position 2, each created on first read with this DIN as
 * Parent and then reused.
 */
namespace Alrora.Core.HL7
{
    public class DIN : HL7Node
    {
        private DTM date;
        private CWE institutionName;

        public DTM Date_01 => this.date ?? (this.date = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public CWE InstitutionName_02 => this.institutionName ?? (this.institutionName = new CWE {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
