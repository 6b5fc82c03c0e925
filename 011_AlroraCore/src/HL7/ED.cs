/*
 * Holds five children at positions 1 to 5, an HD, three ID nodes and a TX, each created on first
 * read with this ED as Parent and cached in its field.
 */
namespace Alrora.Core.HL7
{
    public partial class ED : HL7Node
    {
        private HD sourceApplication;
        private ID typeOfData;
        private ID dataSubtype;
        private ID encoding;
        private TX data;

        public HD SourceApplication_01 => this.sourceApplication ?? (this.sourceApplication = new HD {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        /// <summary>
        /// The three ID getters at positions 2, 3 and 4 each keep their own field, so their nodes
        /// are distinct even though the type is shared.
        /// </summary>
        public ID TypeOfData_02 => this.typeOfData ?? (this.typeOfData = new ID {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public ID DataSubtype_03 => this.dataSubtype ?? (this.dataSubtype = new ID {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public ID Encoding_04 => this.encoding ?? (this.encoding = new ID {
            Parent = ((HL7Node)(this)),
            Position = 4
        });

        public TX Data_05 => this.data ?? (this.data = new TX {
            Parent = ((HL7Node)(this)),
            Position = 5
        });
    }
}
