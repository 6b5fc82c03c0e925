/*
 * Holds four NM children, Value1_01 to Value4_04, created on demand at positions 1 to 4 with this
 * node as Parent. Each getter checks only its own field, builds the child when that field is null
 * and keeps it.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class NA : HL7Node
  {
    private NM nMValue1_01;

      public NM Value1_01  { 
            get  { 
                var result = nMValue1_01;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 1 };
                nMValue1_01 = result; 
                return result; 
            } 
      }

    private NM nMValue2_02;

      public NM Value2_02  { 
            get  { 
                var result = nMValue2_02;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 2 };
                nMValue2_02 = result; 
                return result; 
            } 
      }

    private NM nMValue3_03;

      public NM Value3_03  { 
            get  { 
                var result = nMValue3_03;
                if (result != null) return result; 
                // Reading Value3_03 before Value1_01 is allowed. It creates only the position 3
                // child and leaves the other fields null, because the position is a fixed literal
                // that does not depend on read order.
                result = new NM { Parent = this, Position = 3 };
                nMValue3_03 = result; 
                return result; 
            } 
      }

    private NM nMValue4_04;

      public NM Value4_04  { 
            get  { 
                var result = nMValue4_04;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 4 };
                nMValue4_04 = result; 
                return result; 
            } 
      }

  }//NA
}//Alrora.Core.HL7
