/*
 * Represents a three-part HL7 composite as an HL7Node whose three parts are all ST. Each is made
 * on first read, tied back through SourceNode and numbered 1, 2 or 3 through SequenceNo.
 */
namespace Alrora.Core.HL7
{
    public class SAD : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Street or Mailing Address
        /// </summary>
        public ST StreetOrMailingAddress_01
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
        /// Street Name
        /// </summary>
        public ST StreetName_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // StreetName_02 and DwellingNumber_03 share the ST type with
                    // StreetOrMailingAddress_01, so only their separate fields and SequenceNo
                    // values keep the three parts apart.
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ST _component3;
        /// <summary>
        /// Dwelling Number
        /// </summary>
        public ST DwellingNumber_03
        {
            get 
            {
                ST value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Example: reading DwellingNumber_03 and then StreetName_02 on a new SAD gives
                    // parts numbered 3 and 2. The numbers come from each getter, not from the
                    // order of the reads.
                    _component3 = new ST();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        
        public SAD()
        {
       }
        
    }
}
