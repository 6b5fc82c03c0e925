/*
 * Represents a two-part HL7 composite as an HL7Node, an ST and an ID. Each is built on first read
 * with this SRT as SourceNode and 1 or 2 as SequenceNo, then cached.
 */
namespace Alrora.Core.HL7
{
    public class SRT : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Sort-ByField
        /// </summary>
        public ST Sort_ByField_01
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

        ID _component2;
        /// <summary>
        /// Sequencing
        /// </summary>
        public ID Sequencing_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // Sequencing_02 is created only when read; reading Sort_ByField_01 alone
                    // leaves _component2 null.
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Empty constructor; both parts are created lazily by their getters.
        /// </summary>
        public SRT()
        {
       }
        
    }
}
