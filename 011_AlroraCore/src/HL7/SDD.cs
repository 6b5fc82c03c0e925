/*
 * Wraps an SDD segment whose seven positions are created on demand by read-only properties. Each
 * getter returns its cached field object. On the first read, it instead builds the object, sets
 * FieldNumber to the position and Segment to this segment's Segment value, and stores it before
 * returning. Repeated reads therefore share one object per position, and positions that are never
 * read stay null.
 */
namespace Alrora.Core.HL7
{
    public class SDD : BaseSegment
    {
        /// <summary>
        /// Lot Number (EI)
        /// </summary>
        private EI _LotNumber_01;
        /// <summary>
        /// Device Number (EI)
        /// </summary>
        private EI _DeviceNumber_02;
        /// <summary>
        /// Device Name (ST)
        /// </summary>
        private ST _DeviceName_03;
        /// <summary>
        /// Device Data State (IS)
        /// </summary>
        private IS _DeviceDataState_04;
        /// <summary>
        /// Load Status (IS)
        /// </summary>
        private IS _LoadStatus_05;
        /// <summary>
        /// Control Code (NM)
        /// </summary>
        private NM _ControlCode_06;
        /// <summary>
        /// Operator Name (ST)
        /// </summary>
        private ST _OperatorName_07;

        /// <summary>
        /// Passes "SDD" to BaseSegment; no field object is made here.
        /// </summary>
        public SDD() : base("SDD") { }

        /// <summary>
        /// SDD-1: Lot Number (EI) 
        /// </summary>
        public EI LotNumber_01
        {
            // LotNumber_01 and DeviceNumber_02 are both EI. They are kept apart only by
            // FieldNumber 1 and 2 and by their separate backing fields.
            get
            {

                EI retVal;
                retVal = this._LotNumber_01;
                if ((this._LotNumber_01 == null))
                {
                    this._LotNumber_01 = new EI();
                    this._LotNumber_01.FieldNumber = 1;
                    this._LotNumber_01.Segment = this.Segment;
                    retVal = this._LotNumber_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-2: Device Number (EI) 
        /// </summary>
        public EI DeviceNumber_02
        {
            get
            {

                EI retVal;
                retVal = this._DeviceNumber_02;
                if ((this._DeviceNumber_02 == null))
                {
                    this._DeviceNumber_02 = new EI();
                    this._DeviceNumber_02.FieldNumber = 2;
                    // The Segment copied here is the one this SDD has when position 2 is first
                    // read; later reads skip this line.
                    this._DeviceNumber_02.Segment = this.Segment;
                    retVal = this._DeviceNumber_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-3: Device Name (ST) 
        /// </summary>
        public ST DeviceName_03
        {
            // DeviceName_03 is an ST like OperatorName_07. The first read of either one creates
            // only that one.
            get
            {

                ST retVal;
                retVal = this._DeviceName_03;
                if ((this._DeviceName_03 == null))
                {
                    this._DeviceName_03 = new ST();
                    this._DeviceName_03.FieldNumber = 3;
                    this._DeviceName_03.Segment = this.Segment;
                    retVal = this._DeviceName_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-4: Device Data State (IS) 
        /// </summary>
        public IS DeviceDataState_04
        {
            // DeviceDataState_04 and LoadStatus_05 use IS, and each gets its own instance with
            // FieldNumber 4 or 5.
            get
            {

                IS retVal;
                retVal = this._DeviceDataState_04;
                if ((this._DeviceDataState_04 == null))
                {
                    this._DeviceDataState_04 = new IS();
                    this._DeviceDataState_04.FieldNumber = 4;
                    this._DeviceDataState_04.Segment = this.Segment;
                    retVal = this._DeviceDataState_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-5: Load Status (IS) 
        /// </summary>
        public IS LoadStatus_05
        {
            get
            {

                IS retVal;
                retVal = this._LoadStatus_05;
                if ((this._LoadStatus_05 == null))
                {
                    // A new IS is made only while _LoadStatus_05 is null, so a second read returns
                    // the first IS unchanged.
                    this._LoadStatus_05 = new IS();
                    this._LoadStatus_05.FieldNumber = 5;
                    this._LoadStatus_05.Segment = this.Segment;
                    retVal = this._LoadStatus_05;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-6: Control Code (NM) 
        /// </summary>
        public NM ControlCode_06
        {
            // ControlCode_06 is the only NM position and is bound to 6. The getter does not check
            // what the NM contains.
            get
            {

                NM retVal;
                retVal = this._ControlCode_06;
                if ((this._ControlCode_06 == null))
                {
                    this._ControlCode_06 = new NM();
                    this._ControlCode_06.FieldNumber = 6;
                    this._ControlCode_06.Segment = this.Segment;
                    retVal = this._ControlCode_06;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SDD-7: Operator Name (ST) 
        /// </summary>
        public ST OperatorName_07
        {
            // OperatorName_07 is the last position. Once it has been read, each later read is just
            // the null check and a return of the stored ST.
            get
            {

                ST retVal;
                retVal = this._OperatorName_07;
                if ((this._OperatorName_07 == null))
                {
                    this._OperatorName_07 = new ST();
                    this._OperatorName_07.FieldNumber = 7;
                    this._OperatorName_07.Segment = this.Segment;
                    retVal = this._OperatorName_07;
                }
                return retVal;
            }
        }
    }
}
