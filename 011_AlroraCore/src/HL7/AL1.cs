using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Patient Allergy Information
    /// </summary>
    public class AL1 : BaseSegment
    {
        /// <summary>
        /// "AL1" must match this class, and it exposes six positions.
        /// </summary>
        public AL1() : base("AL1") { }

        /// <summary>
        /// Field Number: 1
        /// Element Name: Set ID - AL1
        /// Element Type: Single Element
        /// Data Type is SI
        /// </summary>
        public SI SetID_AL1_01
        {
            get
            {
                // The wrapper is created on first read and cached, with the field number equal to
                // the summary.
                return _setID_AL1_01 ?? (_setID_AL1_01 = new SI { Position = 1, Segment = Segment });
            }
        }

        SI _setID_AL1_01;
        
        /// <summary>
        /// Field Number: 2
        /// Element Name: Allergen Type Code
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AllergenTypeCode_02
        {
            get
            {
                // The type code at 2 and the allergen itself at 3 are separate CWE fields.
                return _allergenTypeCode_02 ?? (_allergenTypeCode_02 = new CWE { Position = 2, Segment = Segment });
            }
        }

        CWE _allergenTypeCode_02;
        
        /// <summary>
        /// Field Number: 3
        /// Element Name: Allergen Code/Mnemonic/Description
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AllergenCodeMnemonicDescription_03
        {
            get
            {
                return _allergenCodeMnemonicDescription_03 ?? (_allergenCodeMnemonicDescription_03 = new CWE { Position = 3, Segment = Segment });
            }
        }

        CWE _allergenCodeMnemonicDescription_03;
        
        /// <summary>
        /// Field Number: 4
        /// Element Name: Allergy Severity Code
        /// Element Type: Single Element
        /// Data Type is CWE
        /// </summary>
        public CWE AllergySeverityCode_04
        {
            get
            {
                return _allergySeverityCode_04 ?? (_allergySeverityCode_04 = new CWE { Position = 4, Segment = Segment });
            }
        }

        CWE _allergySeverityCode_04;
        
        /// <summary>
        /// Field Number: 5
        /// Element Name: Allergy Reaction Code
        /// Element Type: Multiple Element
        /// Data Type is ST
        /// </summary>
        public FieldNodeList<ST> AllergyReactionCode_05
        {
            get
            {
                // Reaction codes repeat as plain ST strings in a FieldNodeList at 5, not as coded
                // CWE values.
                return _allergyReactionCode_05 ?? (_allergyReactionCode_05 = new FieldNodeList<ST>(Segment, 5));
            }
        }

        FieldNodeList<ST> _allergyReactionCode_05;
        
        /// <summary>
        /// Field Number: 6
        /// Element Name: Identification Date
        /// Element Type: Single Element
        /// Data Type is DT
        /// </summary>
        public DT IdentificationDate_06
        {
            get
            {
                // The date is a DT at 6, the only date-only type in these segments. The others use
                // DTM.
                return _identificationDate_06 ?? (_identificationDate_06 = new DT { Position = 6, Segment = Segment });
            }
        }

        DT _identificationDate_06;
    }
}
