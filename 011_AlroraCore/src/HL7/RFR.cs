/*
 * Represents a seven-part HL7 composite whose NR, IS, ST and TX parts are all lazily created
 * children of this node. Each property getter checks its own private field; if the field is null,
 * it creates the part, sets SourceNode to this RFR and SequenceNo to its one-based position,
 * stores it and returns it. The three NR parts and the two ST parts are separate objects told
 * apart only by their fields and SequenceNo values. Fields stay null until read, so an RFR
 * allocates only the parts callers ask for.
 */
using System;

namespace Alrora.Core.HL7
{
    public class RFR : HL7Node
    {
        NR _component1;
        /// <summary>
        /// Numeric Range
        /// </summary>
        public NR NumericRange_01
        {
            get 
            {
                NR value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    // NumericRange_01 is the first of three NR parts and gets SequenceNo 1, while
                    // AgeRange_03 and GestationalAgeRange_04 get 3 and 4 from their own getters.
                    _component1 = new NR();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        IS _component2;
        /// <summary>
        /// Administrative Sex
        /// </summary>
        public IS AdministrativeSex_02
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

        NR _component3;
        /// <summary>
        /// Age Range
        /// </summary>
        public NR AgeRange_03
        {
            get 
            {
                NR value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Example: reading AgeRange_03 on a fresh RFR finds _component3 null, creates
                    // an NR with SourceNode set to this RFR and SequenceNo 3, and returns it. A
                    // second read returns that same NR without setting either property again.
                    _component3 = new NR();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        NR _component4;
        /// <summary>
        /// Gestational Age Range
        /// </summary>
        public NR GestationalAgeRange_04
        {
            get 
            {
                NR value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    _component4 = new NR();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        ST _component5;
        /// <summary>
        /// Species
        /// </summary>
        public ST Species_05
        {
            get 
            {
                ST value;
                if (_component5 != null)
                    value = _component5;
                else 
                {
                    // Species_05 and RaceSubspecies_06 are both ST but use _component5 and
                    // _component6. Each getter must keep its own field and number, 5 or 6, or the
                    // two properties would collide on one object.
                    _component5 = new ST();
                    _component5.SourceNode = this;
                    _component5.SequenceNo = 5;
                    value = _component5;
                }
                return value;
            }
        }

        ST _component6;
        /// <summary>
        /// Race/Subspecies
        /// </summary>
        public ST RaceSubspecies_06
        {
            get 
            {
                ST value;
                if (_component6 != null)
                    value = _component6;
                else 
                {
                    _component6 = new ST();
                    _component6.SourceNode = this;
                    _component6.SequenceNo = 6;
                    value = _component6;
                }
                return value;
            }
        }

        TX _component7;
        /// <summary>
        /// Conditions
        /// </summary>
        public TX Conditions_07
        {
            get 
            {
                TX value;
                if (_component7 != null)
                    value = _component7;
                else 
                {
                    // Conditions_07 carries the highest position in this type; its SequenceNo of 7
                    // is written only here.
                    _component7 = new TX();
                    _component7.SourceNode = this;
                    _component7.SequenceNo = 7;
                    value = _component7;
                }
                return value;
            }
        }

        
        public RFR()
        {
       }
        
    }
}
