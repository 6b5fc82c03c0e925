/*
 * Holds the two parts of an HL7 composite, both of type ID, as lazily created children of this
 * node; the two are told apart only by the SequenceNo each getter assigns, 1 or 2.
 */
namespace Alrora.Core.HL7
{
    public class PT : HL7Node
    {
        ID _component1;
        /// <summary>
        /// Processing ID
        /// </summary>
        public ID ProcessingID_01
        {
            get 
            {
                ID value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new ID();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ID _component2;
        /// <summary>
        /// Processing Mode
        /// </summary>
        public ID ProcessingMode_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // A separate ID instance from the one in _component1; its SequenceNo of 2, not
                    // its type, is the only value that sets the two parts apart.
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        public PT()
        {
       }
        
    }
}
