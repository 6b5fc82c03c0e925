/*
 * Exposes the fields of a segment built with the identifier "SPM" as read-only properties, one for
 * each field position from 1 to 29 with no gaps. Each property builds its field object the first
 * time it is read. It stamps that object with its 1-based Position and the Segment inherited from
 * BaseSegment, stores it in the matching private field, and returns that same instance on every
 * later read. Fields that can repeat are returned as a FieldNodeList built from the same Segment
 * and position, not as a single object. Nothing is created until a property is read, and with no
 * setters a created field can't be replaced.
 */
namespace Alrora.Core.HL7
{
	public class SPM : BaseSegment
	{
		/// <summary>
		/// Backing stores for the properties below, declared in position order. Each stays null
		/// until its property is first read. Adding a field takes both a new backing field and a
		/// getter that writes to it; a getter that stored into another property's field would
		/// overwrite that property's cached object.
		/// </summary>
		private SI setId;
		private EIP specimenId;
		private FieldNodeList<EIP> specimenParentIds;
		private CWE specimenType;
		private FieldNodeList<CWE> specimenTypeModifier;
		private FieldNodeList<CWE> specimenAdditives;
		private CWE specimenCollectionMethod;
		private CWE specimenSourceSite;
		private FieldNodeList<CWE> specimenSourceSiteModifier;
		private CWE specimenCollectionSite;
		private FieldNodeList<CWE> specimenRole;
		private CQ specimenCollectionAmount;
		private NM groupedSpecimenCount;
		private FieldNodeList<ST> specimenDescription;
		private FieldNodeList<CWE> specimenHandlingCode;
		private FieldNodeList<CWE> specimenRiskCode;
		private DR specimenCollectionDateTime;
		private DTM specimenReceivedDateTime;
		private DTM specimenExpirationDateTime;
		private ID specimenAvailability;
		private FieldNodeList<CWE> specimenRejectReason;
		private CWE specimenQuality;
		private CWE specimenAppropriateness;
		private FieldNodeList<CWE> specimenCondition;
		private CQ specimenCurrentQuantity;
		private NM numberOfSpecimenContainers;
		private CWE containerType;
		private CWE containerCondition;
		private CWE specimenChildRole;

		/// <summary>
		/// Passes only the segment identifier to BaseSegment and creates no field objects, so every
		/// backing field starts out null.
		/// </summary>
		public SPM() : base("SPM")
		{
		}

		/// <summary>
		/// The getter copies the backing field into a local and builds an SI with Position 1 only
		/// when that local is null, then stores it. A second read returns the object made by the
		/// first. That object keeps the Segment value read at the first access, because
		/// ParentSegment is not refreshed afterwards.
		/// </summary>
		public SI SetID_SPM_01
		{
			get
			{
				var field = setId;
				if (field == null)
				{
					field = new SI { Position = 1, ParentSegment = Segment };
					setId = field;
				}
				return field;
			}
		}

		public EIP SpecimenID_02
		{
			get
			{
				var field = specimenId;
				if (field == null)
				{
					field = new EIP { Position = 2, ParentSegment = Segment };
					specimenId = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 3 can repeat. The null-coalescing assignment builds the FieldNodeList from
		/// Segment and 3 on the first read only, so every read returns the same list object.
		/// </summary>
		public FieldNodeList<EIP> SpecimenParentIDs_03 => specimenParentIds ?? (specimenParentIds = new FieldNodeList<EIP>(Segment, 3));

		public CWE SpecimenType_04
		{
			get
			{
				var field = specimenType;
				if (field == null)
				{
					field = new CWE { Position = 4, ParentSegment = Segment };
					specimenType = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Positions 5 and 6 share the FieldNodeList&lt;CWE&gt; type, so only the integer passed to
		/// the constructor tells them apart. In every property that integer matches the number at
		/// the end of the property name.
		/// </summary>
		public FieldNodeList<CWE> SpecimenTypeModifier_05 => specimenTypeModifier ?? (specimenTypeModifier = new FieldNodeList<CWE>(Segment, 5));

		public FieldNodeList<CWE> SpecimenAdditives_06 => specimenAdditives ?? (specimenAdditives = new FieldNodeList<CWE>(Segment, 6));

		public CWE SpecimenCollectionMethod_07
		{
			get
			{
				var field = specimenCollectionMethod;
				if (field == null)
				{
					field = new CWE { Position = 7, ParentSegment = Segment };
					specimenCollectionMethod = field;
				}
				return field;
			}
		}

		public CWE SpecimenSourceSite_08
		{
			get
			{
				var field = specimenSourceSite;
				if (field == null)
				{
					field = new CWE { Position = 8, ParentSegment = Segment };
					specimenSourceSite = field;
				}
				return field;
			}
		}

		public FieldNodeList<CWE> SpecimenSourceSiteModifier_09 => specimenSourceSiteModifier ?? (specimenSourceSiteModifier = new FieldNodeList<CWE>(Segment, 9));

		public CWE SpecimenCollectionSite_10
		{
			get
			{
				var field = specimenCollectionSite;
				if (field == null)
				{
					field = new CWE { Position = 10, ParentSegment = Segment };
					specimenCollectionSite = field;
				}
				return field;
			}
		}

		public FieldNodeList<CWE> SpecimenRole_11 => specimenRole ?? (specimenRole = new FieldNodeList<CWE>(Segment, 11));

		public CQ SpecimenCollectionAmount_12
		{
			get
			{
				var field = specimenCollectionAmount;
				if (field == null)
				{
					field = new CQ { Position = 12, ParentSegment = Segment };
					specimenCollectionAmount = field;
				}
				return field;
			}
		}

		/// <summary>
		/// NM is used here at 13 and again at 26, and the two getters differ only in Position and
		/// backing field. A copied getter needs both changed together. Otherwise two properties
		/// report the same Position, or one overwrites the other's cache.
		/// </summary>
		public NM GroupedSpecimenCount_13
		{
			get
			{
				var field = groupedSpecimenCount;
				if (field == null)
				{
					field = new NM { Position = 13, ParentSegment = Segment };
					groupedSpecimenCount = field;
				}
				return field;
			}
		}

		public FieldNodeList<ST> SpecimenDescription_14 => specimenDescription ?? (specimenDescription = new FieldNodeList<ST>(Segment, 14));

		public FieldNodeList<CWE> SpecimenHandlingCode_15 => specimenHandlingCode ?? (specimenHandlingCode = new FieldNodeList<CWE>(Segment, 15));

		public FieldNodeList<CWE> SpecimenRiskCode_16 => specimenRiskCode ?? (specimenRiskCode = new FieldNodeList<CWE>(Segment, 16));

		public DR SpecimenCollectionDateTime_17
		{
			get
			{
				var field = specimenCollectionDateTime;
				if (field == null)
				{
					field = new DR { Position = 17, ParentSegment = Segment };
					specimenCollectionDateTime = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Positions 18 and 19 both use DTM. Reading both properties gives two separate DTM
		/// objects, one with Position 18 and one with Position 19, each cached in its own field.
		/// </summary>
		public DTM SpecimenReceivedDateTime_18
		{
			get
			{
				var field = specimenReceivedDateTime;
				if (field == null)
				{
					field = new DTM { Position = 18, ParentSegment = Segment };
					specimenReceivedDateTime = field;
				}
				return field;
			}
		}

		public DTM SpecimenExpirationDateTime_19
		{
			get
			{
				var field = specimenExpirationDateTime;
				if (field == null)
				{
					field = new DTM { Position = 19, ParentSegment = Segment };
					specimenExpirationDateTime = field;
				}
				return field;
			}
		}

		public ID SpecimenAvailability_20
		{
			get
			{
				var field = specimenAvailability;
				if (field == null)
				{
					field = new ID { Position = 20, ParentSegment = Segment };
					specimenAvailability = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 21 is one of eight repeating CWE positions in this class, together with 5, 6,
		/// 9, 11, 15, 16 and 24. Like the others, it is built once and then cached.
		/// </summary>
		public FieldNodeList<CWE> SpecimenRejectReason_21 => specimenRejectReason ?? (specimenRejectReason = new FieldNodeList<CWE>(Segment, 21));

		public CWE SpecimenQuality_22
		{
			get
			{
				var field = specimenQuality;
				if (field == null)
				{
					field = new CWE { Position = 22, ParentSegment = Segment };
					specimenQuality = field;
				}
				return field;
			}
		}

		public CWE SpecimenAppropriateness_23
		{
			get
			{
				var field = specimenAppropriateness;
				if (field == null)
				{
					field = new CWE { Position = 23, ParentSegment = Segment };
					specimenAppropriateness = field;
				}
				return field;
			}
		}

		public FieldNodeList<CWE> SpecimenCondition_24 => specimenCondition ?? (specimenCondition = new FieldNodeList<CWE>(Segment, 24));

		/// <summary>
		/// CQ appears at 12 and again here at 25, so Position is the only value on the created
		/// objects that separates the two.
		/// </summary>
		public CQ SpecimenCurrentQuantity_25
		{
			get
			{
				var field = specimenCurrentQuantity;
				if (field == null)
				{
					field = new CQ { Position = 25, ParentSegment = Segment };
					specimenCurrentQuantity = field;
				}
				return field;
			}
		}

		public NM NumberOfSpecimenContainers_26
		{
			get
			{
				var field = numberOfSpecimenContainers;
				if (field == null)
				{
					field = new NM { Position = 26, ParentSegment = Segment };
					numberOfSpecimenContainers = field;
				}
				return field;
			}
		}

		public CWE ContainerType_27
		{
			get
			{
				var field = containerType;
				if (field == null)
				{
					field = new CWE { Position = 27, ParentSegment = Segment };
					containerType = field;
				}
				return field;
			}
		}

		public CWE ContainerCondition_28
		{
			get
			{
				var field = containerCondition;
				if (field == null)
				{
					field = new CWE { Position = 28, ParentSegment = Segment };
					containerCondition = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 29 is the highest this class exposes, which completes the run from 1 to 29.
		/// </summary>
		public CWE SpecimenChildRole_29
		{
			get
			{
				var field = specimenChildRole;
				if (field == null)
				{
					field = new CWE { Position = 29, ParentSegment = Segment };
					specimenChildRole = field;
				}
				return field;
			}
		}
	}
}
