/*
 * Represents an eleven-part HL7 composite as an HL7Node, mixing CWE, ID, NM, IS and GTS parts.
 * Each part lives in a private field named for its position and is created only when its property
 * is first read; the getter then sets SourceNode to this RPT and SequenceNo to that position,
 * caches the part and returns it. Repeated reads return the cached object, so changes made through
 * a returned part stay on this RPT. A new RPT holds eleven null fields, and reading a property is
 * enough to create its part.
 */
using System;

namespace Alrora.Core.HL7
{
    public class RPT : HL7Node
    {
        CWE _component1;
        /// <summary>
        /// Repeat Pattern Code
        /// </summary>
        public CWE RepeatPatternCode_01
        {
            get 
            {
                CWE value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    // RepeatPatternCode_01 is the only CWE part here; this getter gives it
                    // SequenceNo 1.
                    _component1 = new CWE();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ID _component2;
        /// <summary>
        /// Calendar Alignment
        /// </summary>
        public ID CalendarAlignment_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // CalendarAlignment_02 is the first of three ID parts; the others are
                    // InstitutionSpecifiedTime_07 and Event_08. Each keeps its own field so that
                    // their SequenceNo values 2, 7 and 8 stay distinct.
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        NM _component3;
        /// <summary>
        /// Phase Range Begin Value
        /// </summary>
        public NM PhaseRangeBeginValue_03
        {
            get 
            {
                NM value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // PhaseRangeBeginValue_03 and PhaseRangeEndValue_04 are separate NM objects at
                    // positions 3 and 4. Nothing here compares the begin value with the end value.
                    _component3 = new NM();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        NM _component4;
        /// <summary>
        /// Phase Range End Value
        /// </summary>
        public NM PhaseRangeEndValue_04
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

        NM _component5;
        /// <summary>
        /// Period Quantity
        /// </summary>
        public NM PeriodQuantity_05
        {
            get 
            {
                NM value;
                if (_component5 != null)
                    value = _component5;
                else 
                {
                    // PeriodQuantity_05 is the third NM. PeriodUnits_06 is a separate part, so the
                    // two are created and numbered independently, and one may exist while the
                    // other is still null.
                    _component5 = new NM();
                    _component5.SourceNode = this;
                    _component5.SequenceNo = 5;
                    value = _component5;
                }
                return value;
            }
        }

        IS _component6;
        /// <summary>
        /// Period Units
        /// </summary>
        public IS PeriodUnits_06
        {
            get 
            {
                IS value;
                if (_component6 != null)
                    value = _component6;
                else 
                {
                    _component6 = new IS();
                    _component6.SourceNode = this;
                    _component6.SequenceNo = 6;
                    value = _component6;
                }
                return value;
            }
        }

        ID _component7;
        /// <summary>
        /// Institution Specified Time
        /// </summary>
        public ID InstitutionSpecifiedTime_07
        {
            get 
            {
                ID value;
                if (_component7 != null)
                    value = _component7;
                else 
                {
                    _component7 = new ID();
                    _component7.SourceNode = this;
                    _component7.SequenceNo = 7;
                    value = _component7;
                }
                return value;
            }
        }

        ID _component8;
        /// <summary>
        /// Event
        /// </summary>
        public ID Event_08
        {
            get 
            {
                ID value;
                if (_component8 != null)
                    value = _component8;
                else 
                {
                    _component8 = new ID();
                    _component8.SourceNode = this;
                    _component8.SequenceNo = 8;
                    value = _component8;
                }
                return value;
            }
        }

        NM _component9;
        /// <summary>
        /// Event Offset Quantity
        /// </summary>
        public NM EventOffsetQuantity_09
        {
            get 
            {
                NM value;
                if (_component9 != null)
                    value = _component9;
                else 
                {
                    // Example: reading EventOffsetQuantity_09 on a fresh RPT creates an NM with
                    // SequenceNo 9 and SourceNode this RPT, leaving EventOffsetUnits_10 null until
                    // it too is read.
                    _component9 = new NM();
                    _component9.SourceNode = this;
                    _component9.SequenceNo = 9;
                    value = _component9;
                }
                return value;
            }
        }

        IS _component10;
        /// <summary>
        /// Event Offset Units
        /// </summary>
        public IS EventOffsetUnits_10
        {
            get 
            {
                IS value;
                if (_component10 != null)
                    value = _component10;
                else 
                {
                    // SequenceNo reaches two digits here. The value 10 is a plain number set by
                    // this getter, not derived from the field name.
                    _component10 = new IS();
                    _component10.SourceNode = this;
                    _component10.SequenceNo = 10;
                    value = _component10;
                }
                return value;
            }
        }

        GTS _component11;
        /// <summary>
        /// General Timing Specification
        /// </summary>
        public GTS GeneralTimingSpecification_11
        {
            get 
            {
                GTS value;
                if (_component11 != null)
                    value = _component11;
                else 
                {
                    // GeneralTimingSpecification_11 holds a GTS at position 11, the last part of
                    // this type, created and cached like the others.
                    _component11 = new GTS();
                    _component11.SourceNode = this;
                    _component11.SequenceNo = 11;
                    value = _component11;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Because the constructor is empty, every one of the eleven getters has to null-check its
        /// field before use.
        /// </summary>
        public RPT()
        {
       }
        
    }
}
