/*
 * Provides five children that are built on first read and cached: CWE values at positions 1 and 2,
 * DT values at 3 and 4, and an EI at 5. Each is parented to this node.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class PIP : HL7Node
  {
    private CWE cwePrivilege_01;

      public CWE Privilege_01  { 
            get  { 
                var result = cwePrivilege_01;
                if (result != null) return result; 
                result = new CWE { Parent = this, Position = 1 };
                cwePrivilege_01 = result; 
                return result; 
            } 
      }

    private CWE cwePrivilegeClass_02;

      public CWE PrivilegeClass_02  { 
            get  { 
                var result = cwePrivilegeClass_02;
                if (result != null) return result; 
                // PrivilegeClass_02 shares the CWE type with Privilege_01 but has its own field.
                // Position 2 is what orders it after Privilege_01.
                result = new CWE { Parent = this, Position = 2 };
                cwePrivilegeClass_02 = result; 
                return result; 
            } 
      }

    private DT dTExpirationDate_03;

      public DT ExpirationDate_03  { 
            get  { 
                var result = dTExpirationDate_03;
                if (result != null) return result; 
                // ExpirationDate_03 comes before ActivationDate_04 in position order. The numbers
                // are fixed literals, so swapping the two properties in the source would not swap
                // their positions.
                result = new DT { Parent = this, Position = 3 };
                dTExpirationDate_03 = result; 
                return result; 
            } 
      }

    private DT dTActivationDate_04;

      public DT ActivationDate_04  { 
            get  { 
                var result = dTActivationDate_04;
                if (result != null) return result; 
                result = new DT { Parent = this, Position = 4 };
                dTActivationDate_04 = result; 
                return result; 
            } 
      }

    private EI eIFacility_05;

      public EI Facility_05  { 
            get  { 
                var result = eIFacility_05;
                if (result != null) return result; 
                // Facility_05 is the only EI child. Reading it twice returns the same object, with
                // Position 5.
                result = new EI { Parent = this, Position = 5 };
                eIFacility_05 = result; 
                return result; 
            } 
      }

  }//PIP
}//Alrora.Core.HL7
