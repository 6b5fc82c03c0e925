/*
 * Holds sixteen lazily created children at positions 1 to 16: IS nodes at 1 to 3 and 5 to 8, an HD
 * at 4, ST nodes at 9 to 13 and 16, and ID nodes at 14 and 15. Each getter builds its child on
 * first read with this LA2 as Parent, stores it in the matching field and returns that instance
 * afterwards. Positions 1 to 8 match the LA1 layout, while positions 9 onward hold individual
 * nodes in place of the single AD that LA1 keeps at position 9.
 */
namespace Alrora.Core.HL7
{
    public class LA2 : HL7Node
    {
        /// <summary>
        /// Each field stays null until its getter is first read; none is set anywhere else in this
        /// class.
        /// </summary>
        private IS pointOfCare;
        private IS room;
        private IS bed;
        private HD facility;
        private IS locationStatus;
        private IS patientLocationType;
        private IS building;
        private IS floor;
        private ST streetAddress;
        private ST otherDesignation;
        private ST city;
        private ST stateOrProvince;
        private ST zipOrPostalCode;
        private ID country;
        private ID addressType;
        private ST otherGeographicDesignation;

        public IS PointOfCare_01 => this.pointOfCare ?? (this.pointOfCare = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public IS Room_02 => this.room ?? (this.room = new IS {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public IS Bed_03 => this.bed ?? (this.bed = new IS {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public HD Facility_04 => this.facility ?? (this.facility = new HD {
            Parent = ((HL7Node)(this)),
            Position = 4
        });

        public IS LocationStatus_05 => this.locationStatus ?? (this.locationStatus = new IS {
            Parent = ((HL7Node)(this)),
            Position = 5
        });

        public IS PatientLocationType_06 => this.patientLocationType ?? (this.patientLocationType = new IS {
            Parent = ((HL7Node)(this)),
            Position = 6
        });

        public IS Building_07 => this.building ?? (this.building = new IS {
            Parent = ((HL7Node)(this)),
            Position = 7
        });

        public IS Floor_08 => this.floor ?? (this.floor = new IS {
            Parent = ((HL7Node)(this)),
            Position = 8
        });

        /// <summary>
        /// StreetAddress_09 is an ST at position 9, so code moving from LA1 must not expect an AD
        /// there.
        /// </summary>
        public ST StreetAddress_09 => this.streetAddress ?? (this.streetAddress = new ST {
            Parent = ((HL7Node)(this)),
            Position = 9
        });

        public ST OtherDesignation_10 => this.otherDesignation ?? (this.otherDesignation = new ST {
            Parent = ((HL7Node)(this)),
            Position = 10
        });

        public ST City_11 => this.city ?? (this.city = new ST {
            Parent = ((HL7Node)(this)),
            Position = 11
        });

        public ST StateOrProvince_12 => this.stateOrProvince ?? (this.stateOrProvince = new ST {
            Parent = ((HL7Node)(this)),
            Position = 12
        });

        public ST ZipOrPostalCode_13 => this.zipOrPostalCode ?? (this.zipOrPostalCode = new ST {
            Parent = ((HL7Node)(this)),
            Position = 13
        });

        /// <summary>
        /// Country_14 and AddressType_15 are separate ID nodes, told apart only by field and
        /// Position.
        /// </summary>
        public ID Country_14 => this.country ?? (this.country = new ID {
            Parent = ((HL7Node)(this)),
            Position = 14
        });

        public ID AddressType_15 => this.addressType ?? (this.addressType = new ID {
            Parent = ((HL7Node)(this)),
            Position = 15
        });

        /// <summary>
        /// OtherGeographicDesignation_16 is the last child; no getter here uses a position above
        /// 16.
        /// </summary>
        public ST OtherGeographicDesignation_16 => this.otherGeographicDesignation ?? (this.otherGeographicDesignation = new ST {
            Parent = ((HL7Node)(this)),
            Position = 16
        });
    }
}
