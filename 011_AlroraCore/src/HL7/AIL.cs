using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Appointment Information - Location Resource
    /// </summary>
    public class AIL : BaseSegment
    {
        /// <summary>
        /// "AIL" must match this class. The fields below follow this segment's own numbering, not
        /// AIG's.
        /// </summary>
        public AIL() : base("AIL") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID - AIL
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_AIL_01
        {
            get
            {
                // The wrapper is created on first read and cached. The 1 must match the summary's
                // Field Number.
                return _setID_AIL_01 ?? (_setID_AIL_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_AIL_01;
        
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
        /// Element Name: Location Resource ID
        /// Element Type: Multiple Element
        /// Data Type is PL
        /// </summary>
        public FieldNodeList<PL> LocationResourceID_03
        {
            get
            {
                // Field 3 repeats here, so it is a FieldNodeList of PL bound to position 3, unlike
                // the single Resource ID in AIG.
                return _locationResourceID_03 ?? (_locationResourceID_03 = new FieldNodeList<PL>(Segment, 3));
            }
        }

        FieldNodeList<PL> _locationResourceID_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Location Type - AIL
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE LocationType_AIL_04
        {
            get
            {
                // The 4 must equal the summary's Field Number. Changing it redirects every read
                // and write.
                return _locationType_AIL_04 ?? (_locationType_AIL_04 = new CWE { Position = 4, Segment = Segment });
            }
        }

        CWE _locationType_AIL_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Location Group
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE LocationGroup_05
        {
            get
            {
                // Location Group is a single CWE at 5 in this segment, not a list.
                return _locationGroup_05 ?? (_locationGroup_05 = new CWE { Position = 5, Segment = Segment });
            }
        }

        CWE _locationGroup_05;
        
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
                // The start time sits at 6 here, two places earlier than in AIG, because field 3
                // carries the resource itself.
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
                // The units at 8 go with the offset at 7, and the two are set separately.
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
                // Filler Status Code is at 12, the last typed field in this segment.
                return _fillerStatusCode_12 ?? (_fillerStatusCode_12 = new CWE { Position = 12, Segment = Segment });
            }
        }

        CWE _fillerStatusCode_12;
    }
}
