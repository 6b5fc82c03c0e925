/*
 * Holds five ST children at positions 1 to 5, each created on first read with this FN as Parent
 * and kept in its own field.
 */
namespace Alrora.Core.HL7
{
    public class FN : HL7Node
    {
        private ST surname;
        private ST ownSurnamePrefix;
        private ST ownSurname;
        private ST surnamePrefixFromPartnerSpouse;
        private ST surnameFromPartnerSpouse;

        /// <summary>
        /// The five getters share the ST type but not instances. For example, Surname_01 and
        /// OwnSurname_03 give two distinct nodes with Positions 1 and 3.
        /// </summary>
        public ST Surname_01 => this.surname ?? (this.surname = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public ST OwnSurnamePrefix_02 => this.ownSurnamePrefix ?? (this.ownSurnamePrefix = new ST {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public ST OwnSurname_03 => this.ownSurname ?? (this.ownSurname = new ST {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public ST SurnamePrefixFromPartnerSpouse_04 => this.surnamePrefixFromPartnerSpouse ?? (this.surnamePrefixFromPartnerSpouse = new ST {
            Parent = ((HL7Node)(this)),
            Position = 4
        });

        public ST SurnameFromPartnerSpouse_05 => this.surnameFromPartnerSpouse ?? (this.surnameFromPartnerSpouse = new ST {
            Parent = ((HL7Node)(this)),
            Position = 5
        });
    }
}
