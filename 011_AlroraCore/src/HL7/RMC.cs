/*
 * Represents a four-part HL7 composite as an HL7Node, with IS, IS, NM and MOP parts that are
 * created on demand. Each getter stores the new part in its own field and sets its SourceNode to
 * this RMC and its SequenceNo to the position named by the property suffix. On later reads it
 * returns the cached object.
 */
using System;

namespace Alrora.Core.HL7
{
    public class RMC : HL7Node
    {
        IS _component1;
        /// <summary>
        /// Room Type
        /// </summary>
        public IS RoomType_01
        {
            get 
            {
                IS value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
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
        /// Amount Type
        /// </summary>
        public IS AmountType_02
        {
            get 
            {
                IS value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // AmountType_02 is the second IS in this class. It must stay in _component2,
                    // separate from the _component1 behind RoomType_01, and its SequenceNo of 2 is
                    // what marks it as the second part.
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
        /// Coverage Amount
        /// </summary>
        public NM CoverageAmount_03
        {
            get 
            {
                NM value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Example: a fresh RMC read only through CoverageAmount_03 ends with
                    // _component3 set to an NM numbered 3, while the other three fields stay null.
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
                    _component4 = new MOP();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        public RMC()
        {
       }
        
    }
}
