/*
 * Lazily builds an NM at position 1 and an ID at position 2. Each is parented to this node on
 * first read and reused afterwards, so neither getter ever returns null.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class MO : HL7Node
  {
    private NM nMQuantity_01;

      public NM Quantity_01  { 
            get  { 
                var result = nMQuantity_01;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 1 };
                nMQuantity_01 = result; 
                return result; 
            } 
      }

    private ID idDenomination_02;

      public ID Denomination_02  { 
            get  { 
                var result = idDenomination_02;
                if (result != null) return result; 
                // Apart from the type, this follows the same check, build, store and return steps
                // as Quantity_01.
                result = new ID { Parent = this, Position = 2 };
                idDenomination_02 = result; 
                return result; 
            } 
      }

  }//MO
}//Alrora.Core.HL7
