using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Appointment Information
    /// </summary>
    public class AIS : BaseSegment
    {
        /// <summary>
        /// "AIS" must match this class. Field 3 identifies a service, not a resource.
        /// </summary>
        public AIS() : base("AIS") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID - AIS
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_AIS_01
        {
            get
            {
                // Created lazily and cached. The number must match the Field Number in the
                // summary.
                return _setID_AIS_01 ?? (_setID_AIS_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_AIS_01;
        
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
        /// Element Name: Universal Service Identifier
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE UniversalServiceIdentifier_03
        {
            get
            {
                // The service identifier is a single CWE at 3.
                return _universalServiceIdentifier_03 ?? (_universalServiceIdentifier_03 = new CWE { Position = 3, Segment = Segment });
            }
        }

        CWE _universalServiceIdentifier_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Start Date/Time
        /// Element Type: Single Element
        /// Data Type is DTM
        /// </summary>
        public DTM StartDateTime_04
        {
            get
            {
                // The start time sits at 4 here, earlier than in AIL and AIP because there is only
                // one identifying field before it.
                return _startDateTime_04 ?? (_startDateTime_04 = new DTM { Position = 4, Segment = Segment });
            }
        }

        DTM _startDateTime_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Start Date/Time Offset
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM StartDateTimeOffset_05
        {
            get
            {
                return _startDateTimeOffset_05 ?? (_startDateTimeOffset_05 = new NM { Position = 5, Segment = Segment });
            }
        }

        NM _startDateTimeOffset_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Start Date/Time Offset Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE StartDateTimeOffsetUnits_06
        {
            get
            {
                // The offset units at 6 go with the offset at 5.
                return _startDateTimeOffsetUnits_06 ?? (_startDateTimeOffsetUnits_06 = new CNE { Position = 6, Segment = Segment });
            }
        }

        CNE _startDateTimeOffsetUnits_06;
        
        /// <summary>
        /// Field Number: 7
        /// Element Name: Duration
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM Duration_07
        {
            get
            {
                return _duration_07 ?? (_duration_07 = new NM { Position = 7, Segment = Segment });
            }
        }

        NM _duration_07;
        
        /// <summary>
        /// Field Number: 8
        /// Element Name: Duration Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE DurationUnits_08
        {
            get
            {
                // Duration units at 8 go with the duration at 7.
                return _durationUnits_08 ?? (_durationUnits_08 = new CNE { Position = 8, Segment = Segment });
            }
        }

        CNE _durationUnits_08;
        
        /// <summary>
        /// Field Number: 9
        /// Element Name: Allow Substitution Code
        /// Element Type: Single Element
        /// Data Type is IS
        /// </summary>
        public IS AllowSubstitutionCode_09
        {
            get
            {
                return _allowSubstitutionCode_09 ?? (_allowSubstitutionCode_09 = new IS { Position = 9, Segment = Segment });
            }
        }

        IS _allowSubstitutionCode_09;
        
        /// <summary>
        /// Field Number: 10
        /// Element Name: Filler Status Code
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE FillerStatusCode_10
        {
            get
            {
                return _fillerStatusCode_10 ?? (_fillerStatusCode_10 = new CWE { Position = 10, Segment = Segment });
            }
        }

        CWE _fillerStatusCode_10;
        
        /// <summary>
        /// Field Number: 11
        /// Element Name: Placer Supplemental Service Information
        /// Element Type: Multiple Element
        /// Data Type is CWE
        /// </summary>
        public FieldNodeList<CWE> PlacerSupplementalServiceInformation_11
        {
            get
            {
                // The two supplemental lists at 11 and 12 are separate FieldNodeLists, each bound
                // to its own position.
                return _placerSupplementalServiceInformation_11 ?? (_placerSupplementalServiceInformation_11 = new FieldNodeList<CWE>(Segment, 11));
            }
        }

        FieldNodeList<CWE> _placerSupplementalServiceInformation_11;
        
        /// <summary>
        /// Field Number: 12
        /// Element Name: Filler Supplemental Service Information
        /// Element Type: Multiple Element
        /// Data Type is CWE
        /// </summary>
        public FieldNodeList<CWE> FillerSupplementalServiceInformation_12
        {
            get
            {
                // The filler list at 12 is distinct from the placer list at 11, and neither shares
                // entries with the other.
                return _fillerSupplementalServiceInformation_12 ?? (_fillerSupplementalServiceInformation_12 = new FieldNodeList<CWE>(Segment, 12));
            }
        }

        FieldNodeList<CWE> _fillerSupplementalServiceInformation_12;
    }
}
