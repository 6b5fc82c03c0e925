/*
 * Represents a four-part HL7 composite as an HL7Node. Every part is created on first read of its
 * property, given this object as SourceNode and its one-based position as SequenceNo, then cached
 * in a private field. Nothing is built in the constructor, so a fresh instance holds four null
 * fields until its getters are read.
 */
using System;

namespace Alrora.Core.HL7
{
    public class PTA : HL7Node
    {
        IS _component1;
        /// <summary>
        /// Policy Type
        /// </summary>
        public IS PolicyType_01
        {
            get 
            {
                IS value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    // On the first read of PolicyType_01, the new IS gets its parent and its
                    // position 1 before the getter hands it out, so the returned part already has
                    // both set.
                    _component1 = new IS();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        IS _component2;
        /// <summary>
        /// Amount Class
        /// </summary>
        public IS AmountClass_02
        {
            get 
            {
                IS value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    _component2 = new IS();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        NM _component3;
        /// <summary>
        /// Money or Percentage Quantity
        /// </summary>
        public NM MoneyOrPercentageQuantity_03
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

        MOP _component4;
        /// <summary>
        /// Money or Percentage Indicator
        /// </summary>
        public MOP MoneyOrPercentage_04
        {
            get 
            {
                MOP value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    // MoneyOrPercentage_04 follows the same steps with an MOP part at position 4.
                    // The getter takes the number from the part's place in this class, not from
                    // anything in the part itself.
                    _component4 = new MOP();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        public PTA()
        {
       }
        
    }
}
