/*
 * Models the IN3 segment as a set of field objects that are built only when first needed, with one
 * public property for each field position from 1 to 25. Each property reads its private backing
 * field. While that field is still null, the property creates an empty object of the field's type,
 * stamps it with its 1-based position and the segment it belongs to, stores it and returns it.
 * Later reads return that same stored instance, so values set on it through one read are seen by
 * every later read. Repeating positions use a FieldNodeList built from the segment and the
 * position instead of a single object.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// The segment code "IN3" goes to the BaseSegment constructor. The Segment value handed to
	/// every field below comes from that base class, and each property reads it only once, when its
	/// field is first built.
	/// </summary>
	public class IN3 : BaseSegment
	{
		/// <summary>
		/// Every backing field starts out null and is filled by its property on first read. Nothing
		/// in this class sets one back to null, so once an object is built it lives as long as the
		/// segment instance.
		/// </summary>
		private SI setId;
		private CX certificationNumber;
		/// <summary>
		/// List-typed fields hold positions that can repeat. Their lists are built the same lazy
		/// way, but they receive the position through the FieldNodeList constructor rather than a
		/// FieldIndex setter.
		/// </summary>
		private FieldNodeList<XCN> certifiedBy;
		private ID certificationRequired;
		private MOP penalty;
		private DTM certificationDateTime;
		private DTM certificationModifyDateTime;

		private FieldNodeList<XCN> operators;
		private DT certificationBeginDate;
		private DT certificationEndDate;
		private DTN days;
		private CWE nonConcurCodeDescription;
		private DTM nonConcurEffectiveDateTime;

		private FieldNodeList<XCN> physicianReviewer;
		private ST certificationContact;
		private FieldNodeList<XTN> certificationContactPhoneNumber;
		private CWE appealReason;
		private CWE certificationAgency;

		private FieldNodeList<XTN> certificationAgencyPhoneNumber;
		private FieldNodeList<ICD> preCertificationRequirement;
		private ST caseManager;
		private DT secondOpinionDate;
		private IS secondOpinionStatus;

		private FieldNodeList<IS> secondOpinionDocumentationReceived;
		private FieldNodeList<XCN> secondOpinionPhysician;

		/// <summary>
		/// Only the segment code is passed on and no field object is built here, so a segment whose
		/// properties are never read allocates nothing beyond itself.
		/// </summary>
		public IN3()
			: base("IN3")
		{
		}

		/// <summary>
		/// The null check, creation and store-back steps below are the pattern every single-valued
		/// property in this file repeats; only the type, the backing field and the position differ.
		/// </summary>
		public SI SetID_IN3_01
		{
			get
			{
				SI field = setId;
				SI created;
				// Taken on the first read only. FieldIndex equals the number at the end of the
				// property name, so SetID_IN3_01 gets 1. Changing one without the other would make
				// the name disagree with the position actually addressed.
				if (field == null)
				{
					created = new SI();
					created.FieldIndex = 1;
					// ParentSegment is assigned here and never again, so the cached object keeps
					// the Segment value that was current at its first read.
					created.ParentSegment = Segment;
					field = created;
				}

				SI result = field;
				// On the first read, storing the object is what makes later reads return the same
				// instance instead of building a fresh empty one. On later reads it rewrites the
				// object the field already held.
				setId = field;
				return result;
			}
		}

		public CX CertificationNumber_02
		{
			get
			{
				CX field = certificationNumber;
				CX created;
				if (field == null)
				{
					created = new CX();
					created.FieldIndex = 2;
					created.ParentSegment = Segment;
					field = created;
				}

				CX result = field;
				certificationNumber = field;
				return result;
			}
		}

		public FieldNodeList<XCN> CertifiedBy_03
		{
			get
			{
				// The ?? operator builds the list only when the backing field is null. Once the
				// field holds a list the constructor is not called again, so position 3 is bound
				// to the segment once.
				FieldNodeList<XCN> list = certifiedBy ?? new FieldNodeList<XCN>(Segment, 3);
				FieldNodeList<XCN> result = list;
				certifiedBy = list;
				return result;
			}
		}

		public ID CertificationRequired_04
		{
			get
			{
				ID field = certificationRequired;
				ID created;
				if (field == null)
				{
					created = new ID();
					created.FieldIndex = 4;
					created.ParentSegment = Segment;
					field = created;
				}

				ID result = field;
				certificationRequired = field;
				return result;
			}
		}

		public MOP Penalty_05
		{
			get
			{
				MOP field = penalty;
				MOP created;
				if (field == null)
				{
					created = new MOP();
					created.FieldIndex = 5;
					created.ParentSegment = Segment;
					field = created;
				}

				MOP result = field;
				penalty = field;
				return result;
			}
		}

		public DTM CertificationDateTime_06
		{
			get
			{
				DTM field = certificationDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 6;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				certificationDateTime = field;
				return result;
			}
		}

		public DTM CertificationModifyDateTime_07
		{
			get
			{
				DTM field = certificationModifyDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 7;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				certificationModifyDateTime = field;
				return result;
			}
		}

		public FieldNodeList<XCN> Operator_08
		{
			get
			{
				// Same lazy list pattern as CertifiedBy_03, here bound to position 8 through the
				// operators backing field.
				FieldNodeList<XCN> list = operators ?? new FieldNodeList<XCN>(Segment, 8);
				FieldNodeList<XCN> result = list;
				operators = list;
				return result;
			}
		}

		public DT CertificationBeginDate_09
		{
			get
			{
				DT field = certificationBeginDate;
				DT created;
				if (field == null)
				{
					created = new DT();
					created.FieldIndex = 9;
					created.ParentSegment = Segment;
					field = created;
				}

				DT result = field;
				certificationBeginDate = field;
				return result;
			}
		}

		/// <summary>
		/// Positions 9 and 10 both use DT and differ only in index, so swapping the two FieldIndex
		/// values would swap which date each property addresses without any compile error.
		/// </summary>
		public DT CertificationEndDate_10
		{
			get
			{
				DT field = certificationEndDate;
				DT created;
				if (field == null)
				{
					created = new DT();
					created.FieldIndex = 10;
					created.ParentSegment = Segment;
					field = created;
				}

				DT result = field;
				certificationEndDate = field;
				return result;
			}
		}

		public DTN Days_11
		{
			get
			{
				DTN field = days;
				DTN created;
				if (field == null)
				{
					created = new DTN();
					created.FieldIndex = 11;
					created.ParentSegment = Segment;
					field = created;
				}

				DTN result = field;
				days = field;
				return result;
			}
		}

		/// <summary>
		/// The underscore inside Non_Concur belongs to the name; the trailing _12 is what matches
		/// the position.
		/// </summary>
		public CWE Non_ConcurCodeDescription_12
		{
			get
			{
				CWE field = nonConcurCodeDescription;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 12;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				nonConcurCodeDescription = field;
				return result;
			}
		}

		public DTM Non_ConcurEffectiveDateTime_13
		{
			get
			{
				DTM field = nonConcurEffectiveDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 13;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				nonConcurEffectiveDateTime = field;
				return result;
			}
		}

		public FieldNodeList<XCN> PhysicianReviewer_14
		{
			get
			{
				FieldNodeList<XCN> list = physicianReviewer ?? new FieldNodeList<XCN>(Segment, 14);
				FieldNodeList<XCN> result = list;
				physicianReviewer = list;
				return result;
			}
		}

		public ST CertificationContact_15
		{
			get
			{
				ST field = certificationContact;
				ST created;
				if (field == null)
				{
					created = new ST();
					created.FieldIndex = 15;
					created.ParentSegment = Segment;
					field = created;
				}

				ST result = field;
				certificationContact = field;
				return result;
			}
		}

		public FieldNodeList<XTN> CertificationContactPhoneNumber_16
		{
			get
			{
				// Positions 16 and 19 are both repeatable XTN lists, and each gets its own list
				// instance tied to its own position.
				FieldNodeList<XTN> list = certificationContactPhoneNumber ?? new FieldNodeList<XTN>(Segment, 16);
				FieldNodeList<XTN> result = list;
				certificationContactPhoneNumber = list;
				return result;
			}
		}

		public CWE AppealReason_17
		{
			get
			{
				CWE field = appealReason;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 17;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				appealReason = field;
				return result;
			}
		}

		public CWE CertificationAgency_18
		{
			get
			{
				CWE field = certificationAgency;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 18;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				certificationAgency = field;
				return result;
			}
		}

		public FieldNodeList<XTN> CertificationAgencyPhoneNumber_19
		{
			get
			{
				FieldNodeList<XTN> list = certificationAgencyPhoneNumber ?? new FieldNodeList<XTN>(Segment, 19);
				FieldNodeList<XTN> result = list;
				certificationAgencyPhoneNumber = list;
				return result;
			}
		}

		public FieldNodeList<ICD> Pre_CertificationRequirement_20
		{
			get
			{
				// Position 20 repeats with ICD entries; like every list here, it is created from
				// only the segment and the position.
				FieldNodeList<ICD> list = preCertificationRequirement ?? new FieldNodeList<ICD>(Segment, 20);
				FieldNodeList<ICD> result = list;
				preCertificationRequirement = list;
				return result;
			}
		}

		public ST CaseManager_21
		{
			get
			{
				ST field = caseManager;
				ST created;
				if (field == null)
				{
					created = new ST();
					created.FieldIndex = 21;
					created.ParentSegment = Segment;
					field = created;
				}

				ST result = field;
				caseManager = field;
				return result;
			}
		}

		public DT SecondOpinionDate_22
		{
			get
			{
				DT field = secondOpinionDate;
				DT created;
				if (field == null)
				{
					created = new DT();
					created.FieldIndex = 22;
					created.ParentSegment = Segment;
					field = created;
				}

				DT result = field;
				secondOpinionDate = field;
				return result;
			}
		}

		/// <summary>
		/// Position 23 is a single IS value while position 24 is a repeating list of IS, so the
		/// same type appears both ways in this segment.
		/// </summary>
		public IS SecondOpinionStatus_23
		{
			get
			{
				IS field = secondOpinionStatus;
				IS created;
				if (field == null)
				{
					created = new IS();
					created.FieldIndex = 23;
					created.ParentSegment = Segment;
					field = created;
				}

				IS result = field;
				secondOpinionStatus = field;
				return result;
			}
		}

		public FieldNodeList<IS> SecondOpinionDocumentationReceived_24
		{
			get
			{
				FieldNodeList<IS> list = secondOpinionDocumentationReceived ?? new FieldNodeList<IS>(Segment, 24);
				FieldNodeList<IS> result = list;
				secondOpinionDocumentationReceived = list;
				return result;
			}
		}

		public FieldNodeList<XCN> SecondOpinionPhysician_25
		{
			get
			{
				// Position 25 is the highest index this class models. Adding a position would need
				// a backing field, a property with the new index, and the same store-back step.
				FieldNodeList<XCN> list = secondOpinionPhysician ?? new FieldNodeList<XCN>(Segment, 25);
				FieldNodeList<XCN> result = list;
				secondOpinionPhysician = list;
				return result;
			}
		}
	}
}
