/*
 * Represents a seven-part HL7 composite as an HL7Node made mostly of CWE parts, with one TX part
 * at position 3. Every getter follows the same steps: it returns the part in its private field if
 * there is one; otherwise it creates the part, sets SourceNode to this SPS and SequenceNo to its
 * one-based position, stores it and returns it. The six CWE parts live side by side and differ
 * only in field and SequenceNo. A fresh SPS holds seven nulls until its properties are read.
 */
namespace Alrora.Core.HL7
{
    public class SPS : HL7Node
    {
        CWE _component1;
        /// <summary>
        /// Specimen Source Name or Code
        /// </summary>
        public CWE SpecimenSourceNameOrCode_01
        {
            get 
            {
                CWE value;
                if (_component1 != null)
                    value = _component1;
                else 
                {
                    // SpecimenSourceNameOrCode_01 gets SequenceNo 1. Like the other CWE parts
                    // here, it is a separate instance that no other property shares.
                    _component1 = new CWE();
                    _component1.SourceNode = this;
                    _component1.SequenceNo = 1;
                    value = _component1;
                }
                return value;
            }
        }

        CWE _component2;
        /// <summary>
        /// Additives
        /// </summary>
        public CWE Additives_02
        {
            get 
            {
                CWE value;
                if (_component2 != null)
                    value = _component2;
                else 
                {
                    _component2 = new CWE();
                    _component2.SourceNode = this;
                    _component2.SequenceNo = 2;
                    value = _component2;
                }
                return value;
            }
        }

        TX _component3;
        /// <summary>
        /// Specimen Collection Method
        /// </summary>
        public TX SpecimenCollectionMethod_03
        {
            get 
            {
                TX value;
                if (_component3 != null)
                    value = _component3;
                else 
                {
                    // SpecimenCollectionMethod_03 is the one TX part, placed between the CWE parts
                    // at positions 2 and 4.
                    _component3 = new TX();
                    _component3.SourceNode = this;
                    _component3.SequenceNo = 3;
                    value = _component3;
                }
                return value;
            }
        }

        CWE _component4;
        /// <summary>
        /// Body Site
        /// </summary>
        public CWE BodySite_04
        {
            get 
            {
                CWE value;
                if (_component4 != null)
                    value = _component4;
                else 
                {
                    // Example: reading BodySite_04 and then SiteModifier_05 on a new SPS creates
                    // two CWE objects with SequenceNo 4 and 5, both with SourceNode set to this
                    // SPS. Reading BodySite_04 again returns the first one.
                    _component4 = new CWE();
                    _component4.SourceNode = this;
                    _component4.SequenceNo = 4;
                    value = _component4;
                }
                return value;
            }
        }

        CWE _component5;
        /// <summary>
        /// Site Modifier
        /// </summary>
        public CWE SiteModifier_05
        {
            get 
            {
                CWE value;
                if (_component5 != null)
                    value = _component5;
                else 
                {
                    _component5 = new CWE();
                    _component5.SourceNode = this;
                    _component5.SequenceNo = 5;
                    value = _component5;
                }
                return value;
            }
        }

        CWE _component6;
        /// <summary>
        /// Collection Method Modifier Code
        /// </summary>
        public CWE CollectionMethodModifierCode_06
        {
            get 
            {
                CWE value;
                if (_component6 != null)
                    value = _component6;
                else 
                {
                    // CollectionMethodModifierCode_06 and SpecimenRole_07 repeat the CWE pattern
                    // at positions 6 and 7. Copying a getter to add a part means changing its
                    // field, type and SequenceNo together, or two properties end up sharing a part
                    // or a position.
                    _component6 = new CWE();
                    _component6.SourceNode = this;
                    _component6.SequenceNo = 6;
                    value = _component6;
                }
                return value;
            }
        }

        CWE _component7;
        /// <summary>
        /// Specimen Role
        /// </summary>
        public CWE SpecimenRole_07
        {
            get 
            {
                CWE value;
                if (_component7 != null)
                    value = _component7;
                else 
                {
                    _component7 = new CWE();
                    _component7.SourceNode = this;
                    _component7.SequenceNo = 7;
                    value = _component7;
                }
                return value;
            }
        }

        
        public SPS()
        {
       }
        
    }
}
