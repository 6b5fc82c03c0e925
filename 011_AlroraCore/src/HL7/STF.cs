/*
 * Gives typed, lazily created access to positions 1 through 39 of a segment built with the
 * identifier "STF". Single-valued positions follow one pattern. The getter returns the cached
 * object if there is one; otherwise it creates one carrying its Position and the inherited
 * Segment, caches it and returns it. Repeating positions return a FieldNodeList built from Segment
 * and the position number, cached the same way. Many types recur at several positions: ID at six,
 * DT at four, CWE both single and repeated. So the Position value and the backing field are all
 * that separate those properties.
 */
namespace Alrora.Core.HL7
{
	public class STF : BaseSegment
	{
		/// <summary>
		/// One backing field per position, each null until first read. Declaration order follows
		/// Position from 1 to 39, which is the way to find where a new field belongs.
		/// </summary>
		private CWE primaryKeyValue;
		private FieldNodeList<CX> staffIdentifierList;
		private FieldNodeList<XPN> staffName;
		private FieldNodeList<IS> staffType;
		private IS administrativeSex;
		private DTM dateTimeOfBirth;
		private ID activeInactiveFlag;
		private FieldNodeList<CWE> department;
		private FieldNodeList<CWE> hospitalService;
		private FieldNodeList<XTN> phone;
		private FieldNodeList<XAD> officeHomeAddressBirthplace;
		private FieldNodeList<DIN> institutionActivationDate;
		private FieldNodeList<DIN> institutionInactivationDate;
		private FieldNodeList<CWE> backupPersonId;
		private FieldNodeList<ST> eMailAddress;
		private CWE preferredMethodOfContact;
		private CWE maritalStatus;
		private ST jobTitle;
		private JCC jobCodeClass;
		private CWE employmentStatusCode;
		private ID additionalInsuredOnAuto;
		private DLN driversLicenseNumber;
		private ID copyAutoIns;
		private DT autoInsExpires;
		private DT dateLastDmvReview;
		private DT dateNextDmvReview;
		private CWE race;
		private CWE ethnicGroup;
		private ID reActivationApprovalIndicator;
		private FieldNodeList<CWE> citizenship;
		private DTM dateTimeOfDeath;
		private ID deathIndicator;
		private CWE institutionRelationshipTypeCode;
		private DR institutionRelationshipPeriod;
		private DT expectedReturnDate;
		private FieldNodeList<CWE> costCenterCode;
		private ID genericClassificationIndicator;
		private CWE inactiveReasonCode;
		private FieldNodeList<CWE> genericResourceTypeOrCategory;

		/// <summary>
		/// Hands the segment identifier to BaseSegment. No field is created until its property is
		/// read.
		/// </summary>
		public STF() : base("STF")
		{
		}

		/// <summary>
		/// First read builds a CWE with Position 1, and later reads return that cached instance.
		/// Its ParentSegment is whatever Segment held at that first read.
		/// </summary>
		public CWE PrimaryKeyValue_STF_01
		{
			get
			{
				var field = primaryKeyValue;
				if (field == null)
				{
					field = new CWE { Position = 1, ParentSegment = Segment };
					primaryKeyValue = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Positions 2, 3 and 4 repeat. Each list is built once from Segment and its position and
		/// then returned unchanged on every read.
		/// </summary>
		public FieldNodeList<CX> StaffIdentifierList_02 => staffIdentifierList ?? (staffIdentifierList = new FieldNodeList<CX>(Segment, 2));

		public FieldNodeList<XPN> StaffName_03 => staffName ?? (staffName = new FieldNodeList<XPN>(Segment, 3));

		/// <summary>
		/// IS is used here as a repeating list at position 4 and just below as a single object at
		/// position 5. Which shape a caller gets depends on the property, not on the type.
		/// </summary>
		public FieldNodeList<IS> StaffType_04 => staffType ?? (staffType = new FieldNodeList<IS>(Segment, 4));

		public IS AdministrativeSex_05
		{
			get
			{
				var field = administrativeSex;
				if (field == null)
				{
					field = new IS { Position = 5, ParentSegment = Segment };
					administrativeSex = field;
				}
				return field;
			}
		}

		public DTM DateTimeOfBirth_06
		{
			get
			{
				var field = dateTimeOfBirth;
				if (field == null)
				{
					field = new DTM { Position = 6, ParentSegment = Segment };
					dateTimeOfBirth = field;
				}
				return field;
			}
		}

		public ID ActiveInactiveFlag_07
		{
			get
			{
				var field = activeInactiveFlag;
				if (field == null)
				{
					field = new ID { Position = 7, ParentSegment = Segment };
					activeInactiveFlag = field;
				}
				return field;
			}
		}

		public FieldNodeList<CWE> Department_08 => department ?? (department = new FieldNodeList<CWE>(Segment, 8));

		public FieldNodeList<CWE> HospitalService_STF_09 => hospitalService ?? (hospitalService = new FieldNodeList<CWE>(Segment, 9));

		public FieldNodeList<XTN> Phone_10 => phone ?? (phone = new FieldNodeList<XTN>(Segment, 10));

		public FieldNodeList<XAD> OfficeHomeAddressBirthplace_11 => officeHomeAddressBirthplace ?? (officeHomeAddressBirthplace = new FieldNodeList<XAD>(Segment, 11));

		/// <summary>
		/// Positions 12 and 13 both hold FieldNodeList&lt;DIN&gt;. Swapping the integers passed to
		/// the constructor would silently exchange the two lists, since nothing else distinguishes
		/// them.
		/// </summary>
		public FieldNodeList<DIN> InstitutionActivationDate_12 => institutionActivationDate ?? (institutionActivationDate = new FieldNodeList<DIN>(Segment, 12));

		public FieldNodeList<DIN> InstitutionInactivationDate_13 => institutionInactivationDate ?? (institutionInactivationDate = new FieldNodeList<DIN>(Segment, 13));

		public FieldNodeList<CWE> BackupPersonID_14 => backupPersonId ?? (backupPersonId = new FieldNodeList<CWE>(Segment, 14));

		/// <summary>
		/// The repeating ST list for position 15 follows the same once-only construction as the
		/// other lists.
		/// </summary>
		public FieldNodeList<ST> E_MailAddress_15 => eMailAddress ?? (eMailAddress = new FieldNodeList<ST>(Segment, 15));

		public CWE PreferredMethodOfContact_16
		{
			get
			{
				var field = preferredMethodOfContact;
				if (field == null)
				{
					field = new CWE { Position = 16, ParentSegment = Segment };
					preferredMethodOfContact = field;
				}
				return field;
			}
		}

		public CWE MaritalStatus_17
		{
			get
			{
				var field = maritalStatus;
				if (field == null)
				{
					field = new CWE { Position = 17, ParentSegment = Segment };
					maritalStatus = field;
				}
				return field;
			}
		}

		public ST JobTitle_18
		{
			get
			{
				var field = jobTitle;
				if (field == null)
				{
					field = new ST { Position = 18, ParentSegment = Segment };
					jobTitle = field;
				}
				return field;
			}
		}

		public JCC JobCodeClass_19
		{
			get
			{
				var field = jobCodeClass;
				if (field == null)
				{
					field = new JCC { Position = 19, ParentSegment = Segment };
					jobCodeClass = field;
				}
				return field;
			}
		}

		public CWE EmploymentStatusCode_20
		{
			get
			{
				var field = employmentStatusCode;
				if (field == null)
				{
					field = new CWE { Position = 20, ParentSegment = Segment };
					employmentStatusCode = field;
				}
				return field;
			}
		}

		/// <summary>
		/// ID is used at positions 7, 21, 23, 29, 32 and 37. Each getter creates its own ID
		/// carrying its own Position, so reading all six yields six distinct objects.
		/// </summary>
		public ID AdditionalInsuredOnAuto_21
		{
			get
			{
				var field = additionalInsuredOnAuto;
				if (field == null)
				{
					field = new ID { Position = 21, ParentSegment = Segment };
					additionalInsuredOnAuto = field;
				}
				return field;
			}
		}

		public DLN DriverSLicenseNumber_Staff_22
		{
			get
			{
				var field = driversLicenseNumber;
				if (field == null)
				{
					field = new DLN { Position = 22, ParentSegment = Segment };
					driversLicenseNumber = field;
				}
				return field;
			}
		}

		public ID CopyAutoIns_23
		{
			get
			{
				var field = copyAutoIns;
				if (field == null)
				{
					field = new ID { Position = 23, ParentSegment = Segment };
					copyAutoIns = field;
				}
				return field;
			}
		}

		/// <summary>
		/// DT is used at 24, 25, 26 and 35. For example, reading AutoInsExpires_24 and
		/// DateLastDMVReview_25 gives two DT objects with Positions 24 and 25, held in separate
		/// backing fields.
		/// </summary>
		public DT AutoInsExpires_24
		{
			get
			{
				var field = autoInsExpires;
				if (field == null)
				{
					field = new DT { Position = 24, ParentSegment = Segment };
					autoInsExpires = field;
				}
				return field;
			}
		}

		public DT DateLastDMVReview_25
		{
			get
			{
				var field = dateLastDmvReview;
				if (field == null)
				{
					field = new DT { Position = 25, ParentSegment = Segment };
					dateLastDmvReview = field;
				}
				return field;
			}
		}

		public DT DateNextDMVReview_26
		{
			get
			{
				var field = dateNextDmvReview;
				if (field == null)
				{
					field = new DT { Position = 26, ParentSegment = Segment };
					dateNextDmvReview = field;
				}
				return field;
			}
		}

		public CWE Race_27
		{
			get
			{
				var field = race;
				if (field == null)
				{
					field = new CWE { Position = 27, ParentSegment = Segment };
					race = field;
				}
				return field;
			}
		}

		public CWE EthnicGroup_28
		{
			get
			{
				var field = ethnicGroup;
				if (field == null)
				{
					field = new CWE { Position = 28, ParentSegment = Segment };
					ethnicGroup = field;
				}
				return field;
			}
		}

		public ID Re_ActivationApprovalIndicator_29
		{
			get
			{
				var field = reActivationApprovalIndicator;
				if (field == null)
				{
					field = new ID { Position = 29, ParentSegment = Segment };
					reActivationApprovalIndicator = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 30 repeats, unlike the single-valued positions that surround it, so callers get
		/// a list here rather than one CWE.
		/// </summary>
		public FieldNodeList<CWE> Citizenship_30 => citizenship ?? (citizenship = new FieldNodeList<CWE>(Segment, 30));

		/// <summary>
		/// DTM is used here and at position 6. Position is what keeps the two objects apart.
		/// </summary>
		public DTM DateTimeOfDeath_31
		{
			get
			{
				var field = dateTimeOfDeath;
				if (field == null)
				{
					field = new DTM { Position = 31, ParentSegment = Segment };
					dateTimeOfDeath = field;
				}
				return field;
			}
		}

		public ID DeathIndicator_32
		{
			get
			{
				var field = deathIndicator;
				if (field == null)
				{
					field = new ID { Position = 32, ParentSegment = Segment };
					deathIndicator = field;
				}
				return field;
			}
		}

		public CWE InstitutionRelationshipTypeCode_33
		{
			get
			{
				var field = institutionRelationshipTypeCode;
				if (field == null)
				{
					field = new CWE { Position = 33, ParentSegment = Segment };
					institutionRelationshipTypeCode = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 34 is the only DR in this class. It is created and cached like the other
		/// single-valued fields.
		/// </summary>
		public DR InstitutionRelationshipPeriod_34
		{
			get
			{
				var field = institutionRelationshipPeriod;
				if (field == null)
				{
					field = new DR { Position = 34, ParentSegment = Segment };
					institutionRelationshipPeriod = field;
				}
				return field;
			}
		}

		public DT ExpectedReturnDate_35
		{
			get
			{
				var field = expectedReturnDate;
				if (field == null)
				{
					field = new DT { Position = 35, ParentSegment = Segment };
					expectedReturnDate = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Repeating CWE list for position 36. It is built from the same Segment that the single
		/// fields use.
		/// </summary>
		public FieldNodeList<CWE> CostCenterCode_36 => costCenterCode ?? (costCenterCode = new FieldNodeList<CWE>(Segment, 36));

		public ID GenericClassificationIndicator_37
		{
			get
			{
				var field = genericClassificationIndicator;
				if (field == null)
				{
					field = new ID { Position = 37, ParentSegment = Segment };
					genericClassificationIndicator = field;
				}
				return field;
			}
		}

		public CWE InactiveReasonCode_38
		{
			get
			{
				var field = inactiveReasonCode;
				if (field == null)
				{
					field = new CWE { Position = 38, ParentSegment = Segment };
					inactiveReasonCode = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 39 is the last field, ending the unbroken run from 1 to 39.
		/// </summary>
		public FieldNodeList<CWE> GenericResourceTypeOrCategory_39 => genericResourceTypeOrCategory ?? (genericResourceTypeOrCategory = new FieldNodeList<CWE>(Segment, 39));
	}
}
