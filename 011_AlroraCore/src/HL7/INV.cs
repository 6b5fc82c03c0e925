/*
 * Gives typed access to the 20 fields of the INV segment, with one property per position, each
 * created on first read and cached in a private field. A single-valued property builds an empty
 * object of its type, sets FieldIndex to the position and ParentSegment to the inherited Segment,
 * stores it and returns it. Positions 2 and 15 repeat and use FieldNodeList instances made from
 * the segment and the position. Because every read after the first returns the stored object,
 * callers can read a property, set values on the result and read it again without losing them.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// The code "INV" is handed to BaseSegment, which supplies the Segment value each field is
	/// bound to.
	/// </summary>
	public class INV : BaseSegment
	{
		/// <summary>
		/// All backing fields are null until their property is first read, and none is reset inside
		/// this class.
		/// </summary>
		private CWE substanceIdentifier;
		private FieldNodeList<CWE> substanceStatus;
		private CWE substanceType;
		private CWE inventoryContainerIdentifier;
		private CWE containerCarrierIdentifier;

		private CWE positionOnCarrier;
		private NM initialQuantity;
		private NM currentQuantity;
		private NM availableQuantity;
		private NM consumptionQuantity;

		private CWE quantityUnits;
		private DTM expirationDateTime;
		private DTM firstUsedDateTime;
		private TQ onBoardStabilityDuration;
		private FieldNodeList<CWE> testFluidIdentifier;

		private ST manufacturerLotNumber;
		private CWE manufacturerIdentifier;
		private CWE supplierIdentifier;
		private CQ onBoardStabilityTime;
		private CQ targetValue;

		public INV()
			: base("INV")
		{
		}

		public CWE SubstanceIdentifier_01
		{
			get
			{
				// The first read of position 1 creates a CWE; a second read skips the if block and
				// returns the stored CWE unchanged.
				CWE field = substanceIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 1;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				substanceIdentifier = field;
				return result;
			}
		}

		public FieldNodeList<CWE> SubstanceStatus_02
		{
			get
			{
				// Position 2 is a repeating list. The ?? builds it only while substanceStatus is
				// null, and the stored list is returned on every later read.
				FieldNodeList<CWE> list = substanceStatus ?? new FieldNodeList<CWE>(Segment, 2);
				FieldNodeList<CWE> result = list;
				substanceStatus = list;
				return result;
			}
		}

		public CWE SubstanceType_03
		{
			get
			{
				CWE field = substanceType;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 3;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				substanceType = field;
				return result;
			}
		}

		public CWE InventoryContainerIdentifier_04
		{
			get
			{
				CWE field = inventoryContainerIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 4;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				inventoryContainerIdentifier = field;
				return result;
			}
		}

		public CWE ContainerCarrierIdentifier_05
		{
			get
			{
				CWE field = containerCarrierIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 5;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				containerCarrierIdentifier = field;
				return result;
			}
		}

		public CWE PositionOnCarrier_06
		{
			get
			{
				CWE field = positionOnCarrier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 6;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				positionOnCarrier = field;
				return result;
			}
		}

		/// <summary>
		/// Positions 7 through 10 are four separate NM objects. Each read touches only its own
		/// backing field, so reading InitialQuantity_07 does not create the other three.
		/// </summary>
		public NM InitialQuantity_07
		{
			get
			{
				NM field = initialQuantity;
				NM created;
				if (field == null)
				{
					created = new NM();
					created.FieldIndex = 7;
					created.ParentSegment = Segment;
					field = created;
				}

				NM result = field;
				initialQuantity = field;
				return result;
			}
		}

		public NM CurrentQuantity_08
		{
			get
			{
				NM field = currentQuantity;
				NM created;
				if (field == null)
				{
					created = new NM();
					created.FieldIndex = 8;
					created.ParentSegment = Segment;
					field = created;
				}

				NM result = field;
				currentQuantity = field;
				return result;
			}
		}

		public NM AvailableQuantity_09
		{
			get
			{
				NM field = availableQuantity;
				NM created;
				if (field == null)
				{
					created = new NM();
					created.FieldIndex = 9;
					created.ParentSegment = Segment;
					field = created;
				}

				NM result = field;
				availableQuantity = field;
				return result;
			}
		}

		public NM ConsumptionQuantity_10
		{
			get
			{
				NM field = consumptionQuantity;
				NM created;
				if (field == null)
				{
					created = new NM();
					created.FieldIndex = 10;
					created.ParentSegment = Segment;
					field = created;
				}

				NM result = field;
				consumptionQuantity = field;
				return result;
			}
		}

		public CWE QuantityUnits_11
		{
			get
			{
				// Position 11 is a CWE kept apart from the four NM quantities; nothing in this
				// class links it to them.
				CWE field = quantityUnits;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 11;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				quantityUnits = field;
				return result;
			}
		}

		public DTM ExpirationDateTime_12
		{
			get
			{
				DTM field = expirationDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 12;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				expirationDateTime = field;
				return result;
			}
		}

		public DTM FirstUsedDateTime_13
		{
			get
			{
				DTM field = firstUsedDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 13;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				firstUsedDateTime = field;
				return result;
			}
		}

		public TQ OnBoardStabilityDuration_14
		{
			get
			{
				// Position 14 is a TQ while position 19 is a CQ. Both properties follow the same
				// creation path and differ only in type and index.
				TQ field = onBoardStabilityDuration;
				TQ created;
				if (field == null)
				{
					created = new TQ();
					created.FieldIndex = 14;
					created.ParentSegment = Segment;
					field = created;
				}

				TQ result = field;
				onBoardStabilityDuration = field;
				return result;
			}
		}

		public FieldNodeList<CWE> TestFluidIdentifier_15
		{
			get
			{
				// Position 15 is the second of the two repeating positions in this segment, built
				// once and reused like position 2.
				FieldNodeList<CWE> list = testFluidIdentifier ?? new FieldNodeList<CWE>(Segment, 15);
				FieldNodeList<CWE> result = list;
				testFluidIdentifier = list;
				return result;
			}
		}

		public ST ManufacturerLotNumber_16
		{
			get
			{
				ST field = manufacturerLotNumber;
				ST created;
				if (field == null)
				{
					created = new ST();
					created.FieldIndex = 16;
					created.ParentSegment = Segment;
					field = created;
				}

				ST result = field;
				manufacturerLotNumber = field;
				return result;
			}
		}

		public CWE ManufacturerIdentifier_17
		{
			get
			{
				CWE field = manufacturerIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 17;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				manufacturerIdentifier = field;
				return result;
			}
		}

		public CWE SupplierIdentifier_18
		{
			get
			{
				CWE field = supplierIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 18;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				supplierIdentifier = field;
				return result;
			}
		}

		public CQ OnBoardStabilityTime_19
		{
			get
			{
				CQ field = onBoardStabilityTime;
				CQ created;
				if (field == null)
				{
					created = new CQ();
					created.FieldIndex = 19;
					created.ParentSegment = Segment;
					field = created;
				}

				CQ result = field;
				onBoardStabilityTime = field;
				return result;
			}
		}

		public CQ TargetValue_20
		{
			get
			{
				// Position 20 is the highest index built here. With no gaps, each position from 1
				// to 20 has exactly one property.
				CQ field = targetValue;
				CQ created;
				if (field == null)
				{
					created = new CQ();
					created.FieldIndex = 20;
					created.ParentSegment = Segment;
					field = created;
				}

				CQ result = field;
				targetValue = field;
				return result;
			}
		}
	}
}
