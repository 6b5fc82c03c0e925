using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Appointment Information - General Resource
    /// </summary>
    public class AIG : BaseSegment
    {
        /// <summary>
        /// The name passed to the base constructor is the segment identifier this class reads and
        /// writes. It must stay "AIG" to match the class and the field numbers below.
        /// </summary>
        public AIG() : base("AIG") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID - AIG
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_AIG_01
        {
            get
            {
                // The field object is built on the first read and cached, so later reads return
                // the same instance. The 1 given to Position must equal the Field Number in the
                // summary, or reads and writes go to another position.
                return _setID_AIG_01 ?? (_setID_AIG_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_AIG_01;
        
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
                // Built once and cached. It is bound to this segment's Segment at field 2, so
                // setting a value through it acts on this segment.
                return _segmentActionCode_02 ?? (_segmentActionCode_02 = new ID { Position = 2, Segment = Segment });
            }
        }

        ID _segmentActionCode_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Resource ID
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE ResourceID_03
        {
            get
            {
                // The 3 must match the summary's Field Number. If two properties shared a number,
                // both would address the same field.
                return _resourceID_03 ?? (_resourceID_03 = new CWE { Position = 3, Segment = Segment });
            }
        }

        CWE _resourceID_03;
        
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
                return _resourceType_04 ?? (_resourceType_04 = new CWE { Position = 4, Segment = Segment });
            }
        }

        CWE _resourceType_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Resource Group
        /// Element Type: Multiple Element
        /// Data Type is CWE
        /// </summary>
        public FieldNodeList<CWE> ResourceGroup_05
        {
            get
            {
                // A repeating field is wrapped in a FieldNodeList built from the segment and
                // position 5, not in a single node. Keep the two arguments in this order.
                return _resourceGroup_05 ?? (_resourceGroup_05 = new FieldNodeList<CWE>(Segment, 5));
            }
        }

        FieldNodeList<CWE> _resourceGroup_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Resource Quantity
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM ResourceQuantity_06
        {
            get
            {
                // Reading this property creates the NM wrapper at field 6 if none exists yet.
                // Nothing is created for fields that are never accessed.
                return _resourceQuantity_06 ?? (_resourceQuantity_06 = new NM { Position = 6, Segment = Segment });
            }
        }

        NM _resourceQuantity_06;
        
        /// <summary>
        /// Field Number: 7
        /// Element Name: Resource Quantity Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE ResourceQuantityUnits_07
        {
            get
            {
                return _resourceQuantityUnits_07 ?? (_resourceQuantityUnits_07 = new CNE { Position = 7, Segment = Segment });
            }
        }

        CNE _resourceQuantityUnits_07;
        
        /// <summary>
        /// Field Number: 8
        /// Element Name: Start Date/Time
        /// Element Type: Single Element
        /// Data Type is DTM
        /// </summary>
        public DTM StartDateTime_08
        {
            get
            {
                // The DTM wrapper is bound to position 8. The offset and its units follow at 9 and
                // 10 as separate fields.
                return _startDateTime_08 ?? (_startDateTime_08 = new DTM { Position = 8, Segment = Segment });
            }
        }

        DTM _startDateTime_08;
        
        /// <summary>
        /// Field Number: 9
        /// Element Name: Start Date/Time Offset
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM StartDateTimeOffset_09
        {
            get
            {
                return _startDateTimeOffset_09 ?? (_startDateTimeOffset_09 = new NM { Position = 9, Segment = Segment });
            }
        }

        NM _startDateTimeOffset_09;
        
        /// <summary>
        /// Field Number: 10
        /// Element Name: Start Date/Time Offset Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE StartDateTimeOffsetUnits_10
        {
            get
            {
                // The units are a separate CNE field at 10, paired with the NM offset at 9.
                return _startDateTimeOffsetUnits_10 ?? (_startDateTimeOffsetUnits_10 = new CNE { Position = 10, Segment = Segment });
            }
        }

        CNE _startDateTimeOffsetUnits_10;
        
        /// <summary>
        /// Field Number: 11
        /// Element Name: Duration
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM Duration_11
        {
            get
            {
                // Duration at 11 pairs with its units at 12, and the two are read and set
                // independently.
                return _duration_11 ?? (_duration_11 = new NM { Position = 11, Segment = Segment });
            }
        }

        NM _duration_11;
        
        /// <summary>
        /// Field Number: 12
        /// Element Name: Duration Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE DurationUnits_12
        {
            get
            {
                return _durationUnits_12 ?? (_durationUnits_12 = new CNE { Position = 12, Segment = Segment });
            }
        }

        CNE _durationUnits_12;
        
        /// <summary>
        /// Field Number: 13
        /// Element Name: Allow Substitution Code
        /// Element Type: Single Element
        /// Data Type is IS
        /// </summary>
        public IS AllowSubstitutionCode_13
        {
            get
            {
                return _allowSubstitutionCode_13 ?? (_allowSubstitutionCode_13 = new IS { Position = 13, Segment = Segment });
            }
        }

        IS _allowSubstitutionCode_13;
        
        /// <summary>
        /// Field Number: 14
        /// Element Name: Filler Status Code
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE FillerStatusCode_14
        {
            get
            {
                // This is the last field this class exposes. Positions past 14 have no typed
                // accessor here.
                return _fillerStatusCode_14 ?? (_fillerStatusCode_14 = new CWE { Position = 14, Segment = Segment });
            }
        }

        CWE _fillerStatusCode_14;
    }
}
