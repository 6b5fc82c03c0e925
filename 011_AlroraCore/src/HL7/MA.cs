/*
 * Exposes four NM children at positions 1 to 4. Each one is created the first time its property is
 * read and is then kept in a private field, so every later read returns that same object. Each
 * child gets this node as Parent and a Position equal to the number after the underscore in its
 * property name.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class MA : HL7Node
  {
    private NM nMSampleYFromChannel1_01;

      public NM SampleYFromChannel1_01  { 
            get  { 
                var result = nMSampleYFromChannel1_01;
                // A non-null field means an earlier read already built the child. Returning it
                // keeps any values set through that reference instead of replacing them.
                if (result != null) return result; 
                // Position is a literal and is not derived from the name, so renaming or
                // reordering these properties means changing this number by hand.
                result = new NM { Parent = this, Position = 1 };
                nMSampleYFromChannel1_01 = result; 
                return result; 
            } 
      }

    private NM nMSampleYFromChannel2_02;

      public NM SampleYFromChannel2_02  { 
            get  { 
                var result = nMSampleYFromChannel2_02;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 2 };
                nMSampleYFromChannel2_02 = result; 
                return result; 
            } 
      }

    private NM nMSampleYFromChannel3_03;

      public NM SampleYFromChannel3_03  { 
            get  { 
                var result = nMSampleYFromChannel3_03;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 3 };
                nMSampleYFromChannel3_03 = result; 
                return result; 
            } 
      }

    private NM nMSampleYFromChannel4_04;

      public NM SampleYFromChannel4_04  { 
            get  { 
                var result = nMSampleYFromChannel4_04;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 4 };
                nMSampleYFromChannel4_04 = result; 
                return result; 
            } 
      }

  }//MA
}//Alrora.Core.HL7
