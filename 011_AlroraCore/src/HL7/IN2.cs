namespace Alrora.Core.HL7
{
    ///<summary>
    /// IN2 (Insurance Additional Info)
    ///<para>Used to define additional insurance information. It contains additional insurance policy identification , employer information data, and insured's employment and demographic data .</para>
    ///</summary>
    public class IN2 : BaseSegment
    {
        /// <summary>
        /// The segment ID passed to the base is "IN2". Every accessor below reads or writes through
        /// the Segment this object exposes, so no field can be reached without it.
        /// </summary>
        public IN2() : base("IN2"){}

        #region Properties

        /// <summary><see cref="FieldNodeList{CX}"/> - Insured's Employee ID</summary>
		public FieldNodeList<CX> InsuredSEmployeeID_01 {
            // Each accessor follows this pattern. On first use it creates the wrapper and stores
            // it in the backing field. Later calls return that same instance, so anything set on
            // it stays visible to other callers. The wrapper is bound to whatever Segment returns
            // at that first call and is never rebuilt afterwards.
            get { return insuredSEmployeeID = insuredSEmployeeID ?? new FieldNodeList<CX>(Segment, 1); }
        } private FieldNodeList<CX> insuredSEmployeeID;
		/// <summary><see cref="ST"/> - Insured's Social Security Number</summary>
		public ST InsuredSSocialSecurityNumber_02 {
            // Fields that hold a single value use an object initializer that sets fieldIndex and
            // segment, rather than a list wrapper. As with the lists, the instance is made only
            // once, so a null check on the backing field tells whether this field has been touched
            // yet.
            get { return insuredSSocialSecurityNumber = insuredSSocialSecurityNumber ?? new ST { fieldIndex = 2, segment = Segment }; }
        } private ST insuredSSocialSecurityNumber;
		/// <summary><see cref="FieldNodeList{XCN}"/> - Insured's Employer's Name and ID</summary>
		public FieldNodeList<XCN> InsuredSEmployerSNameAndID_03 {
            get { return insuredSEmployerSNameAndID = insuredSEmployerSNameAndID ?? new FieldNodeList<XCN>(Segment, 3); }
        } private FieldNodeList<XCN> insuredSEmployerSNameAndID;
		/// <summary><see cref="IS"/> - Employer Information Data{{< hl7table "0139" >}}</summary>
		public IS EmployerInformationData_04 {
            // A table marker in a summary names the HL7 table whose codes belong in this field.
            // The accessor only binds the position and does not check values against the table, so
            // any code can be written here.
            get { return employerInformationData = employerInformationData ?? new IS { fieldIndex = 4, segment = Segment }; }
        } private IS employerInformationData;
		/// <summary><see cref="FieldNodeList{IS}"/> - Mail Claim Party{{< hl7table "0137" >}}</summary>
		public FieldNodeList<IS> MailClaimParty_05 {
            // This is a repeating field and is held as a FieldNodeList keyed on position 5. It
            // shares its element type with fields 4 and 14, which are held as a single IS, so the
            // wrapper kind rather than the element type marks whether a field may repeat.
            get { return mailClaimParty = mailClaimParty ?? new FieldNodeList<IS>(Segment, 5); }
        } private FieldNodeList<IS> mailClaimParty;
		/// <summary><see cref="ST"/> - Medicare Health Ins Card Number</summary>
		public ST MedicareHealthInsCardNumber_06 {
            get { return medicareHealthInsCardNumber = medicareHealthInsCardNumber ?? new ST { fieldIndex = 6, segment = Segment }; }
        } private ST medicareHealthInsCardNumber;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Medicaid Case Name</summary>
		public FieldNodeList<XPN> MedicaidCaseName_07 {
            get { return medicaidCaseName = medicaidCaseName ?? new FieldNodeList<XPN>(Segment, 7); }
        } private FieldNodeList<XPN> medicaidCaseName;
		/// <summary><see cref="ST"/> - Medicaid Case Number</summary>
		public ST MedicaidCaseNumber_08 {
            get { return medicaidCaseNumber = medicaidCaseNumber ?? new ST { fieldIndex = 8, segment = Segment }; }
        } private ST medicaidCaseNumber;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Military Sponsor Name</summary>
		public FieldNodeList<XPN> MilitarySponsorName_09 {
            get { return militarySponsorName = militarySponsorName ?? new FieldNodeList<XPN>(Segment, 9); }
        } private FieldNodeList<XPN> militarySponsorName;
		/// <summary><see cref="ST"/> - Military ID Number</summary>
		public ST MilitaryIDNumber_10 {
            get { return militaryIDNumber = militaryIDNumber ?? new ST { fieldIndex = 10, segment = Segment }; }
        } private ST militaryIDNumber;
		/// <summary><see cref="CWE"/> - Dependent Of Military Recipient{{< hl7table "0342" >}}</summary>
		public CWE DependentOfMilitaryRecipient_11 {
            // Position 11 is one of several coded fields bound to the CWE type, together with 34,
            // 36, 39, 41, 62, 65 and 72.
            get { return dependentOfMilitaryRecipient = dependentOfMilitaryRecipient ?? new CWE { fieldIndex = 11, segment = Segment }; }
        } private CWE dependentOfMilitaryRecipient;
		/// <summary><see cref="ST"/> - Military Organization</summary>
		public ST MilitaryOrganization_12 {
            get { return militaryOrganization = militaryOrganization ?? new ST { fieldIndex = 12, segment = Segment }; }
        } private ST militaryOrganization;
		/// <summary><see cref="ST"/> - Military Station</summary>
		public ST MilitaryStation_13 {
            get { return militaryStation = militaryStation ?? new ST { fieldIndex = 13, segment = Segment }; }
        } private ST militaryStation;
		/// <summary><see cref="IS"/> - Military Service</summary>
		public IS MilitaryService_14 {
            get { return militaryService = militaryService ?? new IS { fieldIndex = 14, segment = Segment }; }
        } private IS militaryService;
		/// <summary><see cref="IS"/> - Military Rank/Grade</summary>
		public IS MilitaryRankGrade_15 {
            get { return militaryRankGrade = militaryRankGrade ?? new IS { fieldIndex = 15, segment = Segment }; }
        } private IS militaryRankGrade;
		/// <summary><see cref="IS"/> - Military Status{{< hl7table "0338" >}}</summary>
		public IS MilitaryStatus_16 {
            get { return militaryStatus = militaryStatus ?? new IS { fieldIndex = 16, segment = Segment }; }
        } private IS militaryStatus;
		/// <summary><see cref="DT"/> - Military Retire Date</summary>
		public DT MilitaryRetireDate_17 {
            // Position 17 is the first date field. It uses DT like 44, 45 and 55. Field 56 holds
            // the same type in a list, so it can hold more than one date.
            get { return militaryRetireDate = militaryRetireDate ?? new DT { fieldIndex = 17, segment = Segment }; }
        } private DT militaryRetireDate;
		/// <summary><see cref="ID"/> - Military Non-Avail Cert On File{{< hl7table "0136" >}}</summary>
		public ID MilitaryNon_AvailCertOnFile_18 {
            // Positions 18, 19, 20, 37, 66, 67 and 68 all point at table 0136 and are bound to ID
            // rather than IS.
            get { return militaryNon_AvailCertOnFile = militaryNon_AvailCertOnFile ?? new ID { fieldIndex = 18, segment = Segment }; }
        } private ID militaryNon_AvailCertOnFile;
		/// <summary><see cref="ID"/> - Baby Coverage{{< hl7table "0136" >}}</summary>
		public ID BabyCoverage_19 {
            get { return babyCoverage = babyCoverage ?? new ID { fieldIndex = 19, segment = Segment }; }
        } private ID babyCoverage;
		/// <summary><see cref="ID"/> - Combine Baby Bill{{< hl7table "0136" >}}</summary>
		public ID CombineBabyBill_20 {
            get { return combineBabyBill = combineBabyBill ?? new ID { fieldIndex = 20, segment = Segment }; }
        } private ID combineBabyBill;
		/// <summary><see cref="ST"/> - Blood Deductible</summary>
		public ST BloodDeductible_21 {
            get { return bloodDeductible = bloodDeductible ?? new ST { fieldIndex = 21, segment = Segment }; }
        } private ST bloodDeductible;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Special Coverage Approval Name</summary>
		public FieldNodeList<XPN> SpecialCoverageApprovalName_22 {
            get { return specialCoverageApprovalName = specialCoverageApprovalName ?? new FieldNodeList<XPN>(Segment, 22); }
        } private FieldNodeList<XPN> specialCoverageApprovalName;
		/// <summary><see cref="ST"/> - Special Coverage Approval Title</summary>
		public ST SpecialCoverageApprovalTitle_23 {
            get { return specialCoverageApprovalTitle = specialCoverageApprovalTitle ?? new ST { fieldIndex = 23, segment = Segment }; }
        } private ST specialCoverageApprovalTitle;
		/// <summary><see cref="FieldNodeList{IS}"/> - Non-Covered Insurance Code{{< hl7table "0186" >}}</summary>
		public FieldNodeList<IS> Non_CoveredInsuranceCode_24 {
            get { return non_CoveredInsuranceCode = non_CoveredInsuranceCode ?? new FieldNodeList<IS>(Segment, 24); }
        } private FieldNodeList<IS> non_CoveredInsuranceCode;
		/// <summary><see cref="FieldNodeList{CX}"/> - Payor ID</summary>
		public FieldNodeList<CX> PayorID_25 {
            get { return payorID = payorID ?? new FieldNodeList<CX>(Segment, 25); }
        } private FieldNodeList<CX> payorID;
		/// <summary><see cref="FieldNodeList{CX}"/> - Payor Subscriber ID</summary>
		public FieldNodeList<CX> PayorSubscriberID_26 {
            get { return payorSubscriberID = payorSubscriberID ?? new FieldNodeList<CX>(Segment, 26); }
        } private FieldNodeList<CX> payorSubscriberID;
		/// <summary><see cref="IS"/> - Eligibility Source{{< hl7table "0230" >}}</summary>
		public IS EligibilitySource_27 {
            get { return eligibilitySource = eligibilitySource ?? new IS { fieldIndex = 27, segment = Segment }; }
        } private IS eligibilitySource;
		/// <summary><see cref="FieldNodeList{RMC}"/> - Room Coverage Type/Amount</summary>
		public FieldNodeList<RMC> RoomCoverageTypeAmount_28 {
            get { return roomCoverageTypeAmount = roomCoverageTypeAmount ?? new FieldNodeList<RMC>(Segment, 28); }
        } private FieldNodeList<RMC> roomCoverageTypeAmount;
		/// <summary><see cref="FieldNodeList{PTA}"/> - Policy Type/Amount{{< hl7table "0086" >}}</summary>
		public FieldNodeList<PTA> PolicyTypeAmount_29 {
            // Policy Type/Amount at position 29 is a list of PTA values. The Room Coverage list at
            // 28 just above uses RMC instead, so these two are not interchangeable.
            get { return policyTypeAmount = policyTypeAmount ?? new FieldNodeList<PTA>(Segment, 29); }
        } private FieldNodeList<PTA> policyTypeAmount;
		/// <summary><see cref="DDI"/> - Daily Deductible</summary>
		public DDI DailyDeductible_30 {
            // Daily Deductible at position 30 is bound to a single DDI value and does not repeat.
            get { return dailyDeductible = dailyDeductible ?? new DDI { fieldIndex = 30, segment = Segment }; }
        } private DDI dailyDeductible;
		/// <summary><see cref="IS"/> - Living Dependency{{< hl7table "0223" >}}</summary>
		public IS LivingDependency_31 {
            // Position 31 names table 0223, and so does the repeating contact reason field at 54.
            // The same codes are therefore held once as a single value and once as a list.
            get { return livingDependency = livingDependency ?? new IS { fieldIndex = 31, segment = Segment }; }
        } private IS livingDependency;
		/// <summary><see cref="FieldNodeList{IS}"/> - Ambulatory Status{{< hl7table "0009" >}}</summary>
		public FieldNodeList<IS> AmbulatoryStatus_32 {
            get { return ambulatoryStatus = ambulatoryStatus ?? new FieldNodeList<IS>(Segment, 32); }
        } private FieldNodeList<IS> ambulatoryStatus;
		/// <summary><see cref="FieldNodeList{CWE}"/> - Citizenship{{< hl7table "0171" >}}</summary>
		public FieldNodeList<CWE> Citizenship_33 {
            get { return citizenship = citizenship ?? new FieldNodeList<CWE>(Segment, 33); }
        } private FieldNodeList<CWE> citizenship;
		/// <summary><see cref="CWE"/> - Primary Language{{< hl7table "0296" >}}</summary>
		public CWE PrimaryLanguage_34 {
            get { return primaryLanguage = primaryLanguage ?? new CWE { fieldIndex = 34, segment = Segment }; }
        } private CWE primaryLanguage;
		/// <summary><see cref="IS"/> - Living Arrangement{{< hl7table "0220" >}}</summary>
		public IS LivingArrangement_35 {
            get { return livingArrangement = livingArrangement ?? new IS { fieldIndex = 35, segment = Segment }; }
        } private IS livingArrangement;
		/// <summary><see cref="CWE"/> - Publicity Code{{< hl7table "0215" >}}</summary>
		public CWE PublicityCode_36 {
            get { return publicityCode = publicityCode ?? new CWE { fieldIndex = 36, segment = Segment }; }
        } private CWE publicityCode;
		/// <summary><see cref="ID"/> - Protection Indicator{{< hl7table "0136" >}}</summary>
		public ID ProtectionIndicator_37 {
            get { return protectionIndicator = protectionIndicator ?? new ID { fieldIndex = 37, segment = Segment }; }
        } private ID protectionIndicator;
		/// <summary><see cref="IS"/> - Student Indicator{{< hl7table "0231" >}}</summary>
		public IS StudentIndicator_38 {
            get { return studentIndicator = studentIndicator ?? new IS { fieldIndex = 38, segment = Segment }; }
        } private IS studentIndicator;
		/// <summary><see cref="CWE"/> - Religion{{< hl7table "0006" >}}</summary>
		public CWE Religion_39 {
            get { return religion = religion ?? new CWE { fieldIndex = 39, segment = Segment }; }
        } private CWE religion;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Mother's Maiden Name</summary>
		public FieldNodeList<XPN> MotherSMaidenName_40 {
            get { return motherSMaidenName = motherSMaidenName ?? new FieldNodeList<XPN>(Segment, 40); }
        } private FieldNodeList<XPN> motherSMaidenName;
		/// <summary><see cref="CWE"/> - Nationality{{< hl7table "0212" >}}</summary>
		public CWE Nationality_41 {
            get { return nationality = nationality ?? new CWE { fieldIndex = 41, segment = Segment }; }
        } private CWE nationality;
		/// <summary><see cref="FieldNodeList{CWE}"/> - Ethnic Group{{< hl7table "0189" >}}</summary>
		public FieldNodeList<CWE> EthnicGroup_42 {
            get { return ethnicGroup = ethnicGroup ?? new FieldNodeList<CWE>(Segment, 42); }
        } private FieldNodeList<CWE> ethnicGroup;
		/// <summary><see cref="FieldNodeList{CWE}"/> - Marital Status{{< hl7table "0002" >}}</summary>
		public FieldNodeList<CWE> MaritalStatus_43 {
            get { return maritalStatus = maritalStatus ?? new FieldNodeList<CWE>(Segment, 43); }
        } private FieldNodeList<CWE> maritalStatus;
		/// <summary><see cref="DT"/> - Insured's Employment Start Date</summary>
		public DT InsuredSEmploymentStartDate_44 {
            get { return insuredSEmploymentStartDate = insuredSEmploymentStartDate ?? new DT { fieldIndex = 44, segment = Segment }; }
        } private DT insuredSEmploymentStartDate;
		/// <summary><see cref="DT"/> - Employment Stop Date</summary>
		public DT EmploymentStopDate_45 {
            get { return employmentStopDate = employmentStopDate ?? new DT { fieldIndex = 45, segment = Segment }; }
        } private DT employmentStopDate;
		/// <summary><see cref="ST"/> - Job Title</summary>
		public ST JobTitle_46 {
            get { return jobTitle = jobTitle ?? new ST { fieldIndex = 46, segment = Segment }; }
        } private ST jobTitle;
		/// <summary><see cref="JCC"/> - Job Code/Class</summary>
		public JCC JobCodeClass_47 {
            // Job Code/Class at position 47 uses the JCC type as a single value.
            get { return jobCodeClass = jobCodeClass ?? new JCC { fieldIndex = 47, segment = Segment }; }
        } private JCC jobCodeClass;
		/// <summary><see cref="IS"/> - Job Status{{< hl7table "0311" >}}</summary>
		public IS JobStatus_48 {
            get { return jobStatus = jobStatus ?? new IS { fieldIndex = 48, segment = Segment }; }
        } private IS jobStatus;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Employer Contact Person Name</summary>
		public FieldNodeList<XPN> EmployerContactPersonName_49 {
            get { return employerContactPersonName = employerContactPersonName ?? new FieldNodeList<XPN>(Segment, 49); }
        } private FieldNodeList<XPN> employerContactPersonName;
		/// <summary><see cref="FieldNodeList{XTN}"/> - Employer Contact Person Phone Number</summary>
		public FieldNodeList<XTN> EmployerContactPersonPhoneNumber_50 {
            get { return employerContactPersonPhoneNumber = employerContactPersonPhoneNumber ?? new FieldNodeList<XTN>(Segment, 50); }
        } private FieldNodeList<XTN> employerContactPersonPhoneNumber;
		/// <summary><see cref="IS"/> - Employer Contact Reason{{< hl7table "0222" >}}</summary>
		public IS EmployerContactReason_51 {
            get { return employerContactReason = employerContactReason ?? new IS { fieldIndex = 51, segment = Segment }; }
        } private IS employerContactReason;
		/// <summary><see cref="FieldNodeList{XPN}"/> - Insured's Contact Person's Name</summary>
		public FieldNodeList<XPN> InsuredSContactPersonSName_52 {
            get { return insuredSContactPersonSName = insuredSContactPersonSName ?? new FieldNodeList<XPN>(Segment, 52); }
        } private FieldNodeList<XPN> insuredSContactPersonSName;
		/// <summary><see cref="FieldNodeList{XTN}"/> - Insured's Contact Person Phone Number</summary>
		public FieldNodeList<XTN> InsuredSContactPersonPhoneNumber_53 {
            get { return insuredSContactPersonPhoneNumber = insuredSContactPersonPhoneNumber ?? new FieldNodeList<XTN>(Segment, 53); }
        } private FieldNodeList<XTN> insuredSContactPersonPhoneNumber;
		/// <summary><see cref="FieldNodeList{IS}"/> - Insured's Contact Person's Reason{{< hl7table "0223" >}}</summary>
		public FieldNodeList<IS> InsuredSContactPersonReason_54 {
            get { return insuredSContactPersonReason = insuredSContactPersonReason ?? new FieldNodeList<IS>(Segment, 54); }
        } private FieldNodeList<IS> insuredSContactPersonReason;
		/// <summary><see cref="DT"/> - Relationship to the Patient Start Date</summary>
		public DT RelationshipToThePatientStartDate_55 {
            get { return relationshipToThePatientStartDate = relationshipToThePatientStartDate ?? new DT { fieldIndex = 55, segment = Segment }; }
        } private DT relationshipToThePatientStartDate;
		/// <summary><see cref="FieldNodeList{DT}"/> - Relationship to the Patient Stop Date</summary>
		public FieldNodeList<DT> RelationshipToThePatientStopDate_56 {
            // The stop date at position 56 is a list, while the matching start date at 55 is a
            // single DT. Writing to one does not set up the other.
            get { return relationshipToThePatientStopDate = relationshipToThePatientStopDate ?? new FieldNodeList<DT>(Segment, 56); }
        } private FieldNodeList<DT> relationshipToThePatientStopDate;
		/// <summary><see cref="IS"/> - Insurance Co Contact Reason{{< hl7table "0232" >}}</summary>
		public IS InsuranceCoContactReason_57 {
            get { return insuranceCoContactReason = insuranceCoContactReason ?? new IS { fieldIndex = 57, segment = Segment }; }
        } private IS insuranceCoContactReason;
		/// <summary><see cref="FieldNodeList{XTN}"/> - Insurance Co Contact Phone Number</summary>
		public FieldNodeList<XTN> InsuranceCoContactPhoneNumber_58 {
            get { return insuranceCoContactPhoneNumber = insuranceCoContactPhoneNumber ?? new FieldNodeList<XTN>(Segment, 58); }
        } private FieldNodeList<XTN> insuranceCoContactPhoneNumber;
		/// <summary><see cref="IS"/> - Policy Scope{{< hl7table "0312" >}}</summary>
		public IS PolicyScope_59 {
            get { return policyScope = policyScope ?? new IS { fieldIndex = 59, segment = Segment }; }
        } private IS policyScope;
		/// <summary><see cref="IS"/> - Policy Source{{< hl7table "0313" >}}</summary>
		public IS PolicySource_60 {
            get { return policySource = policySource ?? new IS { fieldIndex = 60, segment = Segment }; }
        } private IS policySource;
		/// <summary><see cref="CX"/> - Patient Member Number</summary>
		public CX PatientMemberNumber_61 {
            // Patient Member Number at position 61 is a single CX. The other CX fields, at 1, 25
            // and 26, are lists.
            get { return patientMemberNumber = patientMemberNumber ?? new CX { fieldIndex = 61, segment = Segment }; }
        } private CX patientMemberNumber;
		/// <summary><see cref="CWE"/> - Guarantor's Relationship to Insured{{< hl7table "0063" >}}</summary>
		public CWE GuarantorSRelationshipToInsured_62 {
            get { return guarantorSRelationshipToInsured = guarantorSRelationshipToInsured ?? new CWE { fieldIndex = 62, segment = Segment }; }
        } private CWE guarantorSRelationshipToInsured;
		/// <summary><see cref="FieldNodeList{XTN}"/> - Insured's Phone Number - Home</summary>
		public FieldNodeList<XTN> InsuredSPhoneNumber_Home_63 {
            get { return insuredSPhoneNumber_Home = insuredSPhoneNumber_Home ?? new FieldNodeList<XTN>(Segment, 63); }
        } private FieldNodeList<XTN> insuredSPhoneNumber_Home;
		/// <summary><see cref="FieldNodeList{XTN}"/> - Insured's Employer Phone Number</summary>
		public FieldNodeList<XTN> InsuredSEmployerPhoneNumber_64 {
            get { return insuredSEmployerPhoneNumber = insuredSEmployerPhoneNumber ?? new FieldNodeList<XTN>(Segment, 64); }
        } private FieldNodeList<XTN> insuredSEmployerPhoneNumber;
		/// <summary><see cref="CWE"/> - Military Handicapped Program</summary>
		public CWE MilitaryHandicappedProgram_65 {
            get { return militaryHandicappedProgram = militaryHandicappedProgram ?? new CWE { fieldIndex = 65, segment = Segment }; }
        } private CWE militaryHandicappedProgram;
		/// <summary><see cref="ID"/> - Suspend Flag{{< hl7table "0136" >}}</summary>
		public ID SuspendFlag_66 {
            get { return suspendFlag = suspendFlag ?? new ID { fieldIndex = 66, segment = Segment }; }
        } private ID suspendFlag;
		/// <summary><see cref="ID"/> - Copay Limit Flag{{< hl7table "0136" >}}</summary>
		public ID CopayLimitFlag_67 {
            get { return copayLimitFlag = copayLimitFlag ?? new ID { fieldIndex = 67, segment = Segment }; }
        } private ID copayLimitFlag;
		/// <summary><see cref="ID"/> - Stoploss Limit Flag{{< hl7table "0136" >}}</summary>
		public ID StoplossLimitFlag_68 {
            get { return stoplossLimitFlag = stoplossLimitFlag ?? new ID { fieldIndex = 68, segment = Segment }; }
        } private ID stoplossLimitFlag;
		/// <summary><see cref="FieldNodeList{XON}"/> - Insured Organization Name and ID</summary>
		public FieldNodeList<XON> InsuredOrganizationNameAndID_69 {
            get { return insuredOrganizationNameAndID = insuredOrganizationNameAndID ?? new FieldNodeList<XON>(Segment, 69); }
        } private FieldNodeList<XON> insuredOrganizationNameAndID;
		/// <summary><see cref="FieldNodeList{XON}"/> - Insured Employer Organization Name and ID</summary>
		public FieldNodeList<XON> InsuredEmployerOrganizationNameAndID_70 {
            get { return insuredEmployerOrganizationNameAndID = insuredEmployerOrganizationNameAndID ?? new FieldNodeList<XON>(Segment, 70); }
        } private FieldNodeList<XON> insuredEmployerOrganizationNameAndID;
		/// <summary><see cref="FieldNodeList{CWE}"/> - Race{{< hl7table "0005" >}}</summary>
		public FieldNodeList<CWE> Race_71 {
            // Race at position 71 repeats as a list of CWE values.
            get { return race = race ?? new FieldNodeList<CWE>(Segment, 71); }
        } private FieldNodeList<CWE> race;
		/// <summary><see cref="CWE"/> - Patient's Relationship to Insured{{< hl7table "0063" >}}</summary>
		public CWE PatientSRelationshipToInsured_72 {
            // Position 72 is the highest index in this segment. Any accessor added later needs a
            // new, distinct position so that it does not share storage with an existing field.
            get { return patientSRelationshipToInsured = patientSRelationshipToInsured ?? new CWE { fieldIndex = 72, segment = Segment }; }
        } private CWE patientSRelationshipToInsured;
        #endregion
    }
}
