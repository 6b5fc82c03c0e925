/*
 * Nests two EI nodes at positions 1 and 2 in separate fields. Each EI is created on first read
 * with this EIP as Parent, and the EI's own children are created lazily in turn.
 */
namespace Alrora.Core.HL7
{
    public partial class EIP : HL7Node
    {
        private EI placerAssignedIdentifier;
        private EI fillerAssignedIdentifier;

        public EI PlacerAssignedIdentifier_01 => this.placerAssignedIdentifier ?? (this.placerAssignedIdentifier = new EI {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public EI FillerAssignedIdentifier_02 => this.fillerAssignedIdentifier ?? (this.fillerAssignedIdentifier = new EI {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
