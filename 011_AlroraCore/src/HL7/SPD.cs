/*
 * Represents a four-part HL7 composite as an HL7Node with ST, ST, ID and DT parts. Each getter
 * checks its private field and creates the part if it is null. It sets SourceNode to this SPD and
 * SequenceNo to the position shown in the property suffix, then returns the cached part on every
 * read.
 */
namespace Alrora.Core.HL7
{
    public class SPD : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Specialty Name
        /// </summary>
        public ST SpecialtyName_01
        {
            get 
            {
                ST value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new ST();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ST _component2;
        /// <summary>
        /// Governing Board
        /// </summary>
        public ST GoverningBoard_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // GoverningBoard_02 is the second ST. Keeping it in _component2 rather than
                    // _component1 is what stops it from sharing the object and SequenceNo of
                    // SpecialtyName_01.
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ID _component3;
        /// <summary>
        /// Eligible or Certified
        /// </summary>
        public ID EligibleOrCertified_03
        {
            get 
            {
                ID value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    _component3 = new ID();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        DT _component4;
        /// <summary>
        /// Date of Certification
        /// </summary>
        public DT DateOfCertification_04
        {
            get 
            {
                DT value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    // DateOfCertification_04 holds a DT numbered 4. It is created even if
                    // EligibleOrCertified_03 was never read, so positions need not be filled in
                    // order.
                    _component4 = new DT();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        /// <summary>
        /// The constructor leaves all four fields null.
        /// </summary>
        public SPD()
        {
       }
        
    }
}
