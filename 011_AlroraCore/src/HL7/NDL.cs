/*
 * Gives lazy access to eleven children: a CNN at position 1, DTM values at 2 and 3, an HD at 7,
 * and IS values at the other positions from 4 to 11. Each is created on the first read of its
 * property, with this node as Parent and the property's number as Position, and is then reused.
 * ToXcn passes the whole node to the inherited Convert method and returns its XCN result.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class NDL : HL7Node
  {
    private CNN cnnName_01;

      /// <summary>
      /// Name_01 is the only CNN child. Like the others, its field stays null until this getter
      /// first runs.
      /// </summary>
      public CNN Name_01  { 
            get  { 
                var result = cnnName_01;
                if (result != null) return result; 
                result = new CNN { Parent = this, Position = 1 };
                cnnName_01 = result; 
                return result; 
            } 
      }

    private DTM dTMStartDateTime_02;

      public DTM StartDateTime_02  { 
            get  { 
                var result = dTMStartDateTime_02;
                if (result != null) return result; 
                result = new DTM { Parent = this, Position = 2 };
                dTMStartDateTime_02 = result; 
                return result; 
            } 
      }

    private DTM dTMEndDateTime_03;

      /// <summary>
      /// EndDateTime_03 has the same type as StartDateTime_02 but its own field, so the two never
      /// share an instance.
      /// </summary>
      public DTM EndDateTime_03  { 
            get  { 
                var result = dTMEndDateTime_03;
                if (result != null) return result; 
                result = new DTM { Parent = this, Position = 3 };
                dTMEndDateTime_03 = result; 
                return result; 
            } 
      }

    private IS iSPointOfCare_04;

      /// <summary>
      /// Positions 4 to 11 use the same types in the same order as PL's positions 1 to 8, shifted
      /// up by three. For example, PointOfCare_04 here lines up with PointOfCare_01 in PL.
      /// </summary>
      public IS PointOfCare_04  { 
            get  { 
                var result = iSPointOfCare_04;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 4 };
                iSPointOfCare_04 = result; 
                return result; 
            } 
      }

    private IS iSRoom_05;

      public IS Room_05  { 
            get  { 
                var result = iSRoom_05;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 5 };
                iSRoom_05 = result; 
                return result; 
            } 
      }

    private IS iSBed_06;

      public IS Bed_06  { 
            get  { 
                var result = iSBed_06;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 6 };
                iSBed_06 = result; 
                return result; 
            } 
      }

    private HD hDFacility_07;

      /// <summary>
      /// Facility_07 is an HD and breaks the run of IS children around it. Its Position 7 equals
      /// PL's Facility_04 plus the shift of three.
      /// </summary>
      public HD Facility_07  { 
            get  { 
                var result = hDFacility_07;
                if (result != null) return result; 
                result = new HD { Parent = this, Position = 7 };
                hDFacility_07 = result; 
                return result; 
            } 
      }

    private IS iSLocationStatus_08;

      public IS LocationStatus_08  { 
            get  { 
                var result = iSLocationStatus_08;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 8 };
                iSLocationStatus_08 = result; 
                return result; 
            } 
      }

    private IS iSPatientLocationType_09;

      public IS PatientLocationType_09  { 
            get  { 
                var result = iSPatientLocationType_09;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 9 };
                iSPatientLocationType_09 = result; 
                return result; 
            } 
      }

    private IS iSBuilding_10;

      public IS Building_10  { 
            get  { 
                var result = iSBuilding_10;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 10 };
                iSBuilding_10 = result; 
                return result; 
            } 
      }

    private IS iSFloor_11;

      public IS Floor_11  { 
            get  { 
                var result = iSFloor_11;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 11 };
                iSFloor_11 = result; 
                return result; 
            } 
      }

      /// <summary>
      /// The result comes entirely from Convert&lt;XCN&gt;(this). Nothing here reads or sets any
      /// children first, so any child property that was never read is still a null field when
      /// Convert receives this node.
      /// </summary>
      public XCN ToXcn()
      {
            return Convert<XCN>(this); 
      }

  }//NDL
}//Alrora.Core.HL7
