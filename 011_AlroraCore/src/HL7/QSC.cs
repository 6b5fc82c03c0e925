/*
 * Builds a four-part HL7 composite that alternates ST and ID parts, every part created by its
 * getter the first time it is read. Each getter caches the new part in its private field and sets
 * SourceNode to this QSC and SequenceNo to the part's position, so positions 1 through 4 follow
 * the property suffixes.
 */
namespace Alrora.Core.HL7
{
    public class QSC : HL7Node
    {
        ST _component1;
        /// <summary>
        /// Segment Field Name
        /// </summary>
        public ST SegmentFieldName_01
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

        ID _component2;
        /// <summary>
        /// Relational Operator
        /// </summary>
        public ID RelationalOperator_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // RelationalOperator_02 and RelationalConjunction_04 share the ID type but
                    // live in separate fields; their SequenceNo values, 2 and 4, are what
                    // distinguish them.
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        ST _component3;
        /// <summary>
        /// Value
        /// </summary>
        public ST Value_03
        {
            get 
            {
                ST value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // Value_03 reuses the ST type of SegmentFieldName_01 in a third field.
                    // Pointing this getter at _component1 instead would hand both properties the
                    // same object and leave position 3 unrepresented.
                    _component3 = new ST();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        ID _component4;
        /// <summary>
        /// Relational Conjunction
        /// </summary>
        public ID RelationalConjunction_04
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

        
        public QSC()
        {
       }
        
    }
}
