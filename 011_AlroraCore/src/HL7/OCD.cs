/*
 * Lazily creates a CNE at position 1 and a DT at position 2 under this node. Each getter builds
 * its child once, stores it, and returns the stored object on every later read.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class OCD : HL7Node
  {
    private CNE cneOccurrenceCode_01;

      public CNE OccurrenceCode_01  { 
            get  { 
                var result = cneOccurrenceCode_01;
                if (result != null) return result; 
                result = new CNE { Parent = this, Position = 1 };
                cneOccurrenceCode_01 = result; 
                return result; 
            } 
      }

    private DT dTOccurrenceDate_02;

      public DT OccurrenceDate_02  { 
            get  { 
                var result = dTOccurrenceDate_02;
                if (result != null) return result; 
                result = new DT { Parent = this, Position = 2 };
                dTOccurrenceDate_02 = result; 
                return result; 
            } 
      }

  }//OCD
}//Alrora.Core.HL7
