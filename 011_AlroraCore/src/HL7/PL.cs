/*
 * Lazily exposes eleven children at positions 1 to 11: IS values at 1 to 3 and 5 to 8, HD values
 * at 4 and 11, an ST at 9 and an EI at 10. Each getter copies its field into a local and returns
 * it if it is set. Otherwise it builds the child with this node as Parent and its fixed Position,
 * stores it and returns it. Later reads hand back that stored object, so values set on it persist.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public partial class PL : HL7Node
  {
    private IS iSPointOfCare_01;

      public IS PointOfCare_01  { 
            get  { 
                var result = iSPointOfCare_01;
                if (result != null) return result; 
                // PointOfCare_01 begins the run of IS children; Room_02 and Bed_03 follow with the
                // same type and pattern.
                result = new IS { Parent = this, Position = 1 };
                iSPointOfCare_01 = result; 
                return result; 
            } 
      }

    private IS iSRoom_02;

      public IS Room_02  { 
            get  { 
                var result = iSRoom_02;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 2 };
                iSRoom_02 = result; 
                return result; 
            } 
      }

    private IS iSBed_03;

      public IS Bed_03  { 
            get  { 
                var result = iSBed_03;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 3 };
                iSBed_03 = result; 
                return result; 
            } 
      }

    private HD hDFacility_04;

      public HD Facility_04  { 
            get  { 
                var result = hDFacility_04;
                if (result != null) return result; 
                // Facility_04 is the first of two HD children. It and
                // AssigningAuthorityForLocation_11 are distinct objects held in separate fields.
                result = new HD { Parent = this, Position = 4 };
                hDFacility_04 = result; 
                return result; 
            } 
      }

    private IS iSLocationStatus_05;

      public IS LocationStatus_05  { 
            get  { 
                var result = iSLocationStatus_05;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 5 };
                iSLocationStatus_05 = result; 
                return result; 
            } 
      }

    private IS iSPersonLocationType_06;

      public IS PersonLocationType_06  { 
            get  { 
                var result = iSPersonLocationType_06;
                if (result != null) return result; 
                // PersonLocationType_06 is an IS, like LocationStatus_05 before it and Building_07
                // after it; only Position separates them.
                result = new IS { Parent = this, Position = 6 };
                iSPersonLocationType_06 = result; 
                return result; 
            } 
      }

    private IS iSBuilding_07;

      public IS Building_07  { 
            get  { 
                var result = iSBuilding_07;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 7 };
                iSBuilding_07 = result; 
                return result; 
            } 
      }

    private IS iSFloor_08;

      public IS Floor_08  { 
            get  { 
                var result = iSFloor_08;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 8 };
                iSFloor_08 = result; 
                return result; 
            } 
      }

    private ST stLocationDescription_09;

      public ST LocationDescription_09  { 
            get  { 
                var result = stLocationDescription_09;
                if (result != null) return result; 
                // LocationDescription_09 is the only ST child, so the IS run ends at Floor_08.
                result = new ST { Parent = this, Position = 9 };
                stLocationDescription_09 = result; 
                return result; 
            } 
      }

    private EI eIComprehensiveLocationIdentifier_10;

      public EI ComprehensiveLocationIdentifier_10  { 
            get  { 
                var result = eIComprehensiveLocationIdentifier_10;
                if (result != null) return result; 
                // ComprehensiveLocationIdentifier_10 is the only EI child. It sits between the ST
                // at position 9 and the HD at position 11.
                result = new EI { Parent = this, Position = 10 };
                eIComprehensiveLocationIdentifier_10 = result; 
                return result; 
            } 
      }

    private HD hDAssigningAuthorityForLocation_11;

      public HD AssigningAuthorityForLocation_11  { 
            get  { 
                var result = hDAssigningAuthorityForLocation_11;
                if (result != null) return result; 
                // Reading AssigningAuthorityForLocation_11 builds an HD with Position 11 even if
                // Facility_04 was never read. A caller can therefore reach position 11 while lower
                // fields are still null.
                result = new HD { Parent = this, Position = 11 };
                hDAssigningAuthorityForLocation_11 = result; 
                return result; 
            } 
      }

  }//PL
}//Alrora.Core.HL7
