/*
 * Defines a three-part HL7 composite as an HL7Node whose ST, ID and NM parts are each created the
 * first time their property is read, linked back through SourceNode and numbered 1 to 3 through
 * SequenceNo.
 */
namespace Alrora.Core.HL7
{
    public class RCD : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Segment Field Name
        /// </summary>
        public ST SegmentFieldName_01
        {
            get 
            {
                ST value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new ST();
                    // SourceNode and SequenceNo are set only on creation. Later reads skip this
                    // branch and return the stored object untouched, so a position changed on the
                    // part afterwards is not reset here.
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ID _component2;
        /// <summary>
        /// HL7 Data type
        /// </summary>
        public ID HL7DataType_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        NM _component3;
        /// <summary>
        /// Maximum Column Width
        /// </summary>
        public NM MaximumColumnWidth_03
        {
            get 
            {
                NM value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    _component3 = new NM();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        
        /// <summary>
        /// The constructor does no work, so a new RCD starts with all three parts null and
        /// allocates only the ones a caller reads.
        /// </summary>
        public RCD()
        {
       }
        
    }
}
