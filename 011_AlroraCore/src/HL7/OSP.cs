/*
 * Lazily builds a CNE at position 1 and two DT children at positions 2 and 3. Each is given this
 * node as Parent and kept for later reads.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class OSP : HL7Node
  {
    private CNE cneOccurrenceSpanCode_01;

      public CNE OccurrenceSpanCode_01  { 
            get  { 
                var result = cneOccurrenceSpanCode_01;
                if (result != null) return result; 
                // The field is read once into result, so the null check and the return both work
                // on the same reference.
                result = new CNE { Parent = this, Position = 1 };
                cneOccurrenceSpanCode_01 = result; 
                return result; 
            } 
      }

    private DT dTOccurrenceSpanStartDate_02;

      public DT OccurrenceSpanStartDate_02  { 
            get  { 
                var result = dTOccurrenceSpanStartDate_02;
                if (result != null) return result; 
                result = new DT { Parent = this, Position = 2 };
                dTOccurrenceSpanStartDate_02 = result; 
                return result; 
            } 
      }

    private DT dTOccurrenceSpanStopDate_03;

      public DT OccurrenceSpanStopDate_03  { 
            get  { 
                var result = dTOccurrenceSpanStopDate_03;
                if (result != null) return result; 
                // The stop date uses a DT field separate from the start date at position 2.
                // Nothing here checks that the two dates are in order.
                result = new DT { Parent = this, Position = 3 };
                dTOccurrenceSpanStopDate_03 = result; 
                return result; 
            } 
      }

  }//OSP
}//Alrora.Core.HL7
