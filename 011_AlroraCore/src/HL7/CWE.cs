/*
 * Models a nine-component coded node with the same types and positions as CNE. It holds an ST
 * identifier and text with an ID coding system, the same three again as an alternate, ST version
 * IDs at 7 and 8, and an ST original text at 9. Each getter creates its child lazily, links it to
 * this node with its 1-based index, and caches it. CP and CQ create instances of this type as
 * their units components, so reads through them reach these getters.
 */
namespace Alrora.Core.HL7
{
    public partial class CWE : HL7Node
    {
        private ST Identifier_1;
        private ST Text_2;
        private ID NameOfCodingSystem_3;
        private ST AlternateIdentifier_4;
        private ST AlternateText_5;
        private ID NameOfAlternateCodingSystem_6;
        /// <summary>
        /// From index 7 on, all components are ST nodes that extend the six-component coded layout.
        /// </summary>
        private ST CodingSystemVersionID_7;
        private ST AlternateCodingSystemVersionID_8;
        private ST OriginalText_9;

        #region Elements

        public ST Identifier_01
        {
            get
            {
                return this.Identifier_1 = this.Identifier_1 ?? new ST { parent = this, index = 1 };
            }
        }

        public ST Text_02
        {
            get
            {
                return this.Text_2 = this.Text_2 ?? new ST { parent = this, index = 2 };
            }
        }

        public ID NameOfCodingSystem_03
        {
            get
            {
                return this.NameOfCodingSystem_3 = this.NameOfCodingSystem_3 ?? new ID { parent = this, index = 3 };
            }
        }

        public ST AlternateIdentifier_04
        {
            get
            {
                return this.AlternateIdentifier_4 = this.AlternateIdentifier_4 ?? new ST { parent = this, index = 4 };
            }
        }

        public ST AlternateText_05
        {
            get
            {
                return this.AlternateText_5 = this.AlternateText_5 ?? new ST { parent = this, index = 5 };
            }
        }

        public ID NameOfAlternateCodingSystem_06
        {
            get
            {
                return this.NameOfAlternateCodingSystem_6 = this.NameOfAlternateCodingSystem_6 ?? new ID { parent = this, index = 6 };
            }
        }

        public ST CodingSystemVersionID_07
        {
            get
            {
                return this.CodingSystemVersionID_7 = this.CodingSystemVersionID_7 ?? new ST { parent = this, index = 7 };
            }
        }

        public ST AlternateCodingSystemVersionID_08
        {
            get
            {
                return this.AlternateCodingSystemVersionID_8 = this.AlternateCodingSystemVersionID_8 ?? new ST { parent = this, index = 8 };
            }
        }

        public ST OriginalText_09
        {
            get
            {
                // The child made here sits at index 9, the last one. Reading it on a fresh node
                // creates only this ST and leaves the other fields null.
                return this.OriginalText_9 = this.OriginalText_9 ?? new ST { parent = this, index = 9 };
            }
        }

        #endregion
    }
}
