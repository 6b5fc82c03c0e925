/*
 * Exposes positions 1 to 14 of a segment built with the identifier "TCC". Each property lazily
 * creates its field object on first read, sets its Position and the Segment inherited from
 * BaseSegment, caches it in a private field, and returns that instance from then on. None of these
 * positions repeat, so no FieldNodeList is used. Several field names also appear in TCD but at
 * other positions, so a getter copied between the two classes needs its Position changed.
 */
namespace Alrora.Core.HL7
{
	public class TCC : BaseSegment
	{
		private CWE universalServiceIdentifier;
		private EI equipmentTestApplicationIdentifier;
		private SPS specimenSource;
		private SN autoDilutionFactorDefault;
		private SN rerunDilutionFactorDefault;
		private SN preDilutionFactorDefault;
		private SN endogenousContentOfPreDilutionDiluent;
		private NM inventoryLimitsWarningLevel;
		private ID automaticRerunAllowed;
		private ID automaticRepeatAllowed;
		private ID automaticReflexAllowed;
		private SN equipmentDynamicRange;
		private CWE units;
		private CWE processingType;

		/// <summary>
		/// Only passes the segment identifier to BaseSegment, so all fields start null.
		/// </summary>
		public TCC() : base("TCC")
		{
		}

		/// <summary>
		/// The first read creates a CWE with Position 1 and stores it, and every later read returns
		/// that stored object.
		/// </summary>
		public CWE UniversalServiceIdentifier_01
		{
			get
			{
				var field = universalServiceIdentifier;
				if (field == null)
				{
					field = new CWE { Position = 1, ParentSegment = Segment };
					universalServiceIdentifier = field;
				}
				return field;
			}
		}

		public EI EquipmentTestApplicationIdentifier_02
		{
			get
			{
				var field = equipmentTestApplicationIdentifier;
				if (field == null)
				{
					field = new EI { Position = 2, ParentSegment = Segment };
					equipmentTestApplicationIdentifier = field;
				}
				return field;
			}
		}

		public SPS SpecimenSource_03
		{
			get
			{
				var field = specimenSource;
				if (field == null)
				{
					field = new SPS { Position = 3, ParentSegment = Segment };
					specimenSource = field;
				}
				return field;
			}
		}

		/// <summary>
		/// SN is used at positions 4, 5, 6, 7 and 12. Only the Position value and backing field
		/// differ between those getters, so both must change together when one is edited.
		/// </summary>
		public SN Auto_DilutionFactorDefault_04
		{
			get
			{
				var field = autoDilutionFactorDefault;
				if (field == null)
				{
					field = new SN { Position = 4, ParentSegment = Segment };
					autoDilutionFactorDefault = field;
				}
				return field;
			}
		}

		public SN RerunDilutionFactorDefault_05
		{
			get
			{
				var field = rerunDilutionFactorDefault;
				if (field == null)
				{
					field = new SN { Position = 5, ParentSegment = Segment };
					rerunDilutionFactorDefault = field;
				}
				return field;
			}
		}

		public SN Pre_DilutionFactorDefault_06
		{
			get
			{
				var field = preDilutionFactorDefault;
				if (field == null)
				{
					field = new SN { Position = 6, ParentSegment = Segment };
					preDilutionFactorDefault = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 7 here, whereas TCD uses the same backing field name at position 5. Position is
		/// set per class, not taken from the name.
		/// </summary>
		public SN EndogenousContentOfPre_DilutionDiluent_07
		{
			get
			{
				var field = endogenousContentOfPreDilutionDiluent;
				if (field == null)
				{
					field = new SN { Position = 7, ParentSegment = Segment };
					endogenousContentOfPreDilutionDiluent = field;
				}
				return field;
			}
		}

		public NM InventoryLimitsWarningLevel_08
		{
			get
			{
				var field = inventoryLimitsWarningLevel;
				if (field == null)
				{
					field = new NM { Position = 8, ParentSegment = Segment };
					inventoryLimitsWarningLevel = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Positions 9, 10 and 11 are all ID. For example, AutomaticRepeatAllowed_10 yields an ID
		/// with Position 10, while TCD's property of the same stem yields Position 6.
		/// </summary>
		public ID AutomaticRerunAllowed_09
		{
			get
			{
				var field = automaticRerunAllowed;
				if (field == null)
				{
					field = new ID { Position = 9, ParentSegment = Segment };
					automaticRerunAllowed = field;
				}
				return field;
			}
		}

		public ID AutomaticRepeatAllowed_10
		{
			get
			{
				var field = automaticRepeatAllowed;
				if (field == null)
				{
					field = new ID { Position = 10, ParentSegment = Segment };
					automaticRepeatAllowed = field;
				}
				return field;
			}
		}

		public ID AutomaticReflexAllowed_11
		{
			get
			{
				var field = automaticReflexAllowed;
				if (field == null)
				{
					field = new ID { Position = 11, ParentSegment = Segment };
					automaticReflexAllowed = field;
				}
				return field;
			}
		}

		public SN EquipmentDynamicRange_12
		{
			get
			{
				var field = equipmentDynamicRange;
				if (field == null)
				{
					field = new SN { Position = 12, ParentSegment = Segment };
					equipmentDynamicRange = field;
				}
				return field;
			}
		}

		public CWE Units_13
		{
			get
			{
				var field = units;
				if (field == null)
				{
					field = new CWE { Position = 13, ParentSegment = Segment };
					units = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 14 is the last field, ending the run from 1 to 14.
		/// </summary>
		public CWE ProcessingType_14
		{
			get
			{
				var field = processingType;
				if (field == null)
				{
					field = new CWE { Position = 14, ParentSegment = Segment };
					processingType = field;
				}
				return field;
			}
		}
	}
}
