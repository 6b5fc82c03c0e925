namespace Alrora.Core.HL7
{
    using System;

    /// <summary>
    /// Typed view of one SCH segment. Single-value fields are built lazily and cached, like the
    /// other segments. The repeating fields 11, 12, 14, 16, 18, 20, 21, 26 and 27 are exposed as
    /// lists tied to their position.
    /// </summary>
    public class SCH : BaseSegment
    {
        /// <summary>
        /// Placer Appointment ID (EI)
        /// </summary>
        private EI _PlacerAppointmentID_01;
        /// <summary>
        /// Filler Appointment ID (EI)
        /// </summary>
        private EI _FillerAppointmentID_02;
        /// <summary>
        /// Occurrence Number (NM)
        /// </summary>
        private NM _OccurrenceNumber_03;
        /// <summary>
        /// Placer Group Number (EI)
        /// </summary>
        private EI _PlacerGroupNumber_04;
        /// <summary>
        /// Schedule ID (CWE)
        /// </summary>
        private CWE _ScheduleID_05;
        /// <summary>
        /// Event Reason (CWE)
        /// </summary>
        private CWE _EventReason_06;
        /// <summary>
        /// Appointment Reason (CWE)
        /// </summary>
        private CWE _AppointmentReason_07;
        /// <summary>
        /// Appointment Type (CWE)
        /// </summary>
        private CWE _AppointmentType_08;
        /// <summary>
        /// Appointment Duration (NM)
        /// </summary>
        private NM _AppointmentDuration_09;
        /// <summary>
        /// Appointment Duration Units (CNE)
        /// </summary>
        private CNE _AppointmentDurationUnits_10;
        /// <summary>
        /// Appointment Timing Quantity (TQ)
        /// </summary>
        private FieldNodeList<TQ> _AppointmentTimingQuantity_11;
        /// <summary>
        /// Placer Contact Person (XCN)
        /// </summary>
        private FieldNodeList<XCN> _PlacerContactPerson_12;
        /// <summary>
        /// Placer Contact Phone Number (XTN)
        /// </summary>
        private XTN _PlacerContactPhoneNumber_13;
        /// <summary>
        /// Placer Contact Address (XAD)
        /// </summary>
        private FieldNodeList<XAD> _PlacerContactAddress_14;
        /// <summary>
        /// Placer Contact Location (PL)
        /// </summary>
        private PL _PlacerContactLocation_15;
        /// <summary>
        /// Filler Contact Person (XCN)
        /// </summary>
        private FieldNodeList<XCN> _FillerContactPerson_16;
        /// <summary>
        /// Filler Contact Phone Number (XTN)
        /// </summary>
        private XTN _FillerContactPhoneNumber_17;
        /// <summary>
        /// Filler Contact Address (XAD)
        /// </summary>
        private FieldNodeList<XAD> _FillerContactAddress_18;
        /// <summary>
        /// Filler Contact Location (PL)
        /// </summary>
        private PL _FillerContactLocation_19;
        /// <summary>
        /// Entered By Person (XCN)
        /// </summary>
        private FieldNodeList<XCN> _EnteredByPerson_20;
        /// <summary>
        /// Entered By Phone Number (XTN)
        /// </summary>
        private FieldNodeList<XTN> _EnteredByPhoneNumber_21;
        /// <summary>
        /// Entered By Location (PL)
        /// </summary>
        private PL _EnteredByLocation_22;
        /// <summary>
        /// Parent Placer Appointment ID (EI)
        /// </summary>
        private EI _ParentPlacerAppointmentID_23;
        /// <summary>
        /// Parent Filler Appointment ID (EI)
        /// </summary>
        private EI _ParentFillerAppointmentID_24;
        /// <summary>
        /// Filler Status Code (CWE)
        /// </summary>
        private CWE _FillerStatusCode_25;
        /// <summary>
        /// Placer Order Number (EI)
        /// </summary>
        private FieldNodeList<EI> _PlacerOrderNumber_26;
        /// <summary>
        /// Filler Order Number (EI)
        /// </summary>
        private FieldNodeList<EI> _FillerOrderNumber_27;

        /// <summary>
        /// The id passed to the base must stay "SCH" so that the positions 1 to 27 below refer to
        /// this segment's layout.
        /// </summary>
        public SCH() : base("SCH") { }

        /// <summary>
        /// SCH-1: Placer Appointment ID (EI) 
        /// </summary>
        public EI PlacerAppointmentID_01
        {
            get
            {

                // This accessor returns the cached EI, or creates one bound to position 1 on first
                // read.
                EI retVal;
                retVal = this._PlacerAppointmentID_01;
                if ((this._PlacerAppointmentID_01 == null))
                {
                    this._PlacerAppointmentID_01 = new EI();
                    // Position 1 is 1-based and does not count the segment id. Every accessor in
                    // this class keeps the number equal to the position in its summary tag.
                    this._PlacerAppointmentID_01.FieldNumber = 1;
                    this._PlacerAppointmentID_01.Segment = this.Segment;
                    // retVal still holds the null read before creation, so it has to be reassigned
                    // here. Without this, the first call returns null.
                    retVal = this._PlacerAppointmentID_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-2: Filler Appointment ID (EI) 
        /// </summary>
        public EI FillerAppointmentID_02
        {
            get
            {

                EI retVal;
                retVal = this._FillerAppointmentID_02;
                if ((this._FillerAppointmentID_02 == null))
                {
                    this._FillerAppointmentID_02 = new EI();
                    this._FillerAppointmentID_02.FieldNumber = 2;
                    this._FillerAppointmentID_02.Segment = this.Segment;
                    retVal = this._FillerAppointmentID_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-3: Occurrence Number (NM) 
        /// </summary>
        public NM OccurrenceNumber_03
        {
            get
            {

                NM retVal;
                retVal = this._OccurrenceNumber_03;
                if ((this._OccurrenceNumber_03 == null))
                {
                    this._OccurrenceNumber_03 = new NM();
                    this._OccurrenceNumber_03.FieldNumber = 3;
                    this._OccurrenceNumber_03.Segment = this.Segment;
                    retVal = this._OccurrenceNumber_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-4: Placer Group Number (EI) 
        /// </summary>
        public EI PlacerGroupNumber_04
        {
            get
            {

                EI retVal;
                retVal = this._PlacerGroupNumber_04;
                if ((this._PlacerGroupNumber_04 == null))
                {
                    this._PlacerGroupNumber_04 = new EI();
                    this._PlacerGroupNumber_04.FieldNumber = 4;
                    this._PlacerGroupNumber_04.Segment = this.Segment;
                    retVal = this._PlacerGroupNumber_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-5: Schedule ID (CWE) 
        /// </summary>
        public CWE ScheduleID_05
        {
            get
            {

                CWE retVal;
                retVal = this._ScheduleID_05;
                if ((this._ScheduleID_05 == null))
                {
                    this._ScheduleID_05 = new CWE();
                    this._ScheduleID_05.FieldNumber = 5;
                    this._ScheduleID_05.Segment = this.Segment;
                    retVal = this._ScheduleID_05;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-6: Event Reason (CWE) 
        /// </summary>
        public CWE EventReason_06
        {
            get
            {

                CWE retVal;
                retVal = this._EventReason_06;
                if ((this._EventReason_06 == null))
                {
                    this._EventReason_06 = new CWE();
                    this._EventReason_06.FieldNumber = 6;
                    this._EventReason_06.Segment = this.Segment;
                    retVal = this._EventReason_06;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-7: Appointment Reason (CWE) 
        /// </summary>
        public CWE AppointmentReason_07
        {
            get
            {

                CWE retVal;
                retVal = this._AppointmentReason_07;
                if ((this._AppointmentReason_07 == null))
                {
                    this._AppointmentReason_07 = new CWE();
                    this._AppointmentReason_07.FieldNumber = 7;
                    this._AppointmentReason_07.Segment = this.Segment;
                    retVal = this._AppointmentReason_07;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-8: Appointment Type (CWE) 
        /// </summary>
        public CWE AppointmentType_08
        {
            get
            {

                CWE retVal;
                retVal = this._AppointmentType_08;
                if ((this._AppointmentType_08 == null))
                {
                    this._AppointmentType_08 = new CWE();
                    this._AppointmentType_08.FieldNumber = 8;
                    this._AppointmentType_08.Segment = this.Segment;
                    retVal = this._AppointmentType_08;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-9: Appointment Duration (NM) 
        /// </summary>
        public NM AppointmentDuration_09
        {
            get
            {

                NM retVal;
                retVal = this._AppointmentDuration_09;
                if ((this._AppointmentDuration_09 == null))
                {
                    // Duration and its units are separate fields, 9 and 10. A number read from
                    // field 9 is only meaningful together with the code in field 10.
                    this._AppointmentDuration_09 = new NM();
                    this._AppointmentDuration_09.FieldNumber = 9;
                    this._AppointmentDuration_09.Segment = this.Segment;
                    retVal = this._AppointmentDuration_09;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-10: Appointment Duration Units (CNE) 
        /// </summary>
        public CNE AppointmentDurationUnits_10
        {
            get
            {

                CNE retVal;
                retVal = this._AppointmentDurationUnits_10;
                if ((this._AppointmentDurationUnits_10 == null))
                {
                    this._AppointmentDurationUnits_10 = new CNE();
                    this._AppointmentDurationUnits_10.FieldNumber = 10;
                    this._AppointmentDurationUnits_10.Segment = this.Segment;
                    retVal = this._AppointmentDurationUnits_10;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-11: Appointment Timing Quantity (TQ) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<TQ> AppointmentTimingQuantity_11
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<TQ> retVal;
                // The list constructor gets the segment and position 11 directly. The list takes
                // on the binding that single fields receive through FieldNumber and Segment.
                retVal = (this._AppointmentTimingQuantity_11 ?? new Alrora.Core.HL7.FieldNodeList<TQ>(this.Segment, 11));
                // Storing the result on every read keeps one shared list per field. Items appended
                // through an earlier reference stay visible through later ones.
                this._AppointmentTimingQuantity_11 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-12: Placer Contact Person (XCN) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XCN> PlacerContactPerson_12
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XCN> retVal;
                // Contact person repeats at position 12, while the placer phone number at 13 is a
                // single XTN. Treating them the same way would lose or misplace values.
                retVal = (this._PlacerContactPerson_12 ?? new Alrora.Core.HL7.FieldNodeList<XCN>(this.Segment, 12));
                this._PlacerContactPerson_12 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-13: Placer Contact Phone Number (XTN) 
        /// </summary>
        public XTN PlacerContactPhoneNumber_13
        {
            get
            {

                XTN retVal;
                retVal = this._PlacerContactPhoneNumber_13;
                if ((this._PlacerContactPhoneNumber_13 == null))
                {
                    // A single XTN is used here, unlike the entered-by phone number at 21, which
                    // is a list.
                    this._PlacerContactPhoneNumber_13 = new XTN();
                    this._PlacerContactPhoneNumber_13.FieldNumber = 13;
                    this._PlacerContactPhoneNumber_13.Segment = this.Segment;
                    retVal = this._PlacerContactPhoneNumber_13;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-14: Placer Contact Address (XAD) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XAD> PlacerContactAddress_14
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XAD> retVal;
                retVal = (this._PlacerContactAddress_14 ?? new Alrora.Core.HL7.FieldNodeList<XAD>(this.Segment, 14));
                this._PlacerContactAddress_14 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-15: Placer Contact Location (PL) 
        /// </summary>
        public PL PlacerContactLocation_15
        {
            get
            {

                PL retVal;
                retVal = this._PlacerContactLocation_15;
                if ((this._PlacerContactLocation_15 == null))
                {
                    this._PlacerContactLocation_15 = new PL();
                    this._PlacerContactLocation_15.FieldNumber = 15;
                    this._PlacerContactLocation_15.Segment = this.Segment;
                    retVal = this._PlacerContactLocation_15;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-16: Filler Contact Person (XCN) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XCN> FillerContactPerson_16
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XCN> retVal;
                // Same lazy list pattern, bound to position 16. A separate list instance is kept
                // per field, so placer and filler contacts never share entries.
                retVal = (this._FillerContactPerson_16 ?? new Alrora.Core.HL7.FieldNodeList<XCN>(this.Segment, 16));
                this._FillerContactPerson_16 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-17: Filler Contact Phone Number (XTN) 
        /// </summary>
        public XTN FillerContactPhoneNumber_17
        {
            get
            {

                XTN retVal;
                retVal = this._FillerContactPhoneNumber_17;
                if ((this._FillerContactPhoneNumber_17 == null))
                {
                    this._FillerContactPhoneNumber_17 = new XTN();
                    this._FillerContactPhoneNumber_17.FieldNumber = 17;
                    this._FillerContactPhoneNumber_17.Segment = this.Segment;
                    retVal = this._FillerContactPhoneNumber_17;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-18: Filler Contact Address (XAD) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XAD> FillerContactAddress_18
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XAD> retVal;
                retVal = (this._FillerContactAddress_18 ?? new Alrora.Core.HL7.FieldNodeList<XAD>(this.Segment, 18));
                this._FillerContactAddress_18 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-19: Filler Contact Location (PL) 
        /// </summary>
        public PL FillerContactLocation_19
        {
            get
            {

                PL retVal;
                retVal = this._FillerContactLocation_19;
                if ((this._FillerContactLocation_19 == null))
                {
                    this._FillerContactLocation_19 = new PL();
                    this._FillerContactLocation_19.FieldNumber = 19;
                    this._FillerContactLocation_19.Segment = this.Segment;
                    retVal = this._FillerContactLocation_19;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-20: Entered By Person (XCN) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XCN> EnteredByPerson_20
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XCN> retVal;
                retVal = (this._EnteredByPerson_20 ?? new Alrora.Core.HL7.FieldNodeList<XCN>(this.Segment, 20));
                this._EnteredByPerson_20 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-21: Entered By Phone Number (XTN) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<XTN> EnteredByPhoneNumber_21
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<XTN> retVal;
                // Entered-by phone number repeats, so it is a list bound to 21. The placer and
                // filler phone fields are single values.
                retVal = (this._EnteredByPhoneNumber_21 ?? new Alrora.Core.HL7.FieldNodeList<XTN>(this.Segment, 21));
                this._EnteredByPhoneNumber_21 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-22: Entered By Location (PL) 
        /// </summary>
        public PL EnteredByLocation_22
        {
            get
            {

                PL retVal;
                retVal = this._EnteredByLocation_22;
                if ((this._EnteredByLocation_22 == null))
                {
                    this._EnteredByLocation_22 = new PL();
                    this._EnteredByLocation_22.FieldNumber = 22;
                    this._EnteredByLocation_22.Segment = this.Segment;
                    retVal = this._EnteredByLocation_22;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-23: Parent Placer Appointment ID (EI) 
        /// </summary>
        public EI ParentPlacerAppointmentID_23
        {
            get
            {

                EI retVal;
                retVal = this._ParentPlacerAppointmentID_23;
                if ((this._ParentPlacerAppointmentID_23 == null))
                {
                    this._ParentPlacerAppointmentID_23 = new EI();
                    this._ParentPlacerAppointmentID_23.FieldNumber = 23;
                    this._ParentPlacerAppointmentID_23.Segment = this.Segment;
                    retVal = this._ParentPlacerAppointmentID_23;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-24: Parent Filler Appointment ID (EI) 
        /// </summary>
        public EI ParentFillerAppointmentID_24
        {
            get
            {

                EI retVal;
                retVal = this._ParentFillerAppointmentID_24;
                if ((this._ParentFillerAppointmentID_24 == null))
                {
                    this._ParentFillerAppointmentID_24 = new EI();
                    this._ParentFillerAppointmentID_24.FieldNumber = 24;
                    this._ParentFillerAppointmentID_24.Segment = this.Segment;
                    retVal = this._ParentFillerAppointmentID_24;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-25: Filler Status Code (CWE) 
        /// </summary>
        public CWE FillerStatusCode_25
        {
            get
            {

                CWE retVal;
                retVal = this._FillerStatusCode_25;
                if ((this._FillerStatusCode_25 == null))
                {
                    this._FillerStatusCode_25 = new CWE();
                    this._FillerStatusCode_25.FieldNumber = 25;
                    this._FillerStatusCode_25.Segment = this.Segment;
                    retVal = this._FillerStatusCode_25;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCH-26: Placer Order Number (EI) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<EI> PlacerOrderNumber_26
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<EI> retVal;
                // Placer and filler order numbers, at 26 and 27, each hold a list of EI values. An
                // appointment can therefore reference several orders.
                retVal = (this._PlacerOrderNumber_26 ?? new Alrora.Core.HL7.FieldNodeList<EI>(this.Segment, 26));
                this._PlacerOrderNumber_26 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCH-27: Filler Order Number (EI) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<EI> FillerOrderNumber_27
        {
            get
            {

                Alrora.Core.HL7.FieldNodeList<EI> retVal;
                retVal = (this._FillerOrderNumber_27 ?? new Alrora.Core.HL7.FieldNodeList<EI>(this.Segment, 27));
                this._FillerOrderNumber_27 = retVal;
                return retVal;
            }
        }
    }
}
