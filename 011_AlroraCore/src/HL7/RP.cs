/*
 * Represents a four-part HL7 composite as an HL7Node, whose ST, HD and two ID parts come into
 * being when first read. Each getter links the new part back to this RP via SourceNode, stamps its
 * one-based SequenceNo and caches it, so every later read yields the same instance.
 */
using System;

namespace Alrora.Core.HL7
{
    public class RP : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Pointer
        /// </summary>
        public ST Pointer_01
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

        HD _component2;
        /// <summary>
        /// Application ID
        /// </summary>
        public HD ApplicationID_02
        {
            get 
            {
                HD value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // ApplicationID_02 holds an HD. The getter treats it exactly like the other
                    // parts, giving it SequenceNo 2 and this RP as SourceNode.
                    _component2 = new HD();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ID _component3;
        /// <summary>
        /// Type of Data
        /// </summary>
        public ID TypeOfData_03
        {
            get 
            {
                ID value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // TypeOfData_03 and Subtype_04 are both ID but are kept in _component3 and
                    // _component4. Pointing both getters at one field would make the two
                    // properties share one object with one SequenceNo.
                    _component3 = new ID();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        ID _component4;
        /// <summary>
        /// Subtype
        /// </summary>
        public ID Subtype_04
        {
            get 
            {
                ID value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    _component4 = new ID();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Nothing is allocated here; every part waits for its getter.
        /// </summary>
        public RP()
        {
       }
        
    }
}
