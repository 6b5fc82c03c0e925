/*
 * Holds three children, an IS, an ST and an ID at positions 1 to 3, each built on first read with
 * this HD as Parent and reused on later reads.
 */
namespace Alrora.Core.HL7
{
    public partial class HD : HL7Node
    {
        private IS namespaceID;
        private ST universalID;
        private ID universalIDType;

        public IS NamespaceID_01 => this.namespaceID ?? (this.namespaceID = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public ST UniversalID_02 => this.universalID ?? (this.universalID = new ST {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        public ID UniversalIDType_03 => this.universalIDType ?? (this.universalIDType = new ID {
            Parent = ((HL7Node)(this)),
            Position = 3
        });
    }
}
