/*
 * Exposes twelve position-tagged fields of the segment coded "ORG", each built on first read and
 * cached so repeated reads return the same object. Each getter copies its position number and the
 * segment's Segment value into the new field, then stores it in its private backing field. Nothing
 * is created in the constructor. Unlike OM7, every position here is single-valued, so no
 * FieldNodeList is used.
 */
namespace Alrora.Core.HL7 {
    
    public class ORG : BaseSegment
    {
        /// <summary>
        /// Backing fields are null until first read and are written only by their own getters.
        /// </summary>
        private SI setId;
        
        private CWE organizationUnitCode;
        
        private CWE organizationUnitTypeCode;
        
        private ID primaryOrgUnitIndicator;
        
        private CX practitionerOrgUnitIdentifier;
        
        private CWE providerTypeCode;
        
        private CWE providerClassificationCode;
        
        private CWE providerAreaOfSpecializationCode;
        
        private DR effectiveDateRange;
        
        private CWE employmentStatusCode;
        
        private ID boardApprovalIndicator;
        
        private ID primaryCarePhysicianIndicator;
        
        /// <summary>
        /// Hands the code "ORG" to BaseSegment and nothing else; field objects appear lazily.
        /// </summary>
        public ORG() : 
                base("ORG") {
        }

        /// <summary>
        /// Position 1. The numeric suffix in each property name mirrors its Position value, so keep the
        /// two in step when editing.
        /// </summary>
        public SI SetID_ORG_01
        {
            get {
                // The first read creates SI with Position 1 and the Segment value current at that
                // moment. Later reads return the cached instance, so values written through it are
                // kept.
                return this.setId = this.setId ?? new SI { Position = 1, Segment = this.Segment };
            }
        }
        
        public CWE OrganizationUnitCode_02
        {
            get {
                return this.organizationUnitCode = this.organizationUnitCode ?? new CWE { Position = 2, Segment = this.Segment };
            }
        }
        
        public CWE OrganizationUnitTypeCode_03
        {
            get {
                return this.organizationUnitTypeCode = this.organizationUnitTypeCode ?? new CWE { Position = 3, Segment = this.Segment };
            }
        }
        
        public ID PrimaryOrgUnitIndicator_04
        {
            get {
                return this.primaryOrgUnitIndicator = this.primaryOrgUnitIndicator ?? new ID { Position = 4, Segment = this.Segment };
            }
        }
        
        public CX PractitionerOrgUnitIdentifier_05
        {
            get {
                return this.practitionerOrgUnitIdentifier = this.practitionerOrgUnitIdentifier ?? new CX { Position = 5, Segment = this.Segment };
            }
        }
        
        public CWE HealthCareProviderTypeCode_06
        {
            get {
                // Positions 6, 7 and 8 are all CWE, and their backing fields drop the HealthCare
                // prefix of the property names. Only the numbers keep the three codes apart, and
                // 2, 3 and 10 share the same type as well.
                return this.providerTypeCode = this.providerTypeCode ?? new CWE { Position = 6, Segment = this.Segment };
            }
        }
        
        public CWE HealthCareProviderClassificationCode_07
        {
            get {
                return this.providerClassificationCode = this.providerClassificationCode ?? new CWE { Position = 7, Segment = this.Segment };
            }
        }
        
        public CWE HealthCareProviderAreaOfSpecializationCode_08
        {
            get {
                return this.providerAreaOfSpecializationCode = this.providerAreaOfSpecializationCode ?? new CWE { Position = 8, Segment = this.Segment };
            }
        }
        
        public DR EffectiveDateRange_09
        {
            get {
                // Position 9 is the only DR field in the class, so the whole range is held by one
                // object at one position.
                return this.effectiveDateRange = this.effectiveDateRange ?? new DR { Position = 9, Segment = this.Segment };
            }
        }
        
        public CWE EmploymentStatusCode_10
        {
            get {
                return this.employmentStatusCode = this.employmentStatusCode ?? new CWE { Position = 10, Segment = this.Segment };
            }
        }
        
        public ID BoardApprovalIndicator_11
        {
            get {
                // Positions 4, 11 and 12 are all ID, so each indicator is told apart only by its
                // number.
                return this.boardApprovalIndicator = this.boardApprovalIndicator ?? new ID { Position = 11, Segment = this.Segment };
            }
        }
        
        public ID PrimaryCarePhysicianIndicator_12
        {
            get {
                return this.primaryCarePhysicianIndicator = this.primaryCarePhysicianIndicator ?? new ID { Position = 12, Segment = this.Segment };
            }
        }
    }
}
