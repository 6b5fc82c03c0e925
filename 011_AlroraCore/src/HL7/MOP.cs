/*
 * Provides three children: an ID at position 1, an NM at 2 and another ID at 3. Each is made on
 * the first read of its property with this node as Parent, and later reads return that same
 * object.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class MOP : HL7Node
  {
    private ID idMoneyOrPercentageIndicator_01;

      public ID MoneyOrPercentageIndicator_01  { 
            get  { 
                var result = idMoneyOrPercentageIndicator_01;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 1 };
                idMoneyOrPercentageIndicator_01 = result; 
                return result; 
            } 
      }

    private NM nMMoneyOrPercentageQuantity_02;

      public NM MoneyOrPercentageQuantity_02  { 
            get  { 
                var result = nMMoneyOrPercentageQuantity_02;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 2 };
                nMMoneyOrPercentageQuantity_02 = result; 
                return result; 
            } 
      }

    private ID idCurrencyDenomination_03;

      public ID CurrencyDenomination_03  { 
            get  { 
                var result = idCurrencyDenomination_03;
                if (result != null) return result; 
                // This ID has its own field and instance, separate from
                // MoneyOrPercentageIndicator_01. Within this node the two are told apart only by
                // Position, 3 here and 1 there.
                result = new ID { Parent = this, Position = 3 };
                idCurrencyDenomination_03 = result; 
                return result; 
            } 
      }

  }//MOP
}//Alrora.Core.HL7
