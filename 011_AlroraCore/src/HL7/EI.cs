/*
 * Holds four children at positions 1 to 4, two ST nodes, an IS and an ID, each built on first read
 * with this EI as Parent and reused thereafter.
 */
namespace Alrora.Core.HL7
{
    public partial class EI : HL7Node
    {
        private ST entityIdentifier;
        private IS namespaceID;
        private ST universalID;
        private ID universalIDType;

        public ST EntityIdentifier_01 => this.entityIdentifier ?? (this.entityIdentifier = new ST {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public IS NamespaceID_02 => this.namespaceID ?? (this.namespaceID = new IS {
            Parent = ((HL7Node)(this)),
            Position = 2
        });

        /// <summary>
        /// UniversalID_03 is a second ST, separate from the one at position 1, so the two never
        /// share an instance.
        /// </summary>
        public ST UniversalID_03 => this.universalID ?? (this.universalID = new ST {
            Parent = ((HL7Node)(this)),
            Position = 3
        });

        public ID UniversalIDType_04 => this.universalIDType ?? (this.universalIDType = new ID {
            Parent = ((HL7Node)(this)),
            Position = 4
        });
    }
}
