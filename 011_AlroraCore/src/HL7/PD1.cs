/*
 * Exposes 22 fields of the segment coded "PD1" through getters that build each field object on
 * first read and cache it. A new field receives its position number and the segment's current
 * Segment value, and later reads return the same object. Positions 1, 3, 4, 10, 14 and 15 are
 * list-typed and built through the FieldNodeList constructor; the remaining sixteen are single
 * fields set by object initializers. Several codes and their effective dates sit at separate
 * positions, such as 11 with 18 and 16 with 17, and no getter reads or links another field.
 */
namespace Alrora.Core.HL7 {
    
    public class PD1 : BaseSegment
    {
        /// <summary>
        /// Backing fields start null and are written only by their own getter, so a non-null field
        /// means the property has been read.
        /// </summary>
        private FieldNodeList<IS> livingDependency;
        
        private IS livingArrangement;
        
        private FieldNodeList<XON> patientPrimaryFacility;
        
        private FieldNodeList<XCN> patientPrimaryCareProvider;
        
        private IS studentIndicator;
        
        private IS handicap;
        
        private IS livingWillCode;
        
        private IS organDonorCode;
        
        private ID separateBill;
        
        private FieldNodeList<CX> duplicatePatient;
        
        private CWE publicityCode;
        
        private ID protectionIndicator;
        
        private DT protectionIndicatorEffectiveDate;
        
        private FieldNodeList<XON> placeOfWorship;
        
        private FieldNodeList<CWE> advanceDirectiveCode;
        
        private IS immunizationRegistryStatus;
        
        private DT immunizationRegistryStatusEffectiveDate;
        
        private DT publicityCodeEffectiveDate;
        
        private IS militaryBranch;
        
        private IS militaryRankGrade;
        
        private IS militaryStatus;
        
        private DT advanceDirectiveLastVerifiedDate;
        
        /// <summary>
        /// Only the segment code reaches the base; the 22 fields are created lazily.
        /// </summary>
        public PD1() : 
                base("PD1") {
        }

        public FieldNodeList<IS> LivingDependency_01
        {
            get {
                // The first position is itself a list: a FieldNodeList<IS> built from Segment and
                // 1. A second read returns the same list object.
                return this.livingDependency = this.livingDependency ?? new FieldNodeList<IS>(Segment, 1);
            }
        }
        
        public IS LivingArrangement_02
        {
            get {
                return this.livingArrangement = this.livingArrangement ?? new IS { Position = 2, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<XON> PatientPrimaryFacility_03
        {
            get {
                // Positions 3 and 4 are adjacent lists of different element types, XON and XCN.
                // The backing field for 4 has a shorter name than the property
                // PatientPrimaryCareProviderNameIDNo_04.
                return this.patientPrimaryFacility = this.patientPrimaryFacility ?? new FieldNodeList<XON>(Segment, 3);
            }
        }
        
        public FieldNodeList<XCN> PatientPrimaryCareProviderNameIDNo_04
        {
            get {
                return this.patientPrimaryCareProvider = this.patientPrimaryCareProvider ?? new FieldNodeList<XCN>(Segment, 4);
            }
        }
        
        public IS StudentIndicator_05
        {
            get {
                return this.studentIndicator = this.studentIndicator ?? new IS { Position = 5, Segment = this.Segment };
            }
        }
        
        public IS Handicap_06
        {
            get {
                return this.handicap = this.handicap ?? new IS { Position = 6, Segment = this.Segment };
            }
        }
        
        public IS LivingWillCode_07
        {
            get {
                return this.livingWillCode = this.livingWillCode ?? new IS { Position = 7, Segment = this.Segment };
            }
        }
        
        public IS OrganDonorCode_08
        {
            get {
                return this.organDonorCode = this.organDonorCode ?? new IS { Position = 8, Segment = this.Segment };
            }
        }
        
        public ID SeparateBill_09
        {
            get {
                // Positions 9 and 12 are the only ID fields. The effective date for 12 lives at 13
                // as a DT.
                return this.separateBill = this.separateBill ?? new ID { Position = 9, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<CX> DuplicatePatient_10
        {
            get {
                return this.duplicatePatient = this.duplicatePatient ?? new FieldNodeList<CX>(Segment, 10);
            }
        }
        
        public CWE PublicityCode_11
        {
            get {
                // The publicity code at 11 is a single CWE whose effective date is a DT at 18,
                // seven positions later. They are separate objects, so writing one leaves the
                // other untouched.
                return this.publicityCode = this.publicityCode ?? new CWE { Position = 11, Segment = this.Segment };
            }
        }
        
        public ID ProtectionIndicator_12
        {
            get {
                return this.protectionIndicator = this.protectionIndicator ?? new ID { Position = 12, Segment = this.Segment };
            }
        }
        
        public DT ProtectionIndicatorEffectiveDate_13
        {
            get {
                return this.protectionIndicatorEffectiveDate = this.protectionIndicatorEffectiveDate ?? new DT { Position = 13, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<XON> PlaceOfWorship_14
        {
            get {
                // Positions 14 and 15 are consecutive lists, and 14 reuses the XON element type of
                // position 3.
                return this.placeOfWorship = this.placeOfWorship ?? new FieldNodeList<XON>(Segment, 14);
            }
        }
        
        public FieldNodeList<CWE> AdvanceDirectiveCode_15
        {
            get {
                return this.advanceDirectiveCode = this.advanceDirectiveCode ?? new FieldNodeList<CWE>(Segment, 15);
            }
        }
        
        public IS ImmunizationRegistryStatus_16
        {
            get {
                // Immunization registry status at 16 is IS, and its effective date follows at 17.
                return this.immunizationRegistryStatus = this.immunizationRegistryStatus ?? new IS { Position = 16, Segment = this.Segment };
            }
        }
        
        public DT ImmunizationRegistryStatusEffectiveDate_17
        {
            get {
                return this.immunizationRegistryStatusEffectiveDate = this.immunizationRegistryStatusEffectiveDate ?? new DT { Position = 17, Segment = this.Segment };
            }
        }
        
        public DT PublicityCodeEffectiveDate_18
        {
            get {
                return this.publicityCodeEffectiveDate = this.publicityCodeEffectiveDate ?? new DT { Position = 18, Segment = this.Segment };
            }
        }
        
        public IS MilitaryBranch_19
        {
            get {
                // Positions 19, 20 and 21 are consecutive IS fields, kept apart only by their
                // numbers.
                return this.militaryBranch = this.militaryBranch ?? new IS { Position = 19, Segment = this.Segment };
            }
        }
        
        public IS MilitaryRankGrade_20
        {
            get {
                return this.militaryRankGrade = this.militaryRankGrade ?? new IS { Position = 20, Segment = this.Segment };
            }
        }
        
        public IS MilitaryStatus_21
        {
            get {
                return this.militaryStatus = this.militaryStatus ?? new IS { Position = 21, Segment = this.Segment };
            }
        }
        
        public DT AdvanceDirectiveLastVerifiedDate_22
        {
            get {
                // Position 22 is the last and the fourth DT, after 13, 17 and 18.
                return this.advanceDirectiveLastVerifiedDate = this.advanceDirectiveLastVerifiedDate ?? new DT { Position = 22, Segment = this.Segment };
            }
        }
    }
}
