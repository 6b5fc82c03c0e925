/*
 * Wraps four single-valued fields of the segment coded "PCE". Each is created on first read with
 * its position and the segment's Segment value, then cached, so repeated reads share one object.
 */
namespace Alrora.Core.HL7 {
    
    public class PCE : BaseSegment
    {
        private SI setId;
        
        private IS costCenterAccountNumber;
        
        private CWE transactionCode;
        
        private CP transactionAmountUnit;
        
        public PCE() : 
                base("PCE") {
        }

        public SI SetID_PCE_01
        {
            get {
                return this.setId = this.setId ?? new SI { Position = 1, Segment = this.Segment };
            }
        }
        
        public IS CostCenterAccountNumber_02
        {
            get {
                return this.costCenterAccountNumber = this.costCenterAccountNumber ?? new IS { Position = 2, Segment = this.Segment };
            }
        }
        
        public CWE TransactionCode_03
        {
            get {
                return this.transactionCode = this.transactionCode ?? new CWE { Position = 3, Segment = this.Segment };
            }
        }
        
        public CP TransactionAmount_Unit_04
        {
            get {
                // This is the last position. As elsewhere, the Position value, not the property
                // name, decides which field is read or written.
                return this.transactionAmountUnit = this.transactionAmountUnit ?? new CP { Position = 4, Segment = this.Segment };
            }
        }
    }
}
