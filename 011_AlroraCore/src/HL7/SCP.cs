/*
 * Represents an SCP segment with eight positions, each exposed through a read-only property that
 * builds its field object on first access. On that first access, the getter tests its backing
 * field and, if it is null, creates the NM, CWE, EI or ST. It then writes the position into
 * FieldNumber, copies this segment's Segment value into the object and caches it. Every later read
 * returns the cached object, so all changes go through the returned instance. No position here is
 * a repeating list.
 */
namespace Alrora.Core.HL7
{
    using System;

    /// <summary>
    /// A position whose property was never read keeps a null backing field, so an untouched SCP
    /// holds no field objects at all.
    /// </summary>
    public class SCP : BaseSegment
    {
        /// <summary>
        /// Number Of Decontamination/Sterilization Devices (NM)
        /// </summary>
        private NM _NumberOfDecontaminationSterilizationDevices_01;
        /// <summary>
        /// Labor Calculation Type (CWE)
        /// </summary>
        private CWE _LaborCalculationType_02;
        /// <summary>
        /// Date Format (CWE)
        /// </summary>
        private CWE _DateFormat_03;
        /// <summary>
        /// Device Number (EI)
        /// </summary>
        private EI _DeviceNumber_04;
        /// <summary>
        /// Device Name (ST)
        /// </summary>
        private ST _DeviceName_05;
        /// <summary>
        /// Device Model Name (ST)
        /// </summary>
        private ST _DeviceModelName_06;
        /// <summary>
        /// Device Type (CWE)
        /// </summary>
        private CWE _DeviceType_07;
        /// <summary>
        /// Lot Control (CWE)
        /// </summary>
        private CWE _LotControl_08;

        /// <summary>
        /// Only the identifier "SCP" is passed to BaseSegment; none of the eight fields exist until
        /// they are read.
        /// </summary>
        public SCP() : base("SCP") { }

        /// <summary>
        /// SCP-1: Number Of Decontamination/Sterilization Devices (NM) 
        /// </summary>
        public NM NumberOfDecontaminationSterilizationDevices_01
        {
            // The first read of position 1 allocates an NM with FieldNumber 1. The second and
            // every later read return that same NM.
            get
            {

                NM retVal;
                retVal = this._NumberOfDecontaminationSterilizationDevices_01;
                if ((this._NumberOfDecontaminationSterilizationDevices_01 == null))
                {
                    this._NumberOfDecontaminationSterilizationDevices_01 = new NM();
                    this._NumberOfDecontaminationSterilizationDevices_01.FieldNumber = 1;
                    this._NumberOfDecontaminationSterilizationDevices_01.Segment = this.Segment;
                    retVal = this._NumberOfDecontaminationSterilizationDevices_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-2: Labor Calculation Type (CWE) 
        /// </summary>
        public CWE LaborCalculationType_02
        {
            get
            {

                CWE retVal;
                retVal = this._LaborCalculationType_02;
                if ((this._LaborCalculationType_02 == null))
                {
                    this._LaborCalculationType_02 = new CWE();
                    // CWE is used at positions 2, 3, 7 and 8. Only the FieldNumber written here
                    // (2) and the separate backing field set LaborCalculationType_02 apart from
                    // the other three.
                    this._LaborCalculationType_02.FieldNumber = 2;
                    this._LaborCalculationType_02.Segment = this.Segment;
                    retVal = this._LaborCalculationType_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-3: Date Format (CWE) 
        /// </summary>
        public CWE DateFormat_03
        {
            get
            {

                CWE retVal;
                retVal = this._DateFormat_03;
                // DateFormat_03 is created only while _DateFormat_03 is still null; otherwise
                // retVal keeps the stored CWE and it is returned as is.
                if ((this._DateFormat_03 == null))
                {
                    this._DateFormat_03 = new CWE();
                    this._DateFormat_03.FieldNumber = 3;
                    this._DateFormat_03.Segment = this.Segment;
                    retVal = this._DateFormat_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-4: Device Number (EI) 
        /// </summary>
        public EI DeviceNumber_04
        {
            get
            {

                EI retVal;
                retVal = this._DeviceNumber_04;
                if ((this._DeviceNumber_04 == null))
                {
                    // DeviceNumber_04 is the only EI in this segment and is bound to position 4 on
                    // first read.
                    this._DeviceNumber_04 = new EI();
                    this._DeviceNumber_04.FieldNumber = 4;
                    this._DeviceNumber_04.Segment = this.Segment;
                    retVal = this._DeviceNumber_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-5: Device Name (ST) 
        /// </summary>
        public ST DeviceName_05
        {
            // DeviceName_05 and DeviceModelName_06 are both ST, and reading one does not create
            // the other.
            get
            {

                ST retVal;
                retVal = this._DeviceName_05;
                if ((this._DeviceName_05 == null))
                {
                    this._DeviceName_05 = new ST();
                    this._DeviceName_05.FieldNumber = 5;
                    this._DeviceName_05.Segment = this.Segment;
                    retVal = this._DeviceName_05;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-6: Device Model Name (ST) 
        /// </summary>
        public ST DeviceModelName_06
        {
            get
            {

                ST retVal;
                retVal = this._DeviceModelName_06;
                if ((this._DeviceModelName_06 == null))
                {
                    this._DeviceModelName_06 = new ST();
                    this._DeviceModelName_06.FieldNumber = 6;
                    // Segment is assigned only in this creation branch, so the value copied is
                    // this.Segment at the moment position 6 is first read.
                    this._DeviceModelName_06.Segment = this.Segment;
                    retVal = this._DeviceModelName_06;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-7: Device Type (CWE) 
        /// </summary>
        public CWE DeviceType_07
        {
            // DeviceType_07 returns a non-null CWE on every read. It is created with FieldNumber 7
            // the first time and reused afterwards.
            get
            {

                CWE retVal;
                retVal = this._DeviceType_07;
                if ((this._DeviceType_07 == null))
                {
                    this._DeviceType_07 = new CWE();
                    this._DeviceType_07.FieldNumber = 7;
                    this._DeviceType_07.Segment = this.Segment;
                    retVal = this._DeviceType_07;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SCP-8: Lot Control (CWE) 
        /// </summary>
        public CWE LotControl_08
        {
            get
            {

                CWE retVal;
                retVal = this._LotControl_08;
                if ((this._LotControl_08 == null))
                {
                    this._LotControl_08 = new CWE();
                    // FieldNumber 8 is the highest position this class writes.
                    this._LotControl_08.FieldNumber = 8;
                    this._LotControl_08.Segment = this.Segment;
                    retVal = this._LotControl_08;
                }
                return retVal;
            }
        }
    }
}
