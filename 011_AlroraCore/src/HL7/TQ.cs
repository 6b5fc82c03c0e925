/*
 * Represents a twelve-part HL7 composite as an HL7Node. Each part sits in a private field named
 * for its position and is created by its property getter on first read. The getter sets SourceNode
 * to this TQ and SequenceNo to that position before caching and returning the part. Interval_02
 * holds an RI, which builds its own two parts the same way, so reading
 * Interval_02.RepeatPattern_01 on a fresh TQ creates two objects: an RI under this TQ and an IS
 * under that RI.
 */
namespace Alrora.Core.HL7
{
    public partial class TQ : HL7Node
    {
        CQ _component1;
        /// <summary>
        /// Quantity
        /// </summary>
        public CQ Quantity_01
        {
            get 
            {
                CQ value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    // Quantity_01 holds a CQ numbered 1; it is created independently of the other
                    // eleven parts.
                    _component1 = new CQ();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        RI _component2;
        /// <summary>
        /// Interval
        /// </summary>
        public RI Interval_02
        {
            get 
            {
                RI value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // Interval_02 gets an RI whose SourceNode is this TQ. The RI's own parts then
                    // point to the RI, not to the TQ, which forms a two-level chain of SourceNode
                    // links.
                    _component2 = new RI();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ST _component3;
        /// <summary>
        /// Duration
        /// </summary>
        public ST Duration_03
        {
            get 
            {
                ST value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Duration_03 is one of three ST parts, together with Priority_06 and
                    // Condition_07. Each has its own field and SequenceNo: 3, 6 or 7.
                    _component3 = new ST();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        DTM _component4;
        /// <summary>
        /// Start Date/Time
        /// </summary>
        public DTM StartDateTime_04
        {
            get 
            {
                DTM value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    // StartDateTime_04 and EndDateTime_05 are separate DTM objects at positions 4
                    // and 5. Nothing here compares them or requires both to be set.
                    _component4 = new DTM();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        DTM _component5;
        /// <summary>
        /// End Date/Time
        /// </summary>
        public DTM EndDateTime_05
        {
            get 
            {
                DTM value;
                if (_component5 != null)
                    value = _component5;
                else 
                {
                    _component5 = new DTM();
                    _component5.SourceNode = this;
                    _component5.SequenceNo = 5;
                    value = _component5;
                }
                return value;
            }
        }

        ST _component6;
        /// <summary>
        /// Priority
        /// </summary>
        public ST Priority_06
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

        ST _component7;
        /// <summary>
        /// Condition
        /// </summary>
        public ST Condition_07
        {
            get 
            {
                ST value;
                if (_component7 != null)
                    value = _component7;
                else 
                {
                    _component7 = new ST();
                    _component7.SourceNode = this;
                    _component7.SequenceNo = 7;
                    value = _component7;
                }
                return value;
            }
        }

        TX _component8;
        /// <summary>
        /// Text
        /// </summary>
        public TX Text_08
        {
            get 
            {
                TX value;
                if (_component8 != null)
                    value = _component8;
                else 
                {
                    // Text_08 is the single TX part, numbered 8.
                    _component8 = new TX();
                    _component8.SourceNode = this;
                    _component8.SequenceNo = 8;
                    value = _component8;
                }
                return value;
            }
        }

        ID _component9;
        /// <summary>
        /// Conjunction
        /// </summary>
        public ID Conjunction_09
        {
            get 
            {
                ID value;
                if (_component9 != null)
                    value = _component9;
                else 
                {
                    // Conjunction_09 is the only ID part in this type, numbered 9.
                    _component9 = new ID();
                    _component9.SourceNode = this;
                    _component9.SequenceNo = 9;
                    value = _component9;
                }
                return value;
            }
        }

        OSD _component10;
        /// <summary>
        /// Order Sequencing
        /// </summary>
        public OSD OrderSequencing_10
        {
            get 
            {
                OSD value;
                if (_component10 != null)
                    value = _component10;
                else 
                {
                    // OrderSequencing_10 holds an OSD at position 10. As with the other parts,
                    // reading it is enough to create it, so code that only inspects it still
                    // allocates it.
                    _component10 = new OSD();
                    _component10.SourceNode = this;
                    _component10.SequenceNo = 10;
                    value = _component10;
                }
                return value;
            }
        }

        CWE _component11;
        /// <summary>
        /// Occurrence Duration
        /// </summary>
        public CWE OccurrenceDuration_11
        {
            get 
            {
                CWE value;
                if (_component11 != null)
                    value = _component11;
                else 
                {
                    // OccurrenceDuration_11 is a CWE at position 11, created on its first read
                    // like the rest.
                    _component11 = new CWE();
                    _component11.SourceNode = this;
                    _component11.SequenceNo = 11;
                    value = _component11;
                }
                return value;
            }
        }

        NM _component12;
        /// <summary>
        /// Total Occurrences
        /// </summary>
        public NM TotalOccurrences_12
        {
            get 
            {
                NM value;
                if (_component12 != null)
                    value = _component12;
                else 
                {
                    // Example: on a new TQ, reading TotalOccurrences_12 sets _component12 to an NM
                    // with SequenceNo 12 and SourceNode this TQ, while the other eleven fields
                    // stay null.
                    _component12 = new NM();
                    _component12.SourceNode = this;
                    _component12.SequenceNo = 12;
                    value = _component12;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Nothing is created in the constructor, so each of the twelve getters must handle a null
        /// field.
        /// </summary>
        public TQ()
        {
       }
        
    }
}
