/*
 * Gives lazily created access to five fields of the segment coded "OVR": two CWE codes at
 * positions 1 and 2, a TX comment at 3, and two XCN entries at 4 and 5. Each getter builds its
 * field with its position and the segment's Segment value on first read, caches it, and returns
 * that same object afterwards.
 */
namespace Alrora.Core.HL7 {
    
    public class OVR : BaseSegment
    {
        private CWE overrideType;
        
        private CWE overrideCode;
        
        private TX overrideComments;
        
        private XCN overrideEnteredBy;
        
        private XCN overrideAuthorizedBy;
        
        public OVR() : 
                base("OVR") {
        }

        public CWE BusinessRuleOverrideType_01
        {
            get {
                // Positions 1 and 2 are both CWE, so the type gives no protection if their numbers
                // are swapped.
                return this.overrideType = this.overrideType ?? new CWE { Position = 1, Segment = this.Segment };
            }
        }
        
        public CWE BusinessRuleOverrideCode_02
        {
            get {
                return this.overrideCode = this.overrideCode ?? new CWE { Position = 2, Segment = this.Segment };
            }
        }
        
        public TX OverrideComments_03
        {
            get {
                return this.overrideComments = this.overrideComments ?? new TX { Position = 3, Segment = this.Segment };
            }
        }
        
        /// <summary>
        /// Positions 4 and 5 share the XCN type, so only the Position value tells them apart. Swapping
        /// the numbers would silently exchange the two fields.
        /// </summary>
        public XCN OverrideEnteredBy_04
        {
            get {
                return this.overrideEnteredBy = this.overrideEnteredBy ?? new XCN { Position = 4, Segment = this.Segment };
            }
        }
        
        public XCN OverrideAuthorizedBy_05
        {
            get {
                return this.overrideAuthorizedBy = this.overrideAuthorizedBy ?? new XCN { Position = 5, Segment = this.Segment };
            }
        }
    }
}
