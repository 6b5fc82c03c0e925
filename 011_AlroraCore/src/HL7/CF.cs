/*
 * Models a six-component coded node shaped like CE, except that FT nodes take the place of the
 * plain text at indexes 2 and 5. Each getter creates its child once, sets its parent to this node
 * and its index to the position in the suffix, and returns the cached instance on later reads.
 */
namespace Alrora.Core.HL7
{
    public class CF : HL7Node
    {
        private ST Identifier_1;
        /// <summary>
        /// This FT, together with the one at index 5, is the only difference in shape from CE. The
        /// identifier and coding-system components keep the ST and ID types.
        /// </summary>
        private FT FormattedText_2;
        private ID NameOfCodingSystem_3;
        private ST AlternateIdentifier_4;
        private FT AlternateFormattedText_5;
        private ID NameOfAlternateCodingSystem_6;

        #region Elements

        public ST Identifier_01
        {
            get
            {
                return this.Identifier_1 = this.Identifier_1 ?? new ST { parent = this, index = 1 };
            }
        }

        public FT FormattedText_02
        {
            get
            {
                return this.FormattedText_2 = this.FormattedText_2 ?? new FT { parent = this, index = 2 };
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

        public FT AlternateFormattedText_05
        {
            get
            {
                return this.AlternateFormattedText_5 = this.AlternateFormattedText_5 ?? new FT { parent = this, index = 5 };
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
