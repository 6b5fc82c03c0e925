using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Appointment Information - Personnel Resource
    /// </summary>
    public class AIP : BaseSegment
    {
        /// <summary>
        /// "AIP" must match this class, and its field positions mirror AIL's from 1 to 12.
        /// </summary>
        public AIP() : base("AIP") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID - AIP
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_AIP_01
        {
            get
            {
                // Built once on first read and then cached. The number given must equal the
                // summary's Field Number.
                return _setID_AIP_01 ?? (_setID_AIP_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_AIP_01;
        
        /// <summary>
        /// Field Number: 2
        /// Element Name: Segment Action Code
        /// Element Type: Single Element
        /// Data Type is ID
        /// </summary>
        public ID SegmentActionCode_02
        {
            get
            {
                return _segmentActionCode_02 ?? (_segmentActionCode_02 = new ID { Position = 2, Segment = Segment });
            }
        }

        ID _segmentActionCode_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Personnel Resource ID
        /// Element Type: Multiple Element
        /// Data Type is XCN
        /// </summary>
        public FieldNodeList<XCN> PersonnelResourceID_03
        {
            get
            {
                // Personnel Resource ID repeats, so it is a FieldNodeList of XCN at position 3,
                // built from the segment and that position.
                return _personnelResourceID_03 ?? (_personnelResourceID_03 = new FieldNodeList<XCN>(Segment, 3));
            }
        }

        FieldNodeList<XCN> _personnelResourceID_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Resource Type
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE ResourceType_04
        {
            get
            {
                // Resource Type is a single CWE at 4.
                return _resourceType_04 ?? (_resourceType_04 = new CWE { Position = 4, Segment = Segment });
            }
        }

        CWE _resourceType_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Resource Group
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE ResourceGroup_05
        {
            get
            {
                // Resource Group is a single CWE here, while in AIG it is a repeating list at 5.
                return _resourceGroup_05 ?? (_resourceGroup_05 = new CWE { Position = 5, Segment = Segment });
            }
        }

        CWE _resourceGroup_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Start Date/Time
        /// Element Type: Single Element
        /// Data Type is DTM
        /// </summary>
        public DTM StartDateTime_06
        {
            get
            {
                // Start time at 6, with its offset at 7 and the offset units at 8.
                return _startDateTime_06 ?? (_startDateTime_06 = new DTM { Position = 6, Segment = Segment });
            }
        }

        DTM _startDateTime_06;
        
        /// <summary>
        /// Field Number: 7
        /// Element Name: Start Date/Time Offset
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM StartDateTimeOffset_07
        {
            get
            {
                return _startDateTimeOffset_07 ?? (_startDateTimeOffset_07 = new NM { Position = 7, Segment = Segment });
            }
        }

        NM _startDateTimeOffset_07;
        
        /// <summary>
        /// Field Number: 8
        /// Element Name: Start Date/Time Offset Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE StartDateTimeOffsetUnits_08
        {
            get
            {
                // The units at 8 qualify the offset at 7 and are stored as their own field.
                return _startDateTimeOffsetUnits_08 ?? (_startDateTimeOffsetUnits_08 = new CNE { Position = 8, Segment = Segment });
            }
        }

        CNE _startDateTimeOffsetUnits_08;
        
        /// <summary>
        /// Field Number: 9
        /// Element Name: Duration
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM Duration_09
        {
            get
            {
                return _duration_09 ?? (_duration_09 = new NM { Position = 9, Segment = Segment });
            }
        }

        NM _duration_09;
        
        /// <summary>
        /// Field Number: 10
        /// Element Name: Duration Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE DurationUnits_10
        {
            get
            {
                // Duration units at 10 go with the duration at 9.
                return _durationUnits_10 ?? (_durationUnits_10 = new CNE { Position = 10, Segment = Segment });
            }
        }

        CNE _durationUnits_10;
        
        /// <summary>
        /// Field Number: 11
        /// Element Name: Allow Substitution Code
        /// Element Type: Single Element
        /// Data Type is IS
        /// </summary>
        public IS AllowSubstitutionCode_11
        {
            get
            {
                return _allowSubstitutionCode_11 ?? (_allowSubstitutionCode_11 = new IS { Position = 11, Segment = Segment });
            }
        }

        IS _allowSubstitutionCode_11;
        
        /// <summary>
        /// Field Number: 12
        /// Element Name: Filler Status Code
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE FillerStatusCode_12
        {
            get
            {
                // This is the last typed field in AIP. Positions past 12 have no accessor.
                return _fillerStatusCode_12 ?? (_fillerStatusCode_12 = new CWE { Position = 12, Segment = Segment });
            }
        }

        CWE _fillerStatusCode_12;
    }
}
