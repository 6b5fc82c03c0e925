/*
 * Models a coded element of six components: an identifier, a text and a coding-system ID, then the
 * same three again as an alternate set at indexes 4 to 6. Each getter creates its child on first
 * read, with this node as parent and its position as index, and reuses that child afterwards.
 */
namespace Alrora.Core.HL7
{
    public class CE : HL7Node
    {
        private ST Identifier_1;
        private ST Text_2;
        private ID NameOfCodingSystem_3;
        /// <summary>
        /// Fields 4 to 6 repeat the type order of fields 1 to 3, ST, ST, ID, for the alternate
        /// coding.
        /// </summary>
        private ST AlternateIdentifier_4;
        private ST AlternateText_5;
        private ID NameOfAlternateCodingSystem_6;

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

        #endregion
    }
}
