/*
 * Holds an IS at position 1, an ID at position 2 and a DTM at position 3, each lazily created with
 * this ICD as Parent and cached in its field, so later reads return the same node.
 */
namespace Alrora.Core.HL7
{
    public class ICD : HL7Node
    {
        private IS certificationPatientType;
        private ID certificationRequired;
        private DTM dateTimeCertificationRequired;

        public IS CertificationPatientType_01 => this.certificationPatientType ?? (this.certificationPatientType = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public ID CertificationRequired_02 => this.certificationRequired ?? (this.certificationRequired = new ID {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public DTM DateTimeCertificationRequired_03 => this.dateTimeCertificationRequired ?? (this.dateTimeCertificationRequired = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 3
        });
    }
}
