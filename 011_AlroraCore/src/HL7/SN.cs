/*
 * Represents a four-part HL7 composite as an HL7Node that alternates ST and NM parts. Each getter
 * builds its part on the first read, sets SourceNode to this SN and SequenceNo to its place, 1 to
 * 4, caches it and returns that same object afterward.
 */
namespace Alrora.Core.HL7
{
    public class SN : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Comparator
        /// </summary>
        public ST Comparator_01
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

        NM _component2;
        /// <summary>
        /// Num1
        /// </summary>
        public NM Num1_02
        {
            get 
            {
                NM value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // Num1_02 is an NM at position 2. Num2_04 is a second, separate NM at position
                    // 4, with SeparatorSuffix_03 numbered between them.
                    _component2 = new NM();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ST _component3;
        /// <summary>
        /// Separator/Suffix
        /// </summary>
        public ST SeparatorSuffix_03
        {
            get 
            {
                ST value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Comparator_01 and SeparatorSuffix_03 are both ST, but each getter uses its
                    // own field and number, so reading one never creates or changes the other.
                    _component3 = new ST();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        NM _component4;
        /// <summary>
        /// Num2
        /// </summary>
        public NM Num2_04
        {
            get 
            {
                NM value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    _component4 = new NM();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        /// <summary>
        /// No parts are built here; a new SN allocates only what its callers read.
        /// </summary>
        public SN()
        {
       }
        
    }
}
