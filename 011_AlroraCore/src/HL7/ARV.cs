using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Access Restriction
    /// </summary>
    public class ARV : BaseSegment
    {
        /// <summary>
        /// "ARV" must match this class. Its Set ID property has no segment suffix, unlike the other
        /// segments.
        /// </summary>
        public ARV() : base("ARV") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_01
        {
            get
            {
                // Built once and cached, at field number 1 to match the summary.
                return _setID_01 ?? (_setID_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_01;
        
        /// <summary>
        /// Field Number: 2
        /// Element Name: Access Restriction Action Code
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE AccessRestrictionActionCode_02
        {
            get
            {
                // The action code is a CNE at 2, while the restricted value at 3 is a CWE.
                return _accessRestrictionActionCode_02 ?? (_accessRestrictionActionCode_02 = new CNE { Position = 2, Segment = Segment });
            }
        }

        CNE _accessRestrictionActionCode_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Access Restriction Value
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AccessRestrictionValue_03
        {
            get
            {
                return _accessRestrictionValue_03 ?? (_accessRestrictionValue_03 = new CWE { Position = 3, Segment = Segment });
            }
        }

        CWE _accessRestrictionValue_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Access Restriction Reason
        /// Element Type: Multiple Element
        /// Data Type is CWE
        /// </summary>
        public FieldNodeList<CWE> AccessRestrictionReason_04
        {
            get
            {
                // Reasons repeat as a FieldNodeList of CWE at 4.
                return _accessRestrictionReason_04 ?? (_accessRestrictionReason_04 = new FieldNodeList<CWE>(Segment, 4));
            }
        }

        FieldNodeList<CWE> _accessRestrictionReason_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Special Access Restriction Instructions
        /// Element Type: Multiple Element
        /// Data Type is ST
        /// </summary>
        public FieldNodeList<ST> SpecialAccessRestrictionInstructions_05
        {
            get
            {
                // Special instructions repeat as plain ST text at 5.
                return _specialAccessRestrictionInstructions_05 ?? (_specialAccessRestrictionInstructions_05 = new FieldNodeList<ST>(Segment, 5));
            }
        }

        FieldNodeList<ST> _specialAccessRestrictionInstructions_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Access Restriction Date Range
        /// Element Type: Single Element
        /// Data Type is DR
        /// </summary>
        public DR AccessRestrictionDateRange_06
        {
            get
            {
                // Here a single DR wrapper holds the whole range at 6, whereas ARQ uses a
                // repeating DR list.
                return _accessRestrictionDateRange_06 ?? (_accessRestrictionDateRange_06 = new DR { Position = 6, Segment = Segment });
            }
        }

        DR _accessRestrictionDateRange_06;
    }
}
