/*
 * Represents a three-part HL7 composite as an HL7Node with an ID part and two CWE parts. Each is
 * made by its getter on first read, given this VID as SourceNode and its position as SequenceNo,
 * then cached.
 */
using System;

namespace Alrora.Core.HL7
{
    public class VID : HL7Node
    {
        ID _component1;
        /// <summary>
        /// Version ID
        /// </summary>
        public ID VersionID_01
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

        CWE _component2;
        /// <summary>
        /// Internationalization Code
        /// </summary>
        public CWE InternationalizationCode_02
        {
            get 
            {
                CWE value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    // InternationalizationCode_02 and InternationalVersionID_03 are both CWE but
                    // are held in separate fields. Their SequenceNo values 2 and 3 therefore stay
                    // distinct, and reading one does not create the other.
                    _component2 = new CWE();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        CWE _component3;
        /// <summary>
        /// International Version ID
        /// </summary>
        public CWE InternationalVersionID_03
        {
            get 
            {
                CWE value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    _component3 = new CWE();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        
        /// <summary>
        /// No parts are built here; a new VID holds three null fields until its properties are
        /// read.
        /// </summary>
        public VID()
        {
       }
        
    }
}
