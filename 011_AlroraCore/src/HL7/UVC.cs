/*
 * Represents a two-part HL7 composite as an HL7Node with a CNE part and an MO part. Each is
 * created on first read, linked back through SourceNode and numbered 1 or 2 by SequenceNo.
 */
namespace Alrora.Core.HL7
{
    public class UVC : HL7Node
    {
        CNE _component1;
        /// <summary>
        /// Value Code
        /// </summary>
        public CNE ValueCode_01
        {
            get 
            {
                CNE value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new CNE();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        MO _component2;
        /// <summary>
        /// Value Amount
        /// </summary>
        public MO ValueAmount_02
        {
            get 
            {
                MO value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // ValueAmount_02 is cached after it is first created, so every read returns
                    // the same MO and changes made to it stay on this UVC.
                    _component2 = new MO();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        public UVC()
        {
       }
        
    }
}
