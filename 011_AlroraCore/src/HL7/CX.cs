/*
 * Models a node with ten typed child nodes at positions 1 through 10, each exposed by a read-only
 * property whose numeric suffix matches its position. Every property creates its child on first
 * read, sets the child's Parent to this CX and its Position to the suffix, stores it in the
 * matching private field and returns that same instance on later reads. No child exists until its
 * property is read, so merely reading a property creates that child.
 */
namespace Alrora.Core.HL7
{
    public partial class CX : HL7Node
    {
        /// <summary>
        /// Each backing field stays null until its matching property is first read; nothing else in
        /// this class assigns them.
        /// </summary>
        private ST idNumber;
        private ST identifierCheckDigit;
        private ID checkDigitScheme;
        private HD assigningAuthority;
        private ID identifierTypeCode;
        private HD assigningFacility;
        private DT effectiveDate;
        private DT expirationDate;
        private CWE assigningJurisdiction;
        private CWE assigningAgencyOrDepartment;

        /// <summary>
        /// The ?? operator assigns the field inside the expression, so the first read both creates
        /// and stores the node. For example, two reads of IDNumber_01 return one ST with Position
        /// 1.
        /// </summary>
        public ST IDNumber_01 => this.idNumber ?? (this.idNumber = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public ST IdentifierCheckDigit_02 => this.identifierCheckDigit ?? (this.identifierCheckDigit = new ST {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public ID CheckDigitScheme_03 => this.checkDigitScheme ?? (this.checkDigitScheme = new ID {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public HD AssigningAuthority_04 => this.assigningAuthority ?? (this.assigningAuthority = new HD {
            Parent = ((HL7Node)(this)),
            Position = 4
        });

        public ID IdentifierTypeCode_05 => this.identifierTypeCode ?? (this.identifierTypeCode = new ID {
            Parent = ((HL7Node)(this)),
            Position = 5
        });

        public HD AssigningFacility_06 => this.assigningFacility ?? (this.assigningFacility = new HD {
            Parent = ((HL7Node)(this)),
            Position = 6
        });

        /// <summary>
        /// EffectiveDate_07 and ExpirationDate_08 share the DT type but keep separate fields, so
        /// they are distinct nodes with Positions 7 and 8.
        /// </summary>
        public DT EffectiveDate_07 => this.effectiveDate ?? (this.effectiveDate = new DT {
            Parent = ((HL7Node)(this)),
            Position = 7
        });

        public DT ExpirationDate_08 => this.expirationDate ?? (this.expirationDate = new DT {
            Parent = ((HL7Node)(this)),
            Position = 8
        });

        public CWE AssigningJurisdiction_09 => this.assigningJurisdiction ?? (this.assigningJurisdiction = new CWE {
            Parent = ((HL7Node)(this)),
            Position = 9
        });

        public CWE AssigningAgencyOrDepartment_10 => this.assigningAgencyOrDepartment ?? (this.assigningAgencyOrDepartment = new CWE {
            Parent = ((HL7Node)(this)),
            Position = 10
        });
    }
}
