/*
 * Holds an MO at position 1 and a CWE at position 2, each created on first read and cached.
 * Reading MonetaryAmount_01.Quantity_01 builds two levels: first an MO at position 1 under this
 * node, then an NM at position 1 under that MO.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class MOC : HL7Node
  {
    private MO moMonetaryAmount_01;

      public MO MonetaryAmount_01  { 
            get  { 
                var result = moMonetaryAmount_01;
                if (result != null) return result; 
                result = new MO { Parent = this, Position = 1 };
                moMonetaryAmount_01 = result; 
                return result; 
            } 
      }

    private CWE cweChargeCode_02;

      public CWE ChargeCode_02  { 
            get  { 
                var result = cweChargeCode_02;
                if (result != null) return result; 
                result = new CWE { Parent = this, Position = 2 };
                cweChargeCode_02 = result; 
                return result; 
            } 
      }

  }//MOC
}//Alrora.Core.HL7
