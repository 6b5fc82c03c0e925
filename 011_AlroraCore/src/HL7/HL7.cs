namespace Alrora.Core.HL7
{
	/// <summary>
	/// RCP - response control parameter
	/// </summary>
	public class RCP : BaseSegment
	{
		/// <summary>
		/// Each backing field stays null until its accessor is first read. After that the same
		/// wrapper object is returned on every later read.
		/// </summary>
		private ID queryPriority;
		private CQ quantityLimitedRequest;
		private CNE responseModality;
		private DTM executionAndDeliveryTime;
		private ID modifyIndicator;
		/// <summary>
		/// Repeating fields use FieldNodeList rather than a single wrapper. Sort-by field and
		/// segment group inclusion can therefore hold several values at one position.
		/// </summary>
		private FieldNodeList<SRT> sortByField;
		private FieldNodeList<ID> segmentGroupInclusion;

		/// <exclude />
		public RCP() : base("RCP")
		{
		}

		/// <summary>
		/// RCP.1 - query priority (ID)
		/// </summary>
		public ID QueryPriority_01
		{
			get
			{
				// The null-coalescing assignment creates the wrapper once and stores it. Later
				// reads reuse it, so settings made on the first instance stay visible. FieldIndex
				// is the position given in the summary (RCP.1 gives 1), and it must stay in step
				// with it.
				return this.queryPriority = (this.queryPriority) ?? new ID { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RCP.2 - quantity limited request (CQ)
		/// </summary>
		public CQ QuantityLimitedRequest_02
		{
			get
			{
				// Index 2 places this quantity at the second field of the segment. Changing the
				// number makes the accessor read and write a different field.
				return this.quantityLimitedRequest = (this.quantityLimitedRequest) ?? new CQ { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RCP.3 - response modality (CNE)
		/// </summary>
		public CNE ResponseModality_03
		{
			get
			{
				return this.responseModality = (this.responseModality) ?? new CNE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RCP.4 - execution and delivery time (DTM)
		/// </summary>
		public DTM ExecutionAndDeliveryTime_04
		{
			get
			{
				return this.executionAndDeliveryTime = (this.executionAndDeliveryTime) ?? new DTM { FieldIndex = 4, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RCP.5 - modify indicator (ID)
		/// </summary>
		public ID ModifyIndicator_05
		{
			get
			{
				return this.modifyIndicator = (this.modifyIndicator) ?? new ID { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RCP.6 - sort-by field (SRT)
		/// </summary>
		public FieldNodeList<SRT> Sort_ByField_06
		{
			get
			{
				// The list is built from the segment and position 6 instead of an object
				// initializer. Every repetition at that position belongs to this one list object.
				return this.sortByField = (this.sortByField) ?? new FieldNodeList<SRT>(this.Segment, 6);
			}
		}

		/// <summary>
		/// RCP.7 - segment group inclusion (ID)
		/// </summary>
		public FieldNodeList<ID> SegmentGroupInclusion_07
		{
			get
			{
				// Position 7 is shared by all repetitions of segment group inclusion.
				return this.segmentGroupInclusion = (this.segmentGroupInclusion) ?? new FieldNodeList<ID>(this.Segment, 7);
			}
		}
	}

	/// <summary>
	/// RDF - table row definition
	/// </summary>
	public class RDF : BaseSegment
	{
		/// <summary>
		/// Column count and column descriptions both sit on the RDF segment. Any agreement between
		/// them is not enforced here.
		/// </summary>
		private NM numberOfColumnsPerRow;
		private FieldNodeList<RCD> columnDescription;

		/// <exclude />
		public RDF() : base("RDF")
		{
		}

		/// <summary>
		/// RDF.1 - number of columns per row (NM)
		/// </summary>
		public NM NumberOfColumnsPerRow_01
		{
			get
			{
				// NumberOfColumnsPerRow_01 binds to field 1 and is created on first read only.
				return this.numberOfColumnsPerRow = (this.numberOfColumnsPerRow) ?? new NM { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RDF.2 - column description (RCD)
		/// </summary>
		public FieldNodeList<RCD> ColumnDescription_02
		{
			get
			{
				// Column descriptions repeat at position 2, one entry per described column.
				return this.columnDescription = (this.columnDescription) ?? new FieldNodeList<RCD>(this.Segment, 2);
			}
		}
	}

	/// <summary>
	/// RDT - table row data
	/// </summary>
	public class RDT : BaseSegment
	{
		/// <summary>
		/// VARIES is used because the type of a column value is not fixed by this segment.
		/// </summary>
		private VARIES columnValue;

		/// <exclude />
		public RDT() : base("RDT")
		{
		}

		/// <summary>
		/// RDT.1 - column value (varies)
		/// </summary>
		public VARIES ColumnValue_01
		{
			get
			{
				// Only field 1 is exposed, so all column values go through this one wrapper.
				return this.columnValue = (this.columnValue) ?? new VARIES { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// REL - clinical relationship segment
	/// </summary>
	public class REL : BaseSegment
	{
		/// <summary>
		/// The private field is named setId while the property is SetID_REL_01. The property name
		/// carries the segment prefix; the index 1 below is what binds it.
		/// </summary>
		private SI setId;
		private CWE relationshipType;
		private EI thisRelationshipInstanceIdentifier;
		private EI sourceInformationInstanceIdentifier;
		private EI targetInformationInstanceIdentifier;
		private EI assertingEntityInstanceId;
		private XCN assertingPerson;
		private XON assertingOrganization;
		private XAD assertorAddress;
		private XTN assertorContact;
		private DR assertionDateRange;
		private ID negationIndicator;
		private CWE certaintyOfRelationship;
		private NM priorityNo;
		private NM prioritySequenceNo;
		private ID separabilityIndicator;

		/// <exclude />
		public REL() : base("REL")
		{
		}

		/// <summary>
		/// REL.1 - SetID - REL (SI)
		/// </summary>
		public SI SetID_REL_01
		{
			get
			{
				// The wrapper is stored on first access. Reading the property only to test for
				// presence still allocates it.
				return this.setId = (this.setId) ?? new SI { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.2 - relationship type (CWE)
		/// </summary>
		public CWE RelationshipType_02
		{
			get
			{
				return this.relationshipType = (this.relationshipType) ?? new CWE { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.3 - this relationship instance identifier (EI)
		/// </summary>
		public EI ThisRelationshipInstanceIdentifier_03
		{
			get
			{
				// Fields 3, 4 and 5 are all EI. The only thing telling them apart is the
				// FieldIndex, so a swapped number would silently cross the identifiers.
				return this.thisRelationshipInstanceIdentifier = (this.thisRelationshipInstanceIdentifier) ?? new EI { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.4 - source information instance identifier (EI)
		/// </summary>
		public EI SourceInformationInstanceIdentifier_04
		{
			get
			{
				return this.sourceInformationInstanceIdentifier = (this.sourceInformationInstanceIdentifier) ?? new EI { FieldIndex = 4, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.5 - target information instance identifier (EI)
		/// </summary>
		public EI TargetInformationInstanceIdentifier_05
		{
			get
			{
				return this.targetInformationInstanceIdentifier = (this.targetInformationInstanceIdentifier) ?? new EI { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.6 - asserting entity instance ID (EI)
		/// </summary>
		public EI AssertingEntityInstanceID_06
		{
			get
			{
				return this.assertingEntityInstanceId = (this.assertingEntityInstanceId) ?? new EI { FieldIndex = 6, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.7 - asserting person (XCN)
		/// </summary>
		public XCN AssertingPerson_07
		{
			get
			{
				return this.assertingPerson = (this.assertingPerson) ?? new XCN { FieldIndex = 7, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.8 - asserting organization (XON)
		/// </summary>
		public XON AssertingOrganization_08
		{
			get
			{
				return this.assertingOrganization = (this.assertingOrganization) ?? new XON { FieldIndex = 8, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.9 - assertor address (XAD)
		/// </summary>
		public XAD AssertorAddress_09
		{
			get
			{
				return this.assertorAddress = (this.assertorAddress) ?? new XAD { FieldIndex = 9, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.10 - assertor contact (XTN)
		/// </summary>
		public XTN AssertorContact_10
		{
			get
			{
				return this.assertorContact = (this.assertorContact) ?? new XTN { FieldIndex = 10, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.11 - assertion date range (DR)
		/// </summary>
		public DR AssertionDateRange_11
		{
			get
			{
				// DR is a single wrapper for the whole range. Start and end are not split into
				// separate properties here.
				return this.assertionDateRange = (this.assertionDateRange) ?? new DR { FieldIndex = 11, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.12 - negation indicator (ID)
		/// </summary>
		public ID NegationIndicator_12
		{
			get
			{
				return this.negationIndicator = (this.negationIndicator) ?? new ID { FieldIndex = 12, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.13 - certainty of relationship (CWE)
		/// </summary>
		public CWE CertaintyOfRelationship_13
		{
			get
			{
				return this.certaintyOfRelationship = (this.certaintyOfRelationship) ?? new CWE { FieldIndex = 13, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.14 - priority no (NM)
		/// </summary>
		public NM PriorityNo_14
		{
			get
			{
				// Fields 14 and 15 are both NM. As with the EI fields, only the index separates
				// priority number from priority sequence number.
				return this.priorityNo = (this.priorityNo) ?? new NM { FieldIndex = 14, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.15 - priority sequence no (NM)
		/// </summary>
		public NM PrioritySequenceNo_15
		{
			get
			{
				return this.prioritySequenceNo = (this.prioritySequenceNo) ?? new NM { FieldIndex = 15, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// REL.16 - separability indicator (ID)
		/// </summary>
		public ID SeparabilityIndicator_16
		{
			get
			{
				return this.separabilityIndicator = (this.separabilityIndicator) ?? new ID { FieldIndex = 16, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RF1 - referral information
	/// </summary>
	public class RF1 : BaseSegment
	{
		private CWE referralStatus;
		private CWE referralPriority;
		private CWE referralType;
		/// <summary>
		/// Disposition, reason and external identifier (positions 4, 10 and 11) repeat and use
		/// FieldNodeList. The other RF1 fields are single wrappers.
		/// </summary>
		private FieldNodeList<CWE> referralDisposition;
		private CWE referralCategory;
		private EI originatingReferralIdentifier;
		private DTM effectiveDate;
		private DTM expirationDate;
		private DTM processDate;
		private FieldNodeList<CWE> referralReason;
		private FieldNodeList<EI> externalReferralIdentifier;
		private CWE referralDocumentationCompletionStatus;

		/// <exclude />
		public RF1() : base("RF1")
		{
		}

		/// <summary>
		/// RF1.1 - referral status (CWE)
		/// </summary>
		public CWE ReferralStatus_01
		{
			get
			{
				return this.referralStatus = (this.referralStatus) ?? new CWE { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.2 - referral priority (CWE)
		/// </summary>
		public CWE ReferralPriority_02
		{
			get
			{
				return this.referralPriority = (this.referralPriority) ?? new CWE { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.3 - referral type (CWE)
		/// </summary>
		public CWE ReferralType_03
		{
			get
			{
				return this.referralType = (this.referralType) ?? new CWE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.4 - referral disposition (CWE)
		/// </summary>
		public FieldNodeList<CWE> ReferralDisposition_04
		{
			get
			{
				return this.referralDisposition = (this.referralDisposition) ?? new FieldNodeList<CWE>(this.Segment, 4);
			}
		}

		/// <summary>
		/// RF1.5 - referral category (CWE)
		/// </summary>
		public CWE ReferralCategory_05
		{
			get
			{
				return this.referralCategory = (this.referralCategory) ?? new CWE { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.6 - originating referral identifier (EI)
		/// </summary>
		public EI OriginatingReferralIdentifier_06
		{
			get
			{
				return this.originatingReferralIdentifier = (this.originatingReferralIdentifier) ?? new EI { FieldIndex = 6, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.7 - effective date (DTM)
		/// </summary>
		public DTM EffectiveDate_07
		{
			get
			{
				// Fields 7, 8 and 9 are three DTM values, bound by index alone. No ordering
				// between effective, expiration and process dates is checked here.
				return this.effectiveDate = (this.effectiveDate) ?? new DTM { FieldIndex = 7, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.8 - expiration date (DTM)
		/// </summary>
		public DTM ExpirationDate_08
		{
			get
			{
				return this.expirationDate = (this.expirationDate) ?? new DTM { FieldIndex = 8, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.9 - process date (DTM)
		/// </summary>
		public DTM ProcessDate_09
		{
			get
			{
				return this.processDate = (this.processDate) ?? new DTM { FieldIndex = 9, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RF1.10 - referral reason (CWE)
		/// </summary>
		public FieldNodeList<CWE> ReferralReason_10
		{
			get
			{
				return this.referralReason = (this.referralReason) ?? new FieldNodeList<CWE>(this.Segment, 10);
			}
		}

		/// <summary>
		/// RF1.11 - external referral identifier (EI)
		/// </summary>
		public FieldNodeList<EI> ExternalReferralIdentifier_11
		{
			get
			{
				// External referral identifiers repeat at position 11, while the originating
				// identifier at position 6 is a single EI.
				return this.externalReferralIdentifier = (this.externalReferralIdentifier) ?? new FieldNodeList<EI>(this.Segment, 11);
			}
		}

		/// <summary>
		/// RF1.12 - referral documentation completion status (CWE)
		/// </summary>
		public CWE ReferralDocumentationCompletionStatus_12
		{
			get
			{
				return this.referralDocumentationCompletionStatus = (this.referralDocumentationCompletionStatus) ?? new CWE { FieldIndex = 12, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RFI - request for information segment
	/// </summary>
	public class RFI : BaseSegment
	{
		private DTM requestDate;
		private DTM responseDueDate;
		private ID patientConsent;
		private DTM dateAdditionalInformationWasSubmitted;

		/// <exclude />
		public RFI() : base("RFI")
		{
		}

		/// <summary>
		/// RFI.1 - request date (DTM)
		/// </summary>
		public DTM RequestDate_01
		{
			get
			{
				// Request date and response due date are separate DTM wrappers at positions 1 and
				// 2. Nothing here requires the due date to follow the request date.
				return this.requestDate = (this.requestDate) ?? new DTM { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RFI.2 - response due date (DTM)
		/// </summary>
		public DTM ResponseDueDate_02
		{
			get
			{
				return this.responseDueDate = (this.responseDueDate) ?? new DTM { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RFI.3 - patient consent (ID)
		/// </summary>
		public ID PatientConsent_03
		{
			get
			{
				return this.patientConsent = (this.patientConsent) ?? new ID { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RFI.4 - date additional information was submitted (DTM)
		/// </summary>
		public DTM DateAdditionalInformationWasSubmitted_04
		{
			get
			{
				return this.dateAdditionalInformationWasSubmitted = (this.dateAdditionalInformationWasSubmitted) ?? new DTM { FieldIndex = 4, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RGS - resource group segment
	/// </summary>
	public class RGS : BaseSegment
	{
		/// <summary>
		/// RGS keeps its own setId field, separate from REL's, because each segment class holds its
		/// own cached wrappers.
		/// </summary>
		private SI setId;
		private ID segmentActionCode;
		private CWE resourceGroupId;

		/// <exclude />
		public RGS() : base("RGS")
		{
		}

		/// <summary>
		/// RGS.1 - SetID - RGS (SI)
		/// </summary>
		public SI SetID_RGS_01
		{
			get
			{
				// SetID_RGS_01 is bound to position 1 of this RGS segment only.
				return this.setId = (this.setId) ?? new SI { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RGS.2 - segment action code (ID)
		/// </summary>
		public ID SegmentActionCode_02
		{
			get
			{
				return this.segmentActionCode = (this.segmentActionCode) ?? new ID { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RGS.3 - resource group ID (CWE)
		/// </summary>
		public CWE ResourceGroupID_03
		{
			get
			{
				return this.resourceGroupId = (this.resourceGroupId) ?? new CWE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RMI - risk management incident segment
	/// </summary>
	public class RMI : BaseSegment
	{
		private CWE riskManagementIncidentCode;
		private DTM dateTimeIncident;
		private CWE incidentTypeCode;

		/// <exclude />
		public RMI() : base("RMI")
		{
		}

		/// <summary>
		/// RMI.1 - risk management incident code (CWE)
		/// </summary>
		public CWE RiskManagementIncidentCode_01
		{
			get
			{
				return this.riskManagementIncidentCode = (this.riskManagementIncidentCode) ?? new CWE { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RMI.2 - date/time incident (DTM)
		/// </summary>
		public DTM DateTimeIncident_02
		{
			get
			{
				// DateTimeIncident_02 is bound to position 2. The two CWE codes sit at positions 1
				// and 3 on either side of it.
				return this.dateTimeIncident = (this.dateTimeIncident) ?? new DTM { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RMI.3 - incident type code (CWE)
		/// </summary>
		public CWE IncidentTypeCode_03
		{
			get
			{
				return this.incidentTypeCode = (this.incidentTypeCode) ?? new CWE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// ROL - role segment
	/// </summary>
	public class ROL : BaseSegment
	{
		private EI roleInstanceId;
		private ID actionCode;
		private CWE role;
		/// <summary>
		/// Role person, provider type, address and phone (positions 4, 9, 11 and 12) are repeating
		/// lists. Role and organization unit type are single CWE values.
		/// </summary>
		private FieldNodeList<XCN> rolePerson;
		private DTM roleBeginDateTime;
		private DTM roleEndDateTime;
		private CWE roleDuration;
		private CWE roleActionReason;
		private FieldNodeList<CWE> providerType;
		private CWE organizationUnitType;
		private FieldNodeList<XAD> officeHomeAddressBirthplace;
		private FieldNodeList<XTN> phone;
		private PL personLocation;

		/// <exclude />
		public ROL() : base("ROL")
		{
		}

		/// <summary>
		/// ROL.1 - role instance ID (EI)
		/// </summary>
		public EI RoleInstanceID_01
		{
			get
			{
				return this.roleInstanceId = (this.roleInstanceId) ?? new EI { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.2 - action code (ID)
		/// </summary>
		public ID ActionCode_02
		{
			get
			{
				return this.actionCode = (this.actionCode) ?? new ID { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.3 - role-ROL (CWE)
		/// </summary>
		public CWE Role_ROL_03
		{
			get
			{
				// The private field is named role while the property is Role_ROL_03; index 3 is
				// the binding that matters.
				return this.role = (this.role) ?? new CWE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.4 - role person (XCN)
		/// </summary>
		public FieldNodeList<XCN> RolePerson_04
		{
			get
			{
				return this.rolePerson = (this.rolePerson) ?? new FieldNodeList<XCN>(this.Segment, 4);
			}
		}

		/// <summary>
		/// ROL.5 - role begin date/time (DTM)
		/// </summary>
		public DTM RoleBeginDateTime_05
		{
			get
			{
				// Begin and end times are independent DTM wrappers at positions 5 and 6. No range
				// check links them.
				return this.roleBeginDateTime = (this.roleBeginDateTime) ?? new DTM { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.6 - role end date/time (DTM)
		/// </summary>
		public DTM RoleEndDateTime_06
		{
			get
			{
				return this.roleEndDateTime = (this.roleEndDateTime) ?? new DTM { FieldIndex = 6, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.7 - role duration (CWE)
		/// </summary>
		public CWE RoleDuration_07
		{
			get
			{
				return this.roleDuration = (this.roleDuration) ?? new CWE { FieldIndex = 7, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.8 - role action reason (CWE)
		/// </summary>
		public CWE RoleActionReason_08
		{
			get
			{
				return this.roleActionReason = (this.roleActionReason) ?? new CWE { FieldIndex = 8, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.9 - provider type (CWE)
		/// </summary>
		public FieldNodeList<CWE> ProviderType_09
		{
			get
			{
				return this.providerType = (this.providerType) ?? new FieldNodeList<CWE>(this.Segment, 9);
			}
		}

		/// <summary>
		/// ROL.10 - organization unit type (CWE)
		/// </summary>
		public CWE OrganizationUnitType_10
		{
			get
			{
				return this.organizationUnitType = (this.organizationUnitType) ?? new CWE { FieldIndex = 10, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// ROL.11 - office/home address/birthplace (XAD)
		/// </summary>
		public FieldNodeList<XAD> OfficeHomeAddressBirthplace_11
		{
			get
			{
				// One list holds every address repetition at position 11, whatever kind each
				// address is.
				return this.officeHomeAddressBirthplace = (this.officeHomeAddressBirthplace) ?? new FieldNodeList<XAD>(this.Segment, 11);
			}
		}

		/// <summary>
		/// ROL.12 - phone (XTN)
		/// </summary>
		public FieldNodeList<XTN> Phone_12
		{
			get
			{
				return this.phone = (this.phone) ?? new FieldNodeList<XTN>(this.Segment, 12);
			}
		}

		/// <summary>
		/// ROL.13 - person's location (PL)
		/// </summary>
		public PL PersonSLocation_13
		{
			get
			{
				// PersonSLocation_13 binds to field 13, the last position this class exposes.
				return this.personLocation = (this.personLocation) ?? new PL { FieldIndex = 13, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RQ1 - requisition detail-1
	/// </summary>
	public class RQ1 : BaseSegment
	{
		/// <summary>
		/// Anticipated price is typed ST, a string, not NM. Any numeric parsing of it is left to
		/// callers.
		/// </summary>
		private ST anticipatedPrice;
		private CWE manufacturerIdentifier;
		private ST manufacturerCatalog;
		private CWE vendorId;
		private ST vendorCatalog;
		private ID taxable;
		private ID substituteAllowed;

		/// <exclude />
		public RQ1() : base("RQ1")
		{
		}

		/// <summary>
		/// RQ1.1 - anticipated price (ST)
		/// </summary>
		public ST AnticipatedPrice_01
		{
			get
			{
				return this.anticipatedPrice = (this.anticipatedPrice) ?? new ST { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.2 - manufacturer identifier (CWE)
		/// </summary>
		public CWE ManufacturerIdentifier_02
		{
			get
			{
				return this.manufacturerIdentifier = (this.manufacturerIdentifier) ?? new CWE { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.3 - manufacurer&apos;s catalog (ST)
		/// </summary>
		public ST ManufacturerSCatalog_03
		{
			get
			{
				// The property keeps the spelling ManufacturerSCatalog_03. Its field index of 3
				// fixes its position regardless of the name.
				return this.manufacturerCatalog = (this.manufacturerCatalog) ?? new ST { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.4 - vendor ID (CWE)
		/// </summary>
		public CWE VendorID_04
		{
			get
			{
				return this.vendorId = (this.vendorId) ?? new CWE { FieldIndex = 4, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.5 - vendor catalog (ST)
		/// </summary>
		public ST VendorCatalog_05
		{
			get
			{
				return this.vendorCatalog = (this.vendorCatalog) ?? new ST { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.6 - taxable (ID)
		/// </summary>
		public ID Taxable_06
		{
			get
			{
				return this.taxable = (this.taxable) ?? new ID { FieldIndex = 6, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQ1.7 - substitute allowed (ID)
		/// </summary>
		public ID SubstituteAllowed_07
		{
			get
			{
				return this.substituteAllowed = (this.substituteAllowed) ?? new ID { FieldIndex = 7, ParentSegment = this.Segment };
			}
		}
	}

	/// <summary>
	/// RQD - requisition detail
	/// </summary>
	public class RQD : BaseSegment
	{
		/// <summary>
		/// Unlike the RCP, RDF, REL, RF1 and ROL classes, RQD has no repeating field; every
		/// accessor here returns a single wrapper.
		/// </summary>
		private SI requisitionLineNumber;
		private CWE itemCodeInternal;
		private CWE itemCodeExternal;
		private CWE hospitalItemCode;
		private NM requisitionQuantity;
		private CWE requisitionUnitOfMeasure;
		/// <summary>
		/// Cost center and natural account code use IS wrappers, while item and delivery codes use
		/// CWE.
		/// </summary>
		private IS costCenterAccountNumber;
		private IS itemNaturalAccountCode;
		private CWE deliverToId;
		private DT dateNeeded;

		/// <exclude />
		public RQD() : base("RQD")
		{
		}

		/// <summary>
		/// RQD.1 - requisition line number (SI)
		/// </summary>
		public SI RequisitionLineNumber_01
		{
			get
			{
				return this.requisitionLineNumber = (this.requisitionLineNumber) ?? new SI { FieldIndex = 1, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.2 - item code - internal (CWE)
		/// </summary>
		public CWE ItemCode_Internal_02
		{
			get
			{
				return this.itemCodeInternal = (this.itemCodeInternal) ?? new CWE { FieldIndex = 2, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.3 - item code - external (CWE)
		/// </summary>
		public CWE ItemCode_External_03
		{
			get
			{
				return this.itemCodeExternal = (this.itemCodeExternal) ?? new CWE { FieldIndex = 3, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.4 - hospital item code (CWE)
		/// </summary>
		public CWE HospitalItemCode_04
		{
			get
			{
				return this.hospitalItemCode = (this.hospitalItemCode) ?? new CWE { FieldIndex = 4, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.5 - requisition quantity (NM)
		/// </summary>
		public NM RequisitionQuantity_05
		{
			get
			{
				return this.requisitionQuantity = (this.requisitionQuantity) ?? new NM { FieldIndex = 5, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.6 - requisition unit of measure (CWE)
		/// </summary>
		public CWE RequisitionUnitOfMeasure_06
		{
			get
			{
				return this.requisitionUnitOfMeasure = (this.requisitionUnitOfMeasure) ?? new CWE { FieldIndex = 6, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.7 - cost center - account number (IS)
		/// </summary>
		public IS CostCenterAccountNumber_07
		{
			get
			{
				return this.costCenterAccountNumber = (this.costCenterAccountNumber) ?? new IS { FieldIndex = 7, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.8 - item natural account code (IS)
		/// </summary>
		public IS ItemNaturalAccountCode_08
		{
			get
			{
				return this.itemNaturalAccountCode = (this.itemNaturalAccountCode) ?? new IS { FieldIndex = 8, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.9 - deliver to ID (CWE)
		/// </summary>
		public CWE DeliverToID_09
		{
			get
			{
				return this.deliverToId = (this.deliverToId) ?? new CWE { FieldIndex = 9, ParentSegment = this.Segment };
			}
		}

		/// <summary>
		/// RQD.10 - date needed (DT)
		/// </summary>
		public DT DateNeeded_10
		{
			get
			{
				// DateNeeded_10 uses DT, not DTM like the other date fields in this file, so this
				// value is bound as a date-only type.
				return this.dateNeeded = (this.dateNeeded) ?? new DT { FieldIndex = 10, ParentSegment = this.Segment };
			}
		}
	}
}
