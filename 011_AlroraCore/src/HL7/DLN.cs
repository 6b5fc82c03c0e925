/*
 * Holds three child nodes, an ST, an IS and a DT at positions 1 to 3, created lazily with this DLN
 * as Parent.
 */
namespace Alrora.Core.HL7
{
    public class DLN : HL7Node
    {
        private ST licenseNumber;
        private IS issuingStateProvinceCountry;
        private DT expirationDate;

        /// <summary>
        /// Reading any of these getters creates the child if it is absent, so even a read-only walk
        /// leaves the fields populated.
        /// </summary>
        public ST LicenseNumber_01 => this.licenseNumber ?? (this.licenseNumber = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public IS IssuingStateProvinceCountry_02 => this.issuingStateProvinceCountry ?? (this.issuingStateProvinceCountry = new IS {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public DT ExpirationDate_03 => this.expirationDate ?? (this.expirationDate = new DT {
            Parent = ((HL7Node)(this)),
            Position = 3
        });
    }
}
