/*
 * Holds four children that are built on first read and then reused: an ST at position 1, an IS at
 * 2, another ST at 3 and a DT at 4. Each has this node as Parent.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class PLN : HL7Node
  {
    private ST stIDNumber_01;

      public ST IDNumber_01  { 
            get  { 
                var result = stIDNumber_01;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 1 };
                stIDNumber_01 = result; 
                return result; 
            } 
      }

    private IS iSTypeOfIDNumber_02;

      public IS TypeOfIDNumber_02  { 
            get  { 
                var result = iSTypeOfIDNumber_02;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 2 };
                iSTypeOfIDNumber_02 = result; 
                return result; 
            } 
      }

    private ST stStateOtherQualifyingInformation_03;

      public ST StateOtherQualifyingInformation_03  { 
            get  { 
                var result = stStateOtherQualifyingInformation_03;
                if (result != null) return result; 
                // StateOtherQualifyingInformation_03 is the second ST child. Its own field keeps
                // it apart from IDNumber_01 at position 1.
                result = new ST { Parent = this, Position = 3 };
                stStateOtherQualifyingInformation_03 = result; 
                return result; 
            } 
      }

    private DT dTExpirationDate_04;

      public DT ExpirationDate_04  { 
            get  { 
                var result = dTExpirationDate_04;
                if (result != null) return result; 
                // ExpirationDate_04 holds the highest position here. A fifth child would need its
                // own field, getter and Position 5 to keep the numbering contiguous.
                result = new DT { Parent = this, Position = 4 };
                dTExpirationDate_04 = result; 
                return result; 
            } 
      }

  }//PLN
}//Alrora.Core.HL7
