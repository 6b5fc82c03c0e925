/*
 * Holds two NM children, LowValue_01 at position 1 and HighValue_02 at position 2. Each is created
 * on first read with this node as Parent and returned from its cached field afterwards; nothing
 * here compares the two values.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class NR : HL7Node
  {
    private NM nMLowValue_01;

      public NM LowValue_01  { 
            get  { 
                var result = nMLowValue_01;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 1 };
                nMLowValue_01 = result; 
                return result; 
            } 
      }

    private NM nMHighValue_02;

      public NM HighValue_02  { 
            get  { 
                var result = nMHighValue_02;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 2 };
                nMHighValue_02 = result; 
                return result; 
            } 
      }

  }//NR
}//Alrora.Core.HL7
