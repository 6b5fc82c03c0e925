/*
 * Holds an IS at position 1 and a DTM at position 2, each created once on first read with this FC
 * as Parent and then returned from its cached field.
 */
namespace Alrora.Core.HL7
{
    public class FC : HL7Node
    {
        private IS financialClassCode;
        private DTM effectiveDate;

        public IS FinancialClassCode_01 => this.financialClassCode ?? (this.financialClassCode = new IS {
            Parent = ((HL7Node)(this)),
            Position = 1
        });

        public DTM EffectiveDate_02 => this.effectiveDate ?? (this.effectiveDate = new DTM {
            Parent = ((HL7Node)(this)),
            Position = 2
        });
    }
}
