/*
 * Exposes the four positions of an SID segment as read-only properties that create their field
 * objects on first read. A getter returns its stored object; on first read it instead builds a CWE
 * or ST, sets FieldNumber to the position, copies this segment's Segment value into it and stores
 * it. CWE sits at positions 1 and 4, and ST at 2 and 3.
 */
namespace Alrora.Core.HL7
{
    public class SID : BaseSegment
    {
        /// <summary>
        /// Application Method Identifier (CWE)
        /// </summary>
        private CWE _ApplicationMethodIdentifier_01;
        /// <summary>
        /// Substance Lot Number (ST)
        /// </summary>
        private ST _SubstanceLotNumber_02;
        /// <summary>
        /// Substance Container Identifier (ST)
        /// </summary>
        private ST _SubstanceContainerIdentifier_03;
        /// <summary>
        /// Substance Manufacturer Identifier (CWE)
        /// </summary>
        private CWE _SubstanceManufacturerIdentifier_04;

        /// <summary>
        /// "SID" is passed to BaseSegment, and no field object is made at construction.
        /// </summary>
        public SID() : base("SID") { }

        /// <summary>
        /// SID-1: Application Method Identifier (CWE) 
        /// </summary>
        public CWE ApplicationMethodIdentifier_01
        {
            // The first read of ApplicationMethodIdentifier_01 creates a CWE numbered 1. The CWE
            // at position 4 is separate and is unaffected by this read.
            get
            {

                CWE retVal;
                retVal = this._ApplicationMethodIdentifier_01;
                if ((this._ApplicationMethodIdentifier_01 == null))
                {
                    this._ApplicationMethodIdentifier_01 = new CWE();
                    this._ApplicationMethodIdentifier_01.FieldNumber = 1;
                    this._ApplicationMethodIdentifier_01.Segment = this.Segment;
                    retVal = this._ApplicationMethodIdentifier_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SID-2: Substance Lot Number (ST) 
        /// </summary>
        public ST SubstanceLotNumber_02
        {
            get
            {

                ST retVal;
                retVal = this._SubstanceLotNumber_02;
                if ((this._SubstanceLotNumber_02 == null))
                {
                    // SubstanceLotNumber_02 and SubstanceContainerIdentifier_03 are both ST, told
                    // apart by FieldNumber 2 and 3.
                    this._SubstanceLotNumber_02 = new ST();
                    this._SubstanceLotNumber_02.FieldNumber = 2;
                    this._SubstanceLotNumber_02.Segment = this.Segment;
                    retVal = this._SubstanceLotNumber_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SID-3: Substance Container Identifier (ST) 
        /// </summary>
        public ST SubstanceContainerIdentifier_03
        {
            get
            {

                ST retVal;
                retVal = this._SubstanceContainerIdentifier_03;
                if ((this._SubstanceContainerIdentifier_03 == null))
                {
                    this._SubstanceContainerIdentifier_03 = new ST();
                    this._SubstanceContainerIdentifier_03.FieldNumber = 3;
                    // Segment is written only here, on creation, so later reads of position 3 do
                    // not update it.
                    this._SubstanceContainerIdentifier_03.Segment = this.Segment;
                    retVal = this._SubstanceContainerIdentifier_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SID-4: Substance Manufacturer Identifier (CWE) 
        /// </summary>
        public CWE SubstanceManufacturerIdentifier_04
        {
            get
            {

                CWE retVal;
                retVal = this._SubstanceManufacturerIdentifier_04;
                if ((this._SubstanceManufacturerIdentifier_04 == null))
                {
                    // FieldNumber 4 is the only position information the getter gives this second
                    // CWE, separating it from the CWE at position 1.
                    this._SubstanceManufacturerIdentifier_04 = new CWE();
                    this._SubstanceManufacturerIdentifier_04.FieldNumber = 4;
                    this._SubstanceManufacturerIdentifier_04.Segment = this.Segment;
                    retVal = this._SubstanceManufacturerIdentifier_04;
                }
                return retVal;
            }
        }
    }
}
