/*
 * Models an SLT segment with five positions. Each sits behind a read-only property that creates
 * its field object on first read and returns the same instance afterwards. The getter sets
 * FieldNumber to the position and Segment to this segment's value before storing the object. EI is
 * used at positions 1, 3 and 4, and ST at 2 and 5.
 */
namespace Alrora.Core.HL7
{
    public class SLT : BaseSegment
    {
        /// <summary>
        /// Device Number (EI)
        /// </summary>
        private EI _DeviceNumber_01;
        /// <summary>
        /// Device Name (ST)
        /// </summary>
        private ST _DeviceName_02;
        /// <summary>
        /// Lot Number (EI)
        /// </summary>
        private EI _LotNumber_03;
        /// <summary>
        /// Item Identifier (EI)
        /// </summary>
        private EI _ItemIdentifier_04;
        /// <summary>
        /// Bar Code (ST)
        /// </summary>
        private ST _BarCode_05;

        /// <summary>
        /// Passes "SLT" to BaseSegment; all five backing fields start null.
        /// </summary>
        public SLT() : base("SLT") { }

        /// <summary>
        /// SLT-1: Device Number (EI) 
        /// </summary>
        public EI DeviceNumber_01
        {
            // DeviceNumber_01 is the first of three EI positions. The FieldNumber 1 set on
            // creation separates it from positions 3 and 4.
            get
            {

                EI retVal;
                retVal = this._DeviceNumber_01;
                if ((this._DeviceNumber_01 == null))
                {
                    this._DeviceNumber_01 = new EI();
                    this._DeviceNumber_01.FieldNumber = 1;
                    this._DeviceNumber_01.Segment = this.Segment;
                    retVal = this._DeviceNumber_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SLT-2: Device Name (ST) 
        /// </summary>
        public ST DeviceName_02
        {
            get
            {

                ST retVal;
                retVal = this._DeviceName_02;
                if ((this._DeviceName_02 == null))
                {
                    this._DeviceName_02 = new ST();
                    // DeviceName_02 is bound to position 2 once. A later read returns the cached
                    // ST without setting FieldNumber again.
                    this._DeviceName_02.FieldNumber = 2;
                    this._DeviceName_02.Segment = this.Segment;
                    retVal = this._DeviceName_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SLT-3: Lot Number (EI) 
        /// </summary>
        public EI LotNumber_03
        {
            get
            {

                EI retVal;
                retVal = this._LotNumber_03;
                if ((this._LotNumber_03 == null))
                {
                    this._LotNumber_03 = new EI();
                    // LotNumber_03 reuses the EI type. Reading it on a fresh SLT creates only this
                    // one EI.
                    this._LotNumber_03.FieldNumber = 3;
                    this._LotNumber_03.Segment = this.Segment;
                    retVal = this._LotNumber_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SLT-4: Item Identifier (EI) 
        /// </summary>
        public EI ItemIdentifier_04
        {
            // ItemIdentifier_04 returns a non-null EI on every read, created with FieldNumber 4
            // the first time.
            get
            {

                EI retVal;
                retVal = this._ItemIdentifier_04;
                if ((this._ItemIdentifier_04 == null))
                {
                    this._ItemIdentifier_04 = new EI();
                    this._ItemIdentifier_04.FieldNumber = 4;
                    this._ItemIdentifier_04.Segment = this.Segment;
                    retVal = this._ItemIdentifier_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SLT-5: Bar Code (ST) 
        /// </summary>
        public ST BarCode_05
        {
            get
            {

                ST retVal;
                retVal = this._BarCode_05;
                if ((this._BarCode_05 == null))
                {
                    // BarCode_05 is the last position. Its ST gets FieldNumber 5 and the SLT's
                    // Segment when it is first read.
                    this._BarCode_05 = new ST();
                    this._BarCode_05.FieldNumber = 5;
                    this._BarCode_05.Segment = this.Segment;
                    retVal = this._BarCode_05;
                }
                return retVal;
            }
        }
    }
}
