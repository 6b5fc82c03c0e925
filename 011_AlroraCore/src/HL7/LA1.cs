/*
 * Holds nine lazily created children: IS nodes at positions 1 to 3 and 5 to 8, an HD at position 4
 * and an AD at position 9, each parented to this LA1. Each getter fills its own private field on
 * first read and returns that node afterwards.
 */
namespace Alrora.Core.HL7
{
    public class LA1 : HL7Node
    {
        private IS pointOfCare;
        private IS room;
        private IS bed;
        private HD facility;
        private IS locationStatus;
        private IS patientLocationType;
        private IS building;
        private IS floor;
        private AD address;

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

        /// <summary>
        /// Facility_04 breaks the run of IS children, but the Position values stay contiguous from
        /// 1 to 9 regardless of type.
        /// </summary>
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
        /// Address_09 returns an AD node as a single child at position 9, with this LA1 as its
        /// Parent.
        /// </summary>
        public AD Address_09 => this.address ?? (this.address = new AD {
            Parent = ((HL7Node)(this)),
            Position = 9
        });
    }
}
