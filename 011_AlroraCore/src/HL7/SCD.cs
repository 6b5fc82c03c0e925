/*
 * Models one SCD segment as a set of field objects that are built only when first asked for, one
 * per position from 1 to 37. Nothing is created up front. On the first read, each property getter
 * builds its typed field, stamps it with its position through FieldNumber and with this segment's
 * Segment value, stores it in the private backing field and returns it. Later reads return that
 * same stored object. No property has a setter, so callers fill or inspect a field by working on
 * the returned instance. Position 33 is the one repeating field and is held as a FieldNodeList
 * that is bound through its constructor arguments instead.
 */
namespace Alrora.Core.HL7
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A backing field that is still null means its property has never been read on this instance.
    /// Reading the property once makes that position non-null for the rest of the object's life,
    /// because nothing in this class sets a backing field back to null.
    /// </summary>
    public class SCD : BaseSegment
    {
        /// <summary>
        /// Cycle Start Time (TM)
        /// </summary>
        private TM _CycleStartTime_01;
        /// <summary>
        /// Cycle Count (NM)
        /// </summary>
        private NM _CycleCount_02;
        /// <summary>
        /// Temp Max (CQ)
        /// </summary>
        private CQ _TempMax_03;
        /// <summary>
        /// Temp Min (CQ)
        /// </summary>
        private CQ _TempMin_04;
        /// <summary>
        /// Load Number (NM)
        /// </summary>
        private NM _LoadNumber_05;
        /// <summary>
        /// Condition Time (CQ)
        /// </summary>
        private CQ _ConditionTime_06;
        /// <summary>
        /// Sterilize Time (CQ)
        /// </summary>
        private CQ _SterilizeTime_07;
        /// <summary>
        /// Exhaust Time (CQ)
        /// </summary>
        private CQ _ExhaustTime_08;
        /// <summary>
        /// Total Cycle Time (CQ)
        /// </summary>
        private CQ _TotalCycleTime_09;
        /// <summary>
        /// Device Status (CWE)
        /// </summary>
        private CWE _DeviceStatus_10;
        /// <summary>
        /// Cycle Start Date/Time (DTM)
        /// </summary>
        private DTM _CycleStartDateTime_11;
        /// <summary>
        /// Dry Time (CQ)
        /// </summary>
        private CQ _DryTime_12;
        /// <summary>
        /// Leak Rate (CQ)
        /// </summary>
        private CQ _LeakRate_13;
        /// <summary>
        /// Control Temperature (CQ)
        /// </summary>
        private CQ _ControlTemperature_14;
        /// <summary>
        /// Sterilizer Temperature (CQ)
        /// </summary>
        private CQ _SterilizerTemperature_15;
        /// <summary>
        /// Cycle Complete Time (TM)
        /// </summary>
        private TM _CycleCompleteTime_16;
        /// <summary>
        /// Under Temperature (CQ)
        /// </summary>
        private CQ _UnderTemperature_17;
        /// <summary>
        /// Over Temperature (CQ)
        /// </summary>
        private CQ _OverTemperature_18;
        /// <summary>
        /// Abort Cycle (CNE)
        /// </summary>
        private CNE _AbortCycle_19;
        /// <summary>
        /// Alarm (CNE)
        /// </summary>
        private CNE _Alarm_20;
        /// <summary>
        /// Long In Charge Phase (CNE)
        /// </summary>
        private CNE _LongInChargePhase_21;
        /// <summary>
        /// Long In Exhaust Phase (CNE)
        /// </summary>
        private CNE _LongInExhaustPhase_22;
        /// <summary>
        /// Long In Fast Exhaust Phase (CNE)
        /// </summary>
        private CNE _LongInFastExhaustPhase_23;
        /// <summary>
        /// Reset (CNE)
        /// </summary>
        private CNE _Reset_24;
        /// <summary>
        /// Operator/Unload (XCN)
        /// </summary>
        private XCN _Operator_Unload_25;
        /// <summary>
        /// Door Open (CNE)
        /// </summary>
        private CNE _DoorOpen_26;
        /// <summary>
        /// Reading Failure (CNE)
        /// </summary>
        private CNE _ReadingFailure_27;
        /// <summary>
        /// Cycle Type (CWE)
        /// </summary>
        private CWE _CycleType_28;
        /// <summary>
        /// Thermal Rinse Time (CQ)
        /// </summary>
        private CQ _ThermalRinseTime_29;
        /// <summary>
        /// Wash Time (CQ)
        /// </summary>
        private CQ _WashTime_30;
        /// <summary>
        /// Injection Rate (CQ)
        /// </summary>
        private CQ _InjectionRate_31;
        /// <summary>
        /// Procedure Code (CNE)
        /// </summary>
        private CNE _ProcedureCode_32;
        /// <summary>
        /// Patient Identifier List (CX)
        /// </summary>
        private FieldNodeList<CX> _PatientIdentifierList_33;
        /// <summary>
        /// Attending Doctor (XCN)
        /// </summary>
        private XCN _AttendingDoctor_34;
        /// <summary>
        /// Dilution Factor (SN)
        /// </summary>
        private SN _DilutionFactor_35;
        /// <summary>
        /// Fill Time (CQ)
        /// </summary>
        private CQ _FillTime_36;
        /// <summary>
        /// Inlet Temperature (CQ)
        /// </summary>
        private CQ _InletTemperature_37;

        /// <summary>
        /// Only the identifier "SCD" is passed to BaseSegment. The thirty-seven positions are not
        /// created here; each appears only when its getter first runs.
        /// </summary>
        public SCD() : base("SCD") { }

        /// <summary>
        /// SCD-1: Cycle Start Time (TM) 
        /// </summary>
        public TM CycleStartTime_01
        {
            get
            {

                // retVal starts as whatever is stored, possibly null, and is overwritten only
                // inside the null branch. The single return therefore hands back either the cached
                // TM or the one just made.
                TM retVal;
                retVal = this._CycleStartTime_01;
                // This null test alone decides creation. Once the backing field holds a TM, the
                // branch is skipped on every later read and no new TM is built.
                if ((this._CycleStartTime_01 == null))
                {
                    this._CycleStartTime_01 = new TM();
                    // The 1 written here is the only position information the getter gives this
                    // TM. The TM of CycleCompleteTime_16 is the same type and differs only by its
                    // FieldNumber and its backing field.
                    this._CycleStartTime_01.FieldNumber = 1;
                    // This is the only place the TM receives its Segment. Reads after creation
                    // skip this branch, so the value copied is this.Segment as it was on the first
                    // read.
                    this._CycleStartTime_01.Segment = this.Segment;
                    retVal = this._CycleStartTime_01;
                }
                // The result is never null, because a missing TM is replaced by a freshly bound
                // one before this return.
                return retVal;
            }
        }

        /// <summary>
        /// SCD-2: Cycle Count (NM) 
        /// </summary>
        public NM CycleCount_02
        {
            // Example: reading CycleCount_02 twice on a fresh SCD creates one NM with FieldNumber
            // 2 and returns it both times. Changes made through the first reference are therefore
            // seen through the second.
            get
            {

                NM retVal;
                retVal = this._CycleCount_02;
                if ((this._CycleCount_02 == null))
                {
                    this._CycleCount_02 = new NM();
                    this._CycleCount_02.FieldNumber = 2;
                    this._CycleCount_02.Segment = this.Segment;
                    retVal = this._CycleCount_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-3: Temp Max (CQ) 
        /// </summary>
        public CQ TempMax_03
        {
            // TempMax_03 and TempMin_04 both hold CQ objects. What separates them is only the
            // FieldNumber (3 here, 4 in the next property) and the backing field each is stored
            // in.
            get
            {

                CQ retVal;
                retVal = this._TempMax_03;
                if ((this._TempMax_03 == null))
                {
                    this._TempMax_03 = new CQ();
                    this._TempMax_03.FieldNumber = 3;
                    this._TempMax_03.Segment = this.Segment;
                    retVal = this._TempMax_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-4: Temp Min (CQ) 
        /// </summary>
        public CQ TempMin_04
        {
            get
            {

                CQ retVal;
                retVal = this._TempMin_04;
                if ((this._TempMin_04 == null))
                {
                    // Reading TempMin_04 does not create TempMax_03, because each position is
                    // built independently. On a segment where only position 4 was read, the
                    // backing fields for 1 to 3 are still null.
                    this._TempMin_04 = new CQ();
                    this._TempMin_04.FieldNumber = 4;
                    this._TempMin_04.Segment = this.Segment;
                    retVal = this._TempMin_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-5: Load Number (NM) 
        /// </summary>
        public NM LoadNumber_05
        {
            get
            {

                NM retVal;
                retVal = this._LoadNumber_05;
                if ((this._LoadNumber_05 == null))
                {
                    this._LoadNumber_05 = new NM();
                    // Position 5 reuses the NM type of CycleCount_02. The FieldNumber 5 written
                    // here is what ties this instance to the Load Number slot instead of position
                    // 2.
                    this._LoadNumber_05.FieldNumber = 5;
                    this._LoadNumber_05.Segment = this.Segment;
                    retVal = this._LoadNumber_05;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-6: Condition Time (CQ) 
        /// </summary>
        public CQ ConditionTime_06
        {
            // ConditionTime_06 starts a run of CQ positions at 6, 7, 8 and 9. Each getter keeps
            // its own backing field, so reading one leaves the other three null.
            get
            {

                CQ retVal;
                retVal = this._ConditionTime_06;
                if ((this._ConditionTime_06 == null))
                {
                    this._ConditionTime_06 = new CQ();
                    this._ConditionTime_06.FieldNumber = 6;
                    this._ConditionTime_06.Segment = this.Segment;
                    retVal = this._ConditionTime_06;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-7: Sterilize Time (CQ) 
        /// </summary>
        public CQ SterilizeTime_07
        {
            get
            {

                CQ retVal;
                retVal = this._SterilizeTime_07;
                if ((this._SterilizeTime_07 == null))
                {
                    // A new CQ is created only on the first read of SterilizeTime_07, and later
                    // reads return the stored instance. The property has no setter, so this stored
                    // instance cannot be swapped through the property.
                    this._SterilizeTime_07 = new CQ();
                    this._SterilizeTime_07.FieldNumber = 7;
                    this._SterilizeTime_07.Segment = this.Segment;
                    retVal = this._SterilizeTime_07;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-8: Exhaust Time (CQ) 
        /// </summary>
        public CQ ExhaustTime_08
        {
            get
            {

                CQ retVal;
                retVal = this._ExhaustTime_08;
                if ((this._ExhaustTime_08 == null))
                {
                    // The CQ is stored in _ExhaustTime_08 before FieldNumber and Segment are set,
                    // and retVal is assigned last. The reference returned is therefore the stored
                    // one, with both values already applied.
                    this._ExhaustTime_08 = new CQ();
                    this._ExhaustTime_08.FieldNumber = 8;
                    this._ExhaustTime_08.Segment = this.Segment;
                    retVal = this._ExhaustTime_08;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-9: Total Cycle Time (CQ) 
        /// </summary>
        public CQ TotalCycleTime_09
        {
            get
            {

                CQ retVal;
                retVal = this._TotalCycleTime_09;
                if ((this._TotalCycleTime_09 == null))
                {
                    this._TotalCycleTime_09 = new CQ();
                    // FieldNumber 9 places TotalCycleTime_09 after the phase times at 6 to 8. The
                    // getter does not derive anything from those positions; it only supplies a new
                    // CQ bound to position 9.
                    this._TotalCycleTime_09.FieldNumber = 9;
                    this._TotalCycleTime_09.Segment = this.Segment;
                    retVal = this._TotalCycleTime_09;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-10: Device Status (CWE) 
        /// </summary>
        public CWE DeviceStatus_10
        {
            // DeviceStatus_10 is one of two CWE positions in this segment, the other being
            // CycleType_28. The two getters differ only in the backing field they use and the
            // FieldNumber they write.
            get
            {

                CWE retVal;
                retVal = this._DeviceStatus_10;
                if ((this._DeviceStatus_10 == null))
                {
                    this._DeviceStatus_10 = new CWE();
                    this._DeviceStatus_10.FieldNumber = 10;
                    this._DeviceStatus_10.Segment = this.Segment;
                    retVal = this._DeviceStatus_10;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-11: Cycle Start Date/Time (DTM) 
        /// </summary>
        public DTM CycleStartDateTime_11
        {
            get
            {

                DTM retVal;
                retVal = this._CycleStartDateTime_11;
                if ((this._CycleStartDateTime_11 == null))
                {
                    // Position 11 is the only DTM in this segment, while TM is used at 1 and 16.
                    // Each is cached in its own backing field, so reading CycleStartTime_01 does
                    // not create this DTM.
                    this._CycleStartDateTime_11 = new DTM();
                    this._CycleStartDateTime_11.FieldNumber = 11;
                    this._CycleStartDateTime_11.Segment = this.Segment;
                    retVal = this._CycleStartDateTime_11;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-12: Dry Time (CQ) 
        /// </summary>
        public CQ DryTime_12
        {
            // DryTime_12 follows the same build-once rule. The first read allocates and binds one
            // CQ; every later read is a field load, a null test and a return.
            get
            {

                CQ retVal;
                retVal = this._DryTime_12;
                if ((this._DryTime_12 == null))
                {
                    this._DryTime_12 = new CQ();
                    this._DryTime_12.FieldNumber = 12;
                    this._DryTime_12.Segment = this.Segment;
                    retVal = this._DryTime_12;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-13: Leak Rate (CQ) 
        /// </summary>
        public CQ LeakRate_13
        {
            get
            {

                CQ retVal;
                retVal = this._LeakRate_13;
                if ((this._LeakRate_13 == null))
                {
                    // LeakRate_13 is typed CQ like the time values. The getter does not inspect
                    // units or content; it only supplies the object bound to position 13.
                    this._LeakRate_13 = new CQ();
                    this._LeakRate_13.FieldNumber = 13;
                    this._LeakRate_13.Segment = this.Segment;
                    retVal = this._LeakRate_13;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-14: Control Temperature (CQ) 
        /// </summary>
        public CQ ControlTemperature_14
        {
            // ControlTemperature_14 and SterilizerTemperature_15 are adjacent CQ positions. The
            // FieldNumber each getter writes is the only position information the getter gives its
            // object, so it must match the property.
            get
            {

                CQ retVal;
                retVal = this._ControlTemperature_14;
                if ((this._ControlTemperature_14 == null))
                {
                    this._ControlTemperature_14 = new CQ();
                    this._ControlTemperature_14.FieldNumber = 14;
                    this._ControlTemperature_14.Segment = this.Segment;
                    retVal = this._ControlTemperature_14;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-15: Sterilizer Temperature (CQ) 
        /// </summary>
        public CQ SterilizerTemperature_15
        {
            get
            {

                CQ retVal;
                retVal = this._SterilizerTemperature_15;
                if ((this._SterilizerTemperature_15 == null))
                {
                    this._SterilizerTemperature_15 = new CQ();
                    this._SterilizerTemperature_15.FieldNumber = 15;
                    // The Segment copied here is this.Segment at the moment position 15 is first
                    // read. Later reads skip the branch and leave the stored CQ as it is.
                    this._SterilizerTemperature_15.Segment = this.Segment;
                    retVal = this._SterilizerTemperature_15;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-16: Cycle Complete Time (TM) 
        /// </summary>
        public TM CycleCompleteTime_16
        {
            // CycleCompleteTime_16 is the second TM of the segment. On a fresh object, reading
            // position 16 and then position 1 creates two distinct TM instances, numbered 16 and 1
            // in that order.
            get
            {

                TM retVal;
                retVal = this._CycleCompleteTime_16;
                if ((this._CycleCompleteTime_16 == null))
                {
                    this._CycleCompleteTime_16 = new TM();
                    this._CycleCompleteTime_16.FieldNumber = 16;
                    this._CycleCompleteTime_16.Segment = this.Segment;
                    retVal = this._CycleCompleteTime_16;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-17: Under Temperature (CQ) 
        /// </summary>
        public CQ UnderTemperature_17
        {
            // UnderTemperature_17 and OverTemperature_18 are a CQ pair that differ only by
            // FieldNumber 17 and 18 and by their backing fields.
            get
            {

                CQ retVal;
                retVal = this._UnderTemperature_17;
                if ((this._UnderTemperature_17 == null))
                {
                    this._UnderTemperature_17 = new CQ();
                    this._UnderTemperature_17.FieldNumber = 17;
                    this._UnderTemperature_17.Segment = this.Segment;
                    retVal = this._UnderTemperature_17;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-18: Over Temperature (CQ) 
        /// </summary>
        public CQ OverTemperature_18
        {
            get
            {

                CQ retVal;
                retVal = this._OverTemperature_18;
                if ((this._OverTemperature_18 == null))
                {
                    // Once _OverTemperature_18 is set, the getter returns the stored CQ directly.
                    // It does not check again that the object's FieldNumber is still 18.
                    this._OverTemperature_18 = new CQ();
                    this._OverTemperature_18.FieldNumber = 18;
                    this._OverTemperature_18.Segment = this.Segment;
                    retVal = this._OverTemperature_18;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-19: Abort Cycle (CNE) 
        /// </summary>
        public CNE AbortCycle_19
        {
            // AbortCycle_19 begins the CNE group at 19 to 24. Together with DoorOpen_26,
            // ReadingFailure_27 and ProcedureCode_32, the segment has nine CNE positions, each
            // with its own instance built on first read.
            get
            {

                CNE retVal;
                retVal = this._AbortCycle_19;
                if ((this._AbortCycle_19 == null))
                {
                    this._AbortCycle_19 = new CNE();
                    this._AbortCycle_19.FieldNumber = 19;
                    this._AbortCycle_19.Segment = this.Segment;
                    retVal = this._AbortCycle_19;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-20: Alarm (CNE) 
        /// </summary>
        public CNE Alarm_20
        {
            get
            {

                CNE retVal;
                retVal = this._Alarm_20;
                if ((this._Alarm_20 == null))
                {
                    // Alarm_20 is created on first read with FieldNumber 20. Reading it does not
                    // touch AbortCycle_19 or any other neighbouring position.
                    this._Alarm_20 = new CNE();
                    this._Alarm_20.FieldNumber = 20;
                    this._Alarm_20.Segment = this.Segment;
                    retVal = this._Alarm_20;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-21: Long In Charge Phase (CNE) 
        /// </summary>
        public CNE LongInChargePhase_21
        {
            // For LongInChargePhase_21 the same CNE object is returned on every read. Whatever is
            // put into it stays held by this SCD for as long as the SCD lives.
            get
            {

                CNE retVal;
                retVal = this._LongInChargePhase_21;
                if ((this._LongInChargePhase_21 == null))
                {
                    this._LongInChargePhase_21 = new CNE();
                    this._LongInChargePhase_21.FieldNumber = 21;
                    this._LongInChargePhase_21.Segment = this.Segment;
                    retVal = this._LongInChargePhase_21;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-22: Long In Exhaust Phase (CNE) 
        /// </summary>
        public CNE LongInExhaustPhase_22
        {
            get
            {

                CNE retVal;
                retVal = this._LongInExhaustPhase_22;
                if ((this._LongInExhaustPhase_22 == null))
                {
                    // LongInExhaustPhase_22 and LongInFastExhaustPhase_23 share a type and nearly
                    // share a name. The FieldNumber written here, 22, is what keeps their
                    // positions apart.
                    this._LongInExhaustPhase_22 = new CNE();
                    this._LongInExhaustPhase_22.FieldNumber = 22;
                    this._LongInExhaustPhase_22.Segment = this.Segment;
                    retVal = this._LongInExhaustPhase_22;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-23: Long In Fast Exhaust Phase (CNE) 
        /// </summary>
        public CNE LongInFastExhaustPhase_23
        {
            get
            {

                CNE retVal;
                retVal = this._LongInFastExhaustPhase_23;
                // If _LongInFastExhaustPhase_23 already holds a CNE, the branch is skipped and
                // retVal keeps the reference read just before the test.
                if ((this._LongInFastExhaustPhase_23 == null))
                {
                    this._LongInFastExhaustPhase_23 = new CNE();
                    this._LongInFastExhaustPhase_23.FieldNumber = 23;
                    this._LongInFastExhaustPhase_23.Segment = this.Segment;
                    retVal = this._LongInFastExhaustPhase_23;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-24: Reset (CNE) 
        /// </summary>
        public CNE Reset_24
        {
            get
            {

                CNE retVal;
                retVal = this._Reset_24;
                if ((this._Reset_24 == null))
                {
                    this._Reset_24 = new CNE();
                    // FieldNumber 24 closes the contiguous CNE run; the next position, 25,
                    // switches to XCN.
                    this._Reset_24.FieldNumber = 24;
                    this._Reset_24.Segment = this.Segment;
                    retVal = this._Reset_24;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-25: Operator/Unload (XCN) 
        /// </summary>
        public XCN Operator_Unload_25
        {
            // Operator_Unload_25 is one of two XCN positions, the other being AttendingDoctor_34.
            // Each holds a single XCN, unlike position 33, which holds a FieldNodeList.
            get
            {

                XCN retVal;
                retVal = this._Operator_Unload_25;
                if ((this._Operator_Unload_25 == null))
                {
                    this._Operator_Unload_25 = new XCN();
                    this._Operator_Unload_25.FieldNumber = 25;
                    this._Operator_Unload_25.Segment = this.Segment;
                    retVal = this._Operator_Unload_25;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-26: Door Open (CNE) 
        /// </summary>
        public CNE DoorOpen_26
        {
            get
            {

                CNE retVal;
                retVal = this._DoorOpen_26;
                if ((this._DoorOpen_26 == null))
                {
                    // DoorOpen_26 returns to the CNE type after the XCN at 25, with the same
                    // creation and binding steps as positions 19 to 24.
                    this._DoorOpen_26 = new CNE();
                    this._DoorOpen_26.FieldNumber = 26;
                    this._DoorOpen_26.Segment = this.Segment;
                    retVal = this._DoorOpen_26;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-27: Reading Failure (CNE) 
        /// </summary>
        public CNE ReadingFailure_27
        {
            // ReadingFailure_27 stays allocated once read. Reading every property of a fresh SCD
            // once leaves all thirty-seven backing fields non-null, the list at 33 included.
            get
            {

                CNE retVal;
                retVal = this._ReadingFailure_27;
                if ((this._ReadingFailure_27 == null))
                {
                    this._ReadingFailure_27 = new CNE();
                    this._ReadingFailure_27.FieldNumber = 27;
                    this._ReadingFailure_27.Segment = this.Segment;
                    retVal = this._ReadingFailure_27;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-28: Cycle Type (CWE) 
        /// </summary>
        public CWE CycleType_28
        {
            get
            {

                CWE retVal;
                retVal = this._CycleType_28;
                if ((this._CycleType_28 == null))
                {
                    // CycleType_28 gets a new CWE with FieldNumber 28. DeviceStatus_10 uses the
                    // same type and is unaffected by this read.
                    this._CycleType_28 = new CWE();
                    this._CycleType_28.FieldNumber = 28;
                    this._CycleType_28.Segment = this.Segment;
                    retVal = this._CycleType_28;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-29: Thermal Rinse Time (CQ) 
        /// </summary>
        public CQ ThermalRinseTime_29
        {
            // ThermalRinseTime_29, WashTime_30 and InjectionRate_31 form another CQ run, each
            // getter writing its own number from 29 to 31.
            get
            {

                CQ retVal;
                retVal = this._ThermalRinseTime_29;
                if ((this._ThermalRinseTime_29 == null))
                {
                    this._ThermalRinseTime_29 = new CQ();
                    this._ThermalRinseTime_29.FieldNumber = 29;
                    this._ThermalRinseTime_29.Segment = this.Segment;
                    retVal = this._ThermalRinseTime_29;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-30: Wash Time (CQ) 
        /// </summary>
        public CQ WashTime_30
        {
            get
            {

                CQ retVal;
                retVal = this._WashTime_30;
                if ((this._WashTime_30 == null))
                {
                    this._WashTime_30 = new CQ();
                    // The value 30 must equal the position shown in the property name's suffix. No
                    // code reads that suffix, so this assignment alone carries the position.
                    this._WashTime_30.FieldNumber = 30;
                    this._WashTime_30.Segment = this.Segment;
                    retVal = this._WashTime_30;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-31: Injection Rate (CQ) 
        /// </summary>
        public CQ InjectionRate_31
        {
            get
            {

                // retVal holds the stored CQ or null. The branch that follows replaces null with a
                // bound CQ, so InjectionRate_31 never returns null.
                CQ retVal;
                retVal = this._InjectionRate_31;
                if ((this._InjectionRate_31 == null))
                {
                    this._InjectionRate_31 = new CQ();
                    this._InjectionRate_31.FieldNumber = 31;
                    this._InjectionRate_31.Segment = this.Segment;
                    retVal = this._InjectionRate_31;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-32: Procedure Code (CNE) 
        /// </summary>
        public CNE ProcedureCode_32
        {
            // ProcedureCode_32 is the last CNE position and is bound through FieldNumber and
            // Segment, in contrast with the list-based position 33 that follows it.
            get
            {

                CNE retVal;
                retVal = this._ProcedureCode_32;
                if ((this._ProcedureCode_32 == null))
                {
                    this._ProcedureCode_32 = new CNE();
                    this._ProcedureCode_32.FieldNumber = 32;
                    this._ProcedureCode_32.Segment = this.Segment;
                    retVal = this._ProcedureCode_32;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-33: Patient Identifier List (CX) 
        /// </summary>
        public Alrora.Core.HL7.FieldNodeList<CX> PatientIdentifierList_33
        {
            // A repeating field is exposed as a list rather than a single value. It is bound by
            // passing the segment and the position 33 to the list constructor, with no FieldNumber
            // or Segment assignment.
            get
            {

                Alrora.Core.HL7.FieldNodeList<CX> retVal;
                // The ?? operator yields the stored list when one exists and builds a new one only
                // when the backing field is null. A second read therefore returns the list made by
                // the first.
                retVal = (this._PatientIdentifierList_33 ?? new Alrora.Core.HL7.FieldNodeList<CX>(this.Segment, 33));
                // This assignment runs on every read, writing back the same list when one was
                // already stored, so the backing field always holds the list being returned.
                this._PatientIdentifierList_33 = retVal;
                return retVal;
            }
        }

        /// <summary>
        /// SCD-34: Attending Doctor (XCN) 
        /// </summary>
        public XCN AttendingDoctor_34
        {
            // AttendingDoctor_34 returns to the single-object pattern, so position 34 is one XCN
            // instance rather than a list like its neighbour at 33.
            get
            {

                XCN retVal;
                retVal = this._AttendingDoctor_34;
                if ((this._AttendingDoctor_34 == null))
                {
                    this._AttendingDoctor_34 = new XCN();
                    this._AttendingDoctor_34.FieldNumber = 34;
                    this._AttendingDoctor_34.Segment = this.Segment;
                    retVal = this._AttendingDoctor_34;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-35: Dilution Factor (SN) 
        /// </summary>
        public SN DilutionFactor_35
        {
            get
            {

                SN retVal;
                retVal = this._DilutionFactor_35;
                if ((this._DilutionFactor_35 == null))
                {
                    // DilutionFactor_35 is the only SN position in this segment. The SN is
                    // constructed with no arguments and bound afterwards through FieldNumber 35
                    // and Segment.
                    this._DilutionFactor_35 = new SN();
                    this._DilutionFactor_35.FieldNumber = 35;
                    this._DilutionFactor_35.Segment = this.Segment;
                    retVal = this._DilutionFactor_35;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-36: Fill Time (CQ) 
        /// </summary>
        public CQ FillTime_36
        {
            // Reading FillTime_36 on an SCD where no other property was read creates only this CQ
            // and leaves the other thirty-six backing fields null.
            get
            {

                CQ retVal;
                retVal = this._FillTime_36;
                if ((this._FillTime_36 == null))
                {
                    this._FillTime_36 = new CQ();
                    this._FillTime_36.FieldNumber = 36;
                    this._FillTime_36.Segment = this.Segment;
                    retVal = this._FillTime_36;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCD-37: Inlet Temperature (CQ) 
        /// </summary>
        public CQ InletTemperature_37
        {
            // InletTemperature_37 is the highest position this class exposes; no property here
            // writes a FieldNumber above 37.
            get
            {

                CQ retVal;
                retVal = this._InletTemperature_37;
                if ((this._InletTemperature_37 == null))
                {
                    this._InletTemperature_37 = new CQ();
                    this._InletTemperature_37.FieldNumber = 37;
                    this._InletTemperature_37.Segment = this.Segment;
                    retVal = this._InletTemperature_37;
                }
                return retVal;
            }
        }
    }
}
