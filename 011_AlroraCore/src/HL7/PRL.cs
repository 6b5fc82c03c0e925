/*
 * Models a three-part HL7 composite as an HL7Node whose parts are built on demand. Each getter
 * returns the cached part or, on first read, creates it, points its SourceNode back at this PRL
 * and stamps its one-based position as SequenceNo, so positions 1 to 3 match the suffixes of the
 * property names.
 */
namespace Alrora.Core.HL7
{
    public class PRL : HL7Node
    {
        CWE _component1;
        /// <summary>
        /// Parent Observation Identifier
        /// </summary>
        public CWE ParentObservationIdentifier_01
        {
            get 
            {
                // Reading the property always has a side effect on an empty slot: it fills it, so
                // a caller can't use this getter to test whether the part was ever set. After the
                // first read it returns the same object every time.
                CWE value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new CWE();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ST _component2;
        /// <summary>
        /// Parent Observation Sub-ID
        /// </summary>
        public ST ParentObservationSub_Identifier_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        TX _component3;
        /// <summary>
        /// Parent Observation Value Descriptor
        /// </summary>
        public TX ParentObservationValueDescriptor_03
        {
            get 
            {
                TX value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    _component3 = new TX();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        
        public PRL()
        {
       }
        
    }
}
