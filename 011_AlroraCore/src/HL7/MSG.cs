/*
 * Gives access to three ID children at positions 1, 2 and 3. Each is built on first read with this
 * node as its Parent and cached in its own field for later reads.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class MSG : HL7Node
  {
    private ID idMessageCode_01;

      public ID MessageCode_01  { 
            get  { 
                var result = idMessageCode_01;
                if (result != null) return result; 
                // All three properties share the type ID, so the Position set here is what marks
                // MessageCode_01 as the first child rather than TriggerEvent_02 or
                // MessageStructure_03.
                result = new ID { Parent = this, Position = 1 };
                idMessageCode_01 = result; 
                return result; 
            } 
      }

    private ID idTriggerEvent_02;

      public ID TriggerEvent_02  { 
            get  { 
                var result = idTriggerEvent_02;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 2 };
                idTriggerEvent_02 = result; 
                return result; 
            } 
      }

    private ID idMessageStructure_03;

      public ID MessageStructure_03  { 
            get  { 
                var result = idMessageStructure_03;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 3 };
                idMessageStructure_03 = result; 
                return result; 
            } 
      }

  }//MSG
}//Alrora.Core.HL7
