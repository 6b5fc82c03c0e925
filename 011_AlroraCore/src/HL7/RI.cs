/*
 * Models a two-part HL7 composite with an IS part and an ST part, each built on first read,
 * pointed back to this RI through SourceNode and numbered 1 or 2. TQ.Interval_02 holds an RI, so
 * these parts can sit one level below a TQ.
 */
namespace Alrora.Core.HL7
{
    public class RI : HL7Node
    {
        IS _component1;
        /// <summary>
        /// Repeat Pattern
        /// </summary>
        public IS RepeatPattern_01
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

        ST _component2;
        /// <summary>
        /// Explicit Time Interval
        /// </summary>
        public ST ExplicitTimeInterval_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Empty constructor: both parts stay null until their getters run.
        /// </summary>
        public RI()
        {
       }
        
    }
}
