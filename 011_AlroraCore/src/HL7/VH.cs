/*
 * Represents a four-part HL7 composite as an HL7Node with two ID parts followed by two TM parts.
 * Each getter creates its part when the field is null, sets SourceNode to this VH and SequenceNo
 * to the part's position, and stores it. It returns the stored part on later reads.
 */
using System;

namespace Alrora.Core.HL7
{
    public class VH : HL7Node
    {
        ID _component1;
        /// <summary>
        /// Start Day Range
        /// </summary>
        public ID StartDayRange_01
        {
            get 
            {
                ID value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    _component1 = new ID();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        ID _component2;
        /// <summary>
        /// End Day Range
        /// </summary>
        public ID EndDayRange_02
        {
            get 
            {
                ID value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // StartDayRange_01 and EndDayRange_02 are separate ID objects numbered 1 and
                    // 2. This class does not compare the two values.
                    _component2 = new ID();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        TM _component3;
        /// <summary>
        /// Start Hour Range
        /// </summary>
        public TM StartHourRange_03
        {
            get 
            {
                TM value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    _component3 = new TM();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        TM _component4;
        /// <summary>
        /// End Hour Range
        /// </summary>
        public TM EndHourRange_04
        {
            get 
            {
                TM value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    // Example: a new VH read only through EndHourRange_04 ends with a TM numbered
                    // 4 in _component4 and with StartHourRange_03 still null, since each part is
                    // created on its own read.
                    _component4 = new TM();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        
        /// <summary>
        /// Empty constructor; all four fields start null.
        /// </summary>
        public VH()
        {
       }
        
    }
}
