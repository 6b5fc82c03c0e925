using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Appointment Request
    /// </summary>
    public class ARQ : BaseSegment
    {
        /// <summary>
        /// "ARQ" must match this class. It has 25 positions, and several are repeating lists.
        /// </summary>
        public ARQ() : base("ARQ") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Placer Appointment ID
        /// Element Type: Single Element
        /// Data Type is EI
        /// </summary>
        public EI PlacerAppointmentID_01
        {
            get
            {
                // Created on first read and cached. The 1 must match the Field Number in the
                // summary.
                return _placerAppointmentID_01 ?? (_placerAppointmentID_01 = new EI { Position = 1, Segment = Segment });
            }
        }

        EI _placerAppointmentID_01;
        
        /// <summary>
        /// Field Number: 2
        /// Element Name: Filler Appointment ID
        /// Element Type: Single Element
        /// Data Type is EI
        /// </summary>
        public EI FillerAppointmentID_02
        {
            get
            {
                // The filler ID at 2 is distinct from the placer ID at 1, and each has its own
                // cached EI.
                return _fillerAppointmentID_02 ?? (_fillerAppointmentID_02 = new EI { Position = 2, Segment = Segment });
            }
        }

        EI _fillerAppointmentID_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Occurrence Number
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM OccurrenceNumber_03
        {
            get
            {
                // Occurrence number is a numeric NM at 3.
                return _occurrenceNumber_03 ?? (_occurrenceNumber_03 = new NM { Position = 3, Segment = Segment });
            }
        }

        NM _occurrenceNumber_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Placer Group Number
        /// Element Type: Single Element
        /// Data Type is EI
        /// </summary>
        public EI PlacerGroupNumber_04
        {
            get
            {
                return _placerGroupNumber_04 ?? (_placerGroupNumber_04 = new EI { Position = 4, Segment = Segment });
            }
        }

        EI _placerGroupNumber_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Schedule ID
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE ScheduleID_05
        {
            get
            {
                // Schedule ID at 5 is a CWE, unlike the EI identifiers at 1, 2 and 4.
                return _scheduleID_05 ?? (_scheduleID_05 = new CWE { Position = 5, Segment = Segment });
            }
        }

        CWE _scheduleID_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Request Event Reason
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE RequestEventReason_06
        {
            get
            {
                return _requestEventReason_06 ?? (_requestEventReason_06 = new CWE { Position = 6, Segment = Segment });
            }
        }

        CWE _requestEventReason_06;
        
        /// <summary>
        /// Field Number: 7
        /// Element Name: Appointment Reason
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AppointmentReason_07
        {
            get
            {
                return _appointmentReason_07 ?? (_appointmentReason_07 = new CWE { Position = 7, Segment = Segment });
            }
        }

        CWE _appointmentReason_07;
        
        /// <summary>
        /// Field Number: 8
        /// Element Name: Appointment Type
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AppointmentType_08
        {
            get
            {
                return _appointmentType_08 ?? (_appointmentType_08 = new CWE { Position = 8, Segment = Segment });
            }
        }

        CWE _appointmentType_08;
        
        /// <summary>
        /// Field Number: 9
        /// Element Name: Appointment Duration
        /// Element Type: Single Element
        /// Data Type is NM
        /// </summary>
        public NM AppointmentDuration_09
        {
            get
            {
                // The duration at 9 pairs with its units at 10, and each is set separately.
                return _appointmentDuration_09 ?? (_appointmentDuration_09 = new NM { Position = 9, Segment = Segment });
            }
        }

        NM _appointmentDuration_09;
        
        /// <summary>
        /// Field Number: 10
        /// Element Name: Appointment Duration Units
        /// Element Type: Single Element
        /// Data Type is CNE
        /// </summary>
        public CNE AppointmentDurationUnits_10
        {
            get
            {
                return _appointmentDurationUnits_10 ?? (_appointmentDurationUnits_10 = new CNE { Position = 10, Segment = Segment });
            }
        }

        CNE _appointmentDurationUnits_10;
        
        /// <summary>
        /// Field Number: 11
        /// Element Name: Requested Start Date/Time Range
        /// Element Type: Multiple Element
        /// Data Type is DR
        /// </summary>
        public FieldNodeList<DR> RequestedStartDateTimeRange_11
        {
            get
            {
                // Requested start ranges repeat as a FieldNodeList of DR at 11, one entry per
                // range.
                return _requestedStartDateTimeRange_11 ?? (_requestedStartDateTimeRange_11 = new FieldNodeList<DR>(Segment, 11));
            }
        }

        FieldNodeList<DR> _requestedStartDateTimeRange_11;
        
        /// <summary>
        /// Field Number: 12
        /// Element Name: Priority - ARQ
        /// Element Type: Single Element
        /// Data Type is ST
        /// </summary>
        public ST Priority_ARQ_12
        {
            get
            {
                // Priority is a single ST at 12.
                return _priority_ARQ_12 ?? (_priority_ARQ_12 = new ST { Position = 12, Segment = Segment });
            }
        }

        ST _priority_ARQ_12;
        
        /// <summary>
        /// Field Number: 13
        /// Element Name: Repeating Interval
        /// Element Type: Single Element
        /// Data Type is RI
        /// </summary>
        public RI RepeatingInterval_13
        {
            get
            {
                // The interval at 13 is an RI, while its duration at 14 is plain ST text.
                return _repeatingInterval_13 ?? (_repeatingInterval_13 = new RI { Position = 13, Segment = Segment });
            }
        }

        RI _repeatingInterval_13;
        
        /// <summary>
        /// Field Number: 14
        /// Element Name: Repeating Interval Duration
        /// Element Type: Single Element
        /// Data Type is ST
        /// </summary>
        public ST RepeatingIntervalDuration_14
        {
            get
            {
                return _repeatingIntervalDuration_14 ?? (_repeatingIntervalDuration_14 = new ST { Position = 14, Segment = Segment });
            }
        }

        ST _repeatingIntervalDuration_14;
        
        /// <summary>
        /// Field Number: 15
        /// Element Name: Placer Contact Person
        /// Element Type: Multiple Element
        /// Data Type is XCN
        /// </summary>
        public FieldNodeList<XCN> PlacerContactPerson_15
        {
            get
            {
                // Placer contact person, phone and address at 15, 16 and 17 are separate lists.
                // Entries at the same index are not linked by this code.
                return _placerContactPerson_15 ?? (_placerContactPerson_15 = new FieldNodeList<XCN>(Segment, 15));
            }
        }

        FieldNodeList<XCN> _placerContactPerson_15;
        
        /// <summary>
        /// Field Number: 16
        /// Element Name: Placer Contact Phone Number
        /// Element Type: Multiple Element
        /// Data Type is XTN
        /// </summary>
        public FieldNodeList<XTN> PlacerContactPhoneNumber_16
        {
            get
            {
                return _placerContactPhoneNumber_16 ?? (_placerContactPhoneNumber_16 = new FieldNodeList<XTN>(Segment, 16));
            }
        }

        FieldNodeList<XTN> _placerContactPhoneNumber_16;
        
        /// <summary>
        /// Field Number: 17
        /// Element Name: Placer Contact Address
        /// Element Type: Multiple Element
        /// Data Type is XAD
        /// </summary>
        public FieldNodeList<XAD> PlacerContactAddress_17
        {
            get
            {
                return _placerContactAddress_17 ?? (_placerContactAddress_17 = new FieldNodeList<XAD>(Segment, 17));
            }
        }

        FieldNodeList<XAD> _placerContactAddress_17;
        
        /// <summary>
        /// Field Number: 18
        /// Element Name: Placer Contact Location
        /// Element Type: Single Element
        /// Data Type is PL
        /// </summary>
        public PL PlacerContactLocation_18
        {
            get
            {
                // Placer contact location is a single PL at 18, not a list.
                return _placerContactLocation_18 ?? (_placerContactLocation_18 = new PL { Position = 18, Segment = Segment });
            }
        }

        PL _placerContactLocation_18;
        
        /// <summary>
        /// Field Number: 19
        /// Element Name: Entered By Person
        /// Element Type: Multiple Element
        /// Data Type is XCN
        /// </summary>
        public FieldNodeList<XCN> EnteredByPerson_19
        {
            get
            {
                // The entered-by person and phone at 19 and 20 repeat, while the location at 21 is
                // single.
                return _enteredByPerson_19 ?? (_enteredByPerson_19 = new FieldNodeList<XCN>(Segment, 19));
            }
        }

        FieldNodeList<XCN> _enteredByPerson_19;
        
        /// <summary>
        /// Field Number: 20
        /// Element Name: Entered By Phone Number
        /// Element Type: Multiple Element
        /// Data Type is XTN
        /// </summary>
        public FieldNodeList<XTN> EnteredByPhoneNumber_20
        {
            get
            {
                return _enteredByPhoneNumber_20 ?? (_enteredByPhoneNumber_20 = new FieldNodeList<XTN>(Segment, 20));
            }
        }

        FieldNodeList<XTN> _enteredByPhoneNumber_20;
        
        /// <summary>
        /// Field Number: 21
        /// Element Name: Entered By Location
        /// Element Type: Single Element
        /// Data Type is PL
        /// </summary>
        public PL EnteredByLocation_21
        {
            get
            {
                return _enteredByLocation_21 ?? (_enteredByLocation_21 = new PL { Position = 21, Segment = Segment });
            }
        }

        PL _enteredByLocation_21;
        
        /// <summary>
        /// Field Number: 22
        /// Element Name: Parent Placer Appointment ID
        /// Element Type: Single Element
        /// Data Type is EI
        /// </summary>
        public EI ParentPlacerAppointmentID_22
        {
            get
            {
                // The parent IDs at 22 and 23 mirror the placer and filler IDs at 1 and 2, each
                // bound to its own position.
                return _parentPlacerAppointmentID_22 ?? (_parentPlacerAppointmentID_22 = new EI { Position = 22, Segment = Segment });
            }
        }

        EI _parentPlacerAppointmentID_22;
        
        /// <summary>
        /// Field Number: 23
        /// Element Name: Parent Filler Appointment ID
        /// Element Type: Single Element
        /// Data Type is EI
        /// </summary>
        public EI ParentFillerAppointmentID_23
        {
            get
            {
                return _parentFillerAppointmentID_23 ?? (_parentFillerAppointmentID_23 = new EI { Position = 23, Segment = Segment });
            }
        }

        EI _parentFillerAppointmentID_23;
        
        /// <summary>
        /// Field Number: 24
        /// Element Name: Placer Order Number
        /// Element Type: Multiple Element
        /// Data Type is EI
        /// </summary>
        public FieldNodeList<EI> PlacerOrderNumber_24
        {
            get
            {
                // Order numbers at 24 and 25 repeat as FieldNodeLists of EI.
                return _placerOrderNumber_24 ?? (_placerOrderNumber_24 = new FieldNodeList<EI>(Segment, 24));
            }
        }

        FieldNodeList<EI> _placerOrderNumber_24;
        
        /// <summary>
        /// Field Number: 25
        /// Element Name: Filler Order Number
        /// Element Type: Multiple Element
        /// Data Type is EI
        /// </summary>
        public FieldNodeList<EI> FillerOrderNumber_25
        {
            get
            {
                return _fillerOrderNumber_25 ?? (_fillerOrderNumber_25 = new FieldNodeList<EI>(Segment, 25));
            }
        }

        FieldNodeList<EI> _fillerOrderNumber_25;
    }
}
