/*
 * Gives lazy access to twenty-four children at positions 1 to 24, mixing ST, FN, IS, HD, ID, DTM,
 * CWE and DR types. Each getter returns the child already stored in its field; otherwise it builds
 * one with this node as Parent and the number that ends the property name as Position, stores it
 * and returns it. There are no setters, so each child comes from its getter and remains the same
 * object afterwards. Several types repeat at different positions, so Position is what tells
 * same-typed children apart.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class PPN : HL7Node
  {
    private ST stIDNumber_01;

      /// <summary>
      /// IDNumber_01 is an ST at position 1, the same type and position as IDNumber_01 in PLN.
      /// </summary>
      public ST IDNumber_01  { 
            get  { 
                // Copying the field into result before the check means the value tested is exactly
                // the value returned.
                var result = stIDNumber_01;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 1 };
                stIDNumber_01 = result; 
                return result; 
            } 
      }

    private FN fNFamilyName_02;

      /// <summary>
      /// FamilyName_02 is the only FN child. Reading it twice gives one object whose Position is 2.
      /// </summary>
      public FN FamilyName_02  { 
            get  { 
                var result = fNFamilyName_02;
                if (result != null) return result; 
                result = new FN { Parent = this, Position = 2 };
                fNFamilyName_02 = result; 
                return result; 
            } 
      }

    private ST stGivenName_03;

      /// <summary>
      /// GivenName_03 is one of seven ST children, at positions 1, 3, 4, 5, 6, 11 and 22. Each
      /// keeps its own field and instance.
      /// </summary>
      public ST GivenName_03  { 
            get  { 
                var result = stGivenName_03;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 3 };
                stGivenName_03 = result; 
                return result; 
            } 
      }

    private ST stSecondAndFurtherGivenNamesOrInitialsThereof_04;

      public ST SecondAndFurtherGivenNamesOrInitialsThereof_04  { 
            get  { 
                var result = stSecondAndFurtherGivenNamesOrInitialsThereof_04;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 4 };
                stSecondAndFurtherGivenNamesOrInitialsThereof_04 = result; 
                return result; 
            } 
      }

    private ST stSuffix_05;

      public ST Suffix_05  { 
            get  { 
                var result = stSuffix_05;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 5 };
                stSuffix_05 = result; 
                return result; 
            } 
      }

    private ST stPrefix_06;

      public ST Prefix_06  { 
            get  { 
                var result = stPrefix_06;
                if (result != null) return result; 
                // Prefix_06 follows Suffix_05 in position order. These literals, not the order in
                // the source, decide where each child sits.
                result = new ST { Parent = this, Position = 6 };
                stPrefix_06 = result; 
                return result; 
            } 
      }

    private IS iSDegree_07;

      public IS Degree_07  { 
            get  { 
                var result = iSDegree_07;
                if (result != null) return result; 
                // Degree_07 and SourceTable_08 are the only IS children, adjacent at positions 7
                // and 8.
                result = new IS { Parent = this, Position = 7 };
                iSDegree_07 = result; 
                return result; 
            } 
      }

    private IS iSSourceTable_08;

      public IS SourceTable_08  { 
            get  { 
                var result = iSSourceTable_08;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 8 };
                iSSourceTable_08 = result; 
                return result; 
            } 
      }

    private HD hDAssigningAuthority_09;

      public HD AssigningAuthority_09  { 
            get  { 
                var result = hDAssigningAuthority_09;
                if (result != null) return result; 
                // AssigningAuthority_09 is the first of two HD children; AssigningFacility_14 is
                // the second, each with its own field.
                result = new HD { Parent = this, Position = 9 };
                hDAssigningAuthority_09 = result; 
                return result; 
            } 
      }

    private ID idNameTypeCode_10;

      public ID NameTypeCode_10  { 
            get  { 
                var result = idNameTypeCode_10;
                if (result != null) return result; 
                // NameTypeCode_10 is one of five ID children, at positions 10, 12, 13, 16 and 19.
                // Reading one of them never builds the others.
                result = new ID { Parent = this, Position = 10 };
                idNameTypeCode_10 = result; 
                return result; 
            } 
      }

    private ST stIdentifierCheckDigit_11;

      public ST IdentifierCheckDigit_11  { 
            get  { 
                var result = stIdentifierCheckDigit_11;
                if (result != null) return result; 
                // IdentifierCheckDigit_11 is an ST placed between the ID at position 10 and the ID
                // at position 12.
                result = new ST { Parent = this, Position = 11 };
                stIdentifierCheckDigit_11 = result; 
                return result; 
            } 
      }

    private ID idCheckDigitScheme_12;

      public ID CheckDigitScheme_12  { 
            get  { 
                var result = idCheckDigitScheme_12;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 12 };
                idCheckDigitScheme_12 = result; 
                return result; 
            } 
      }

    private ID idIdentifierTypeCode_13;

      public ID IdentifierTypeCode_13  { 
            get  { 
                var result = idIdentifierTypeCode_13;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 13 };
                idIdentifierTypeCode_13 = result; 
                return result; 
            } 
      }

    private HD hDAssigningFacility_14;

      public HD AssigningFacility_14  { 
            get  { 
                var result = hDAssigningFacility_14;
                if (result != null) return result; 
                // AssigningFacility_14 is built on first read at Position 14, whether or not
                // AssigningAuthority_09 was read before it.
                result = new HD { Parent = this, Position = 14 };
                hDAssigningFacility_14 = result; 
                return result; 
            } 
      }

    private DTM dTMDateTimeActionPerformed_15;

      public DTM DateTimeActionPerformed_15  { 
            get  { 
                var result = dTMDateTimeActionPerformed_15;
                if (result != null) return result; 
                // DateTimeActionPerformed_15 is the first of three DTM children; the others are
                // EffectiveDate_20 and ExpirationDate_21.
                result = new DTM { Parent = this, Position = 15 };
                dTMDateTimeActionPerformed_15 = result; 
                return result; 
            } 
      }

    private ID idNameRepresentationCode_16;

      public ID NameRepresentationCode_16  { 
            get  { 
                var result = idNameRepresentationCode_16;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 16 };
                idNameRepresentationCode_16 = result; 
                return result; 
            } 
      }

    private CWE cweNameContext_17;

      public CWE NameContext_17  { 
            get  { 
                var result = cweNameContext_17;
                if (result != null) return result; 
                // NameContext_17 is the first of three CWE children; the others sit at positions
                // 23 and 24.
                result = new CWE { Parent = this, Position = 17 };
                cweNameContext_17 = result; 
                return result; 
            } 
      }

    private DR dRNameValidityRange_18;

      public DR NameValidityRange_18  { 
            get  { 
                var result = dRNameValidityRange_18;
                if (result != null) return result; 
                // NameValidityRange_18 is the only DR child.
                result = new DR { Parent = this, Position = 18 };
                dRNameValidityRange_18 = result; 
                return result; 
            } 
      }

    private ID idNameAssemblyOrder_19;

      public ID NameAssemblyOrder_19  { 
            get  { 
                var result = idNameAssemblyOrder_19;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 19 };
                idNameAssemblyOrder_19 = result; 
                return result; 
            } 
      }

    private DTM dTMEffectiveDate_20;

      public DTM EffectiveDate_20  { 
            get  { 
                var result = dTMEffectiveDate_20;
                if (result != null) return result; 
                // EffectiveDate_20 and ExpirationDate_21 are separate DTM instances held in
                // separate fields. Nothing here checks one date against the other.
                result = new DTM { Parent = this, Position = 20 };
                dTMEffectiveDate_20 = result; 
                return result; 
            } 
      }

    private DTM dTMExpirationDate_21;

      public DTM ExpirationDate_21  { 
            get  { 
                var result = dTMExpirationDate_21;
                if (result != null) return result; 
                result = new DTM { Parent = this, Position = 21 };
                dTMExpirationDate_21 = result; 
                return result; 
            } 
      }

    private ST stProfessionalSuffix_22;

      public ST ProfessionalSuffix_22  { 
            get  { 
                var result = stProfessionalSuffix_22;
                if (result != null) return result; 
                // ProfessionalSuffix_22 is an ST separate from Suffix_05, placed at position 22
                // rather than 5.
                result = new ST { Parent = this, Position = 22 };
                stProfessionalSuffix_22 = result; 
                return result; 
            } 
      }

    private CWE cweAssigningJurisdiction_23;

      public CWE AssigningJurisdiction_23  { 
            get  { 
                var result = cweAssigningJurisdiction_23;
                if (result != null) return result; 
                result = new CWE { Parent = this, Position = 23 };
                cweAssigningJurisdiction_23 = result; 
                return result; 
            } 
      }

    private CWE cweAssigningAgencyOrDepartment_24;

      public CWE AssigningAgencyOrDepartment_24  { 
            get  { 
                var result = cweAssigningAgencyOrDepartment_24;
                if (result != null) return result; 
                // AssigningAgencyOrDepartment_24 holds the highest position. A child added after
                // it would need its own field, getter and Position 25 to keep the positions
                // contiguous.
                result = new CWE { Parent = this, Position = 24 };
                cweAssigningAgencyOrDepartment_24 = result; 
                return result; 
            } 
      }

  }//PPN
}//Alrora.Core.HL7
