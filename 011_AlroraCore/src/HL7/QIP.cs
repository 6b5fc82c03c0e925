/*
 * Describes a two-part HL7 composite whose parts are both ST values, each created lazily on first
 * access and tagged with this node as SourceNode and its position, 1 or 2, as SequenceNo.
 */
namespace Alrora.Core.HL7
{
    public class QIP : HL7Node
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

        ST _component2;
        /// <summary>
        /// Values
        /// </summary>
        public ST Values_02
        {
            get 
            {
                ST value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // Values_02 gets its own ST instance, distinct from the one behind
                    // SegmentFieldName_01. After the first read the same object comes back, so
                    // edits made through it persist on this node.
                    _component2 = new ST();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        
        public QIP()
        {
       }
        
    }
}
