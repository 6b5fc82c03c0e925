/*
 * Exposes eleven children at positions 1 to 11 using ID, ST, IS and NM types. Each is built on the
 * first read of its property with this node as Parent and then cached in a private field. Placer
 * properties sit at positions 2, 3, 8 and 9 and filler properties at 4, 5, 10 and 11, with the
 * same types at matching places in each group. No property has a setter, so children come only
 * from these getters.
 */
using System.ServiceModel;

namespace Alrora.Core.HL7
{
  public class OSD : HL7Node
  {
    private ID idSequenceResultsFlag_01;

      public ID SequenceResultsFlag_01  { 
            get  { 
                var result = idSequenceResultsFlag_01;
                if (result != null) return result; 
                // SequenceResultsFlag_01 is an ID, the same type used at positions 9 and 11.
                // Position is what separates these children within the parent.
                result = new ID { Parent = this, Position = 1 };
                idSequenceResultsFlag_01 = result; 
                return result; 
            } 
      }

    private ST stPlacerOrderNumberEntityIdentifier_02;

      public ST PlacerOrderNumberEntityIdentifier_02  { 
            get  { 
                var result = stPlacerOrderNumberEntityIdentifier_02;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 2 };
                stPlacerOrderNumberEntityIdentifier_02 = result; 
                return result; 
            } 
      }

    /// <summary>
    /// The IS at position 3 follows the ST at 2 in the same way that the IS at 5 follows the ST at
    /// 4. As a result, each placer property and its filler counterpart differ by exactly two
    /// positions.
    /// </summary>
    private IS iSPlacerOrderNumberNamespaceID_03;

      public IS PlacerOrderNumberNamespaceID_03  { 
            get  { 
                var result = iSPlacerOrderNumberNamespaceID_03;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 3 };
                iSPlacerOrderNumberNamespaceID_03 = result; 
                return result; 
            } 
      }

    private ST stFillerOrderNumberEntityIdentifier_04;

      public ST FillerOrderNumberEntityIdentifier_04  { 
            get  { 
                var result = stFillerOrderNumberEntityIdentifier_04;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 4 };
                stFillerOrderNumberEntityIdentifier_04 = result; 
                return result; 
            } 
      }

    private IS iSFillerOrderNumberNamespaceID_05;

      public IS FillerOrderNumberNamespaceID_05  { 
            get  { 
                var result = iSFillerOrderNumberNamespaceID_05;
                if (result != null) return result; 
                result = new IS { Parent = this, Position = 5 };
                iSFillerOrderNumberNamespaceID_05 = result; 
                return result; 
            } 
      }

    private ST stSequenceConditionValue_06;

      /// <summary>
      /// SequenceConditionValue_06 is an ST, like the children at positions 2, 4, 8 and 10, but it
      /// is kept in its own field.
      /// </summary>
      public ST SequenceConditionValue_06  { 
            get  { 
                var result = stSequenceConditionValue_06;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 6 };
                stSequenceConditionValue_06 = result; 
                return result; 
            } 
      }

    private NM nMMaximumNumberOfRepeats_07;

      /// <summary>
      /// MaximumNumberOfRepeats_07 is the only NM here. It sits between the ST at position 6 and
      /// the ST at position 8.
      /// </summary>
      public NM MaximumNumberOfRepeats_07  { 
            get  { 
                var result = nMMaximumNumberOfRepeats_07;
                if (result != null) return result; 
                result = new NM { Parent = this, Position = 7 };
                nMMaximumNumberOfRepeats_07 = result; 
                return result; 
            } 
      }

    private ST stPlacerOrderNumberUniversalID_08;

      public ST PlacerOrderNumberUniversalID_08  { 
            get  { 
                var result = stPlacerOrderNumberUniversalID_08;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 8 };
                stPlacerOrderNumberUniversalID_08 = result; 
                return result; 
            } 
      }

    /// <summary>
    /// The ID at position 9 pairs with the ST at 8, mirroring how the ID at 11 pairs with the ST at
    /// 10.
    /// </summary>
    private ID idPlacerOrderNumberUniversalIDType_09;

      public ID PlacerOrderNumberUniversalIDType_09  { 
            get  { 
                var result = idPlacerOrderNumberUniversalIDType_09;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 9 };
                idPlacerOrderNumberUniversalIDType_09 = result; 
                return result; 
            } 
      }

    private ST stFillerOrderNumberUniversalID_10;

      public ST FillerOrderNumberUniversalID_10  { 
            get  { 
                var result = stFillerOrderNumberUniversalID_10;
                if (result != null) return result; 
                result = new ST { Parent = this, Position = 10 };
                stFillerOrderNumberUniversalID_10 = result; 
                return result; 
            } 
      }

    private ID idFillerOrderNumberUniversalIDType_11;

      /// <summary>
      /// Reading FillerOrderNumberUniversalIDType_11 first builds only this ID, with Position 11.
      /// The other ten fields stay null until their own getters run.
      /// </summary>
      public ID FillerOrderNumberUniversalIDType_11  { 
            get  { 
                var result = idFillerOrderNumberUniversalIDType_11;
                if (result != null) return result; 
                result = new ID { Parent = this, Position = 11 };
                idFillerOrderNumberUniversalIDType_11 = result; 
                return result; 
            } 
      }

  }//OSD
}//Alrora.Core.HL7
