/*
 * Models a two-part HL7 composite, a CWE followed by an ST, as an HL7Node. Its getters create each
 * part on first read and give it this SCV as SourceNode and its position as SequenceNo.
 */
namespace Alrora.Core.HL7
{
    public class SCV : HL7Node
    {
        CWE _component1;
        /// <summary>
        /// Parameter Class
        /// </summary>
        public CWE ParameterClass_01
        {
            get 
            {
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
        /// Parameter Value
        /// </summary>
        public ST ParameterValue_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // ParameterValue_02 is created independently of ParameterClass_01, so an SCV
                    // can hold a value part while its class part was never read and is still null.
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        public SCV()
        {
       }
        
    }
}
