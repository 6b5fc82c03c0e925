namespace Alrora.Core.HL7;

/// <summary>
/// Typed view of the IN1 segment, with fields 1 to 53. Single-valued fields use a wrapper with
/// Position set. Repeating fields use a FieldNodeList keyed by the segment and field number.
/// Changing a field between these two forms changes its property type for every caller.
/// </summary>
public class IN1 : BaseSegment
{
    private SI _setID_IN1_01;
    private CWE _insurancePlanID_02;
    private FieldNodeList<CX> _insuranceCompanyID_03;
    private FieldNodeList<XON> _insuranceCompanyName_04;
    private FieldNodeList<XAD> _insuranceCompanyAddress_05;
    private FieldNodeList<XPN> _insuranceCoContactPerson_06;
    private FieldNodeList<XTN> _insuranceCoPhoneNumber_07;
    private ST _groupNumber_08;
    private FieldNodeList<XON> _groupName_09;
    private FieldNodeList<CX> _insuredSGroupEmpID_10;
    private FieldNodeList<XON> _insuredSGroupEmpName_11;
    private DT _planEffectiveDate_12;
    private DT _planExpirationDate_13;
    private AUI _authorizationInformation_14;
    private IS _planType_15;
    private FieldNodeList<XPN> _nameOfInsured_16;
    private CWE _insuredSRelationshipToPatient_17;
    private DTM _insuredSDateOfBirth_18;
    private FieldNodeList<XAD> _insuredSAddress_19;
    private IS _assignmentOfBenefits_20;
    private IS _coordinationOfBenefits_21;
    private ST _coordOfBenPriority_22;
    private ID _noticeOfAdmissionFlag_23;
    private DT _noticeOfAdmissionDate_24;
    private ID _reportOfEligibilityFlag_25;
    private DT _reportOfEligibilityDate_26;
    private IS _releaseInformationCode_27;
    private ST _pre_AdmitCert_28;
    private DTM _verificationDateTime_29;
    private FieldNodeList<XCN> _verificationBy_30;
    private IS _typeOfAgreementCode_31;
    private IS _billingStatus_32;
    private NM _lifetimeReserveDays_33;
    private NM _delayBeforeLRDay_34;
    private IS _companyPlanCode_35;
    private ST _policyNumber_36;
    private CP _policyDeductible_37;
    private CP _policyLimit_Amount_38;
    private NM _policyLimit_Days_39;
    private CP _roomRate_Semi_Private_40;
    private CP _roomRate_Private_41;
    private CWE _insuredSEmploymentStatus_42;
    private IS _insuredSAdministrativeSex_43;
    private FieldNodeList<XAD> _insuredSEmployerSAddress_44;
    private ST _verificationStatus_45;
    private IS _priorInsurancePlanID_46;
    private IS _coverageType_47;
    private IS _handicap_48;
    private FieldNodeList<CX> _insuredSIDNumber_49;
    private IS _signatureCode_50;
    private DT _signatureCodeDate_51;
    private ST _insuredSBirthPlace_52;
    private IS _vIPIndicator_53;

    /// <summary>
    /// The identifier passed here must stay "IN1", since the base class receives it as the segment
    /// name.
    /// </summary>
    public IN1() : base("IN1")
    {
    }
    
    /// <summary>
    /// Set ID - IN1
    /// 
    /// Sequence number.
    /// </summary>
    public SI SetID_IN1_01
    {
        // All wrappers are created lazily and cached. Reading a property that was never set still
        // returns a non-null wrapper.
        get => _setID_IN1_01 ??= new SI { Position = 1, Segment = Segment };
    }
    
    /// <summary>
    /// Health Plan ID
    /// 
    /// Unique coded identification for the insurance plan.
    /// </summary>
    public CWE InsurancePlanID_02
    {
        get => _insurancePlanID_02 ??= new CWE { Position = 2, Segment = Segment };
    }
    
    /// <summary>
    /// Insurance Company ID
    /// 
    /// Unique identification number assigned to the insurance company for administrative
    /// purposes. Repeating field.
    /// </summary>
    public FieldNodeList<CX> InsuranceCompanyID_03
    {
        // The list represents every repetition of field 3, so one insurance company can carry
        // several identifiers.
        get => _insuranceCompanyID_03 ??= new(Segment, 3);
    }
    
    /// <summary>
    /// Insurance Company Name
    /// 
    /// Name of the insurance company. Repeating field.
    /// </summary>
    public FieldNodeList<XON> InsuranceCompanyName_04
    {
        get => _insuranceCompanyName_04 ??= new(Segment, 4);
    }
    
    /// <summary>
    /// Insurance Co Address
    /// 
    /// Repeating field.
    /// </summary>
    public FieldNodeList<XAD> InsuranceCompanyAddress_05
    {
        get => _insuranceCompanyAddress_05 ??= new(Segment, 5);
    }
    
    /// <summary>
    /// Insurance Co Contact Person
    /// 
    /// Name of the person that the payer has designated as the contact for financial or
    /// billing information. Repeating field.
    /// </summary>
    public FieldNodeList<XPN> InsuranceCoContactPerson_06
    {
        get => _insuranceCoContactPerson_06 ??= new(Segment, 6);
    }
    
    /// <summary>
    /// Insurance Co Phone Number
    /// 
    /// Phone number of the person at the health plan that the provider should contact
    /// regarding billing or other financial questions. Repeating field.
    /// </summary>
    public FieldNodeList<XTN> InsuranceCoPhoneNumber_07
    {
        get => _insuranceCoPhoneNumber_07 ??= new(Segment, 7);
    }
    
    /// <summary>
    /// Group Number
    /// 
    /// The contract number associated with employer or Medicare patients. May be the
    /// same as the Subscriber Group Employer ID.
    /// </summary>
    public ST GroupNumber_08
    {
        // The group number is a plain string, while the group name in field 9 is a repeating
        // organization name.
        get => _groupNumber_08 ??= new ST { Position = 8, Segment = Segment };
    }
    
        
    /// <summary>
    /// Group Name
    /// 
    /// Name of the employer or other group that owns the insurance coverage, such as a
    /// union or trade association. Repeating field.
    /// </summary>
    public FieldNodeList<XON> GroupName_09
    {
        get => _groupName_09 ??= new(Segment, 9);
    }
    
    /// <summary>
    /// Insured's Group Emp ID    
    /// </summary>
    public FieldNodeList<CX> InsuredSGroupEmpID_10
    {
        get => _insuredSGroupEmpID_10 ??= new(Segment, 10);
    }
    
    /// <summary>
    /// Insured's Group Emp Name  
    /// </summary>
    public FieldNodeList<XON> InsuredSGroupEmpName_11
    {
        get => _insuredSGroupEmpName_11 ??= new(Segment, 11);
    }
    
    /// <summary>
    /// Plan Effective Date    
    /// </summary>
    public DT PlanEffectiveDate_12
    {
        // DT holds a date without a time, unlike the DTM used for the insured's date of birth in
        // field 18.
        get => _planEffectiveDate_12 ??= new DT { Position = 12, Segment = Segment };
    }
    
    /// <summary>
    /// Plan Expiration Date   
    /// </summary>
    public DT PlanExpirationDate_13
    {
        get => _planExpirationDate_13 ??= new DT { Position = 13, Segment = Segment };
    }
    
    /// <summary>
    /// Authorization Information
    /// </summary>
    public AUI AuthorizationInformation_14
    {
        // This field is a single composite value, not a list, even though it holds several
        // components.
        get => _authorizationInformation_14 ??= new AUI { Position = 14, Segment = Segment };
    }
    
    /// <summary>
    /// Plan Type 
    /// </summary>
    public IS PlanType_15
    {
        // IS and ID fields hold coded strings whose allowed values come from tables outside this
        // class. Nothing here validates them.
        get => _planType_15 ??= new IS { Position = 15, Segment = Segment };
    }
    
    /// <summary>
    /// Name Of Insured    
    /// </summary>
    public FieldNodeList<XPN> NameOfInsured_16
    {
        get => _nameOfInsured_16 ??= new(Segment, 16);
    }
    
    /// <summary>
    /// Insured's Relationship to Patient 
    /// </summary>
    public CWE InsuredSRelationshipToPatient_17
    {
        get => _insuredSRelationshipToPatient_17 ??= new CWE { Position = 17, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Date of Birth
    /// </summary>
    public DTM InsuredSDateOfBirth_18
    {
        get => _insuredSDateOfBirth_18 ??= new DTM { Position = 18, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Address    
    /// </summary>
    public FieldNodeList<XAD> InsuredSAddress_19
    {
        get => _insuredSAddress_19 ??= new(Segment, 19);
    }
    
    /// <summary>
    /// Assignment of Benefits 
    /// </summary>
    public IS AssignmentOfBenefits_20
    {
        get => _assignmentOfBenefits_20 ??= new IS { Position = 20, Segment = Segment };
    }
    
    /// <summary>
    /// Coordination of Benefits   
    /// </summary>
    public IS CoordinationOfBenefits_21
    {
        get => _coordinationOfBenefits_21 ??= new IS { Position = 21, Segment = Segment };
    }
    
    /// <summary>
    /// Coord of Ben. Priority 
    /// </summary>
    public ST CoordOfBenPriority_22
    {
        get => _coordOfBenPriority_22 ??= new ST { Position = 22, Segment = Segment };
    }
    
    /// <summary>
    /// Notice of Admission Flag   
    /// </summary>
    public ID NoticeOfAdmissionFlag_23
    {
        // Flag fields are ID values. Their paired dates are in the fields that follow: 24 for this
        // flag and 26 for field 25.
        get => _noticeOfAdmissionFlag_23 ??= new ID { Position = 23, Segment = Segment };
    }
    
    /// <summary>
    /// Notice of Admission Date   
    /// </summary>
    public DT NoticeOfAdmissionDate_24
    {
        get => _noticeOfAdmissionDate_24 ??= new DT { Position = 24, Segment = Segment };
    }
    
    /// <summary>
    /// Report of Eligibility Flag 
    /// </summary>
    public ID ReportOfEligibilityFlag_25
    {
        get => _reportOfEligibilityFlag_25 ??= new ID { Position = 25, Segment = Segment };
    }
    
    /// <summary>
    /// Report of Eligibility Date 
    /// </summary>
    public DT ReportOfEligibilityDate_26
    {
        get => _reportOfEligibilityDate_26 ??= new DT { Position = 26, Segment = Segment };
    }
    
    /// <summary>
    /// Release Information Code   
    /// </summary>
    public IS ReleaseInformationCode_27
    {
        get => _releaseInformationCode_27 ??= new IS { Position = 27, Segment = Segment };
    }
    
    /// <summary>
    /// Pre-Admit Cert (PAC)   
    /// </summary>
    public ST Pre_AdmitCert_28
    {
        get => _pre_AdmitCert_28 ??= new ST { Position = 28, Segment = Segment };
    }
    
    /// <summary>
    /// Verification Date/Time 
    /// </summary>
    public DTM VerificationDateTime_29
    {
        get => _verificationDateTime_29 ??= new DTM { Position = 29, Segment = Segment };
    }
    
    /// <summary>
    /// Verification By    
    /// </summary>
    public FieldNodeList<XCN> VerificationBy_30
    {
        // This is a list of XCN person entries, so one verification can name several people.
        get => _verificationBy_30 ??= new(Segment, 30);
    }
    
    /// <summary>
    /// Type of Agreement Code    
    /// </summary>
    public IS TypeOfAgreementCode_31
    {
        get => _typeOfAgreementCode_31 ??= new IS { Position = 31, Segment = Segment };
    }
    
    /// <summary>
    /// Billing Status 
    /// </summary>
    public IS BillingStatus_32
    {
        get => _billingStatus_32 ??= new IS { Position = 32, Segment = Segment };
    }
    
    /// <summary>
    /// Lifetime Reserve Days 
    /// </summary>
    public NM LifetimeReserveDays_33
    {
        // Days are numeric NM values. Field 39 likewise counts days, while fields 38, 40 and 41
        // are CP prices.
        get => _lifetimeReserveDays_33 ??= new NM { Position = 33, Segment = Segment };
    }
    
    /// <summary>
    /// Delay Before L.R. Day 
    /// </summary>
    public NM DelayBeforeLRDay_34
    {
        get => _delayBeforeLRDay_34 ??= new NM { Position = 34, Segment = Segment };
    }
    
    /// <summary>
    /// Company Plan Code 
    /// </summary>
    public IS CompanyPlanCode_35
    {
        get => _companyPlanCode_35 ??= new IS { Position = 35, Segment = Segment };
    }
    
    /// <summary>
    /// Policy Number 
    /// </summary>
    public ST PolicyNumber_36
    {
        get => _policyNumber_36 ??= new ST { Position = 36, Segment = Segment };
    }
    
    /// <summary>
    /// Policy Deductible  
    /// </summary>
    public CP PolicyDeductible_37
    {
        // CP fields are composite prices, not plain numbers, so reading them as NM would lose
        // their components.
        get => _policyDeductible_37 ??= new CP { Position = 37, Segment = Segment };
    }
    
    /// <summary>
    /// Policy Limit - Amount  
    /// </summary>
    public CP PolicyLimit_Amount_38
    {
        get => _policyLimit_Amount_38 ??= new CP { Position = 38, Segment = Segment };
    }
    
    /// <summary>
    /// Policy Limit - Days    
    /// </summary>
    public NM PolicyLimit_Days_39
    {
        get => _policyLimit_Days_39 ??= new NM { Position = 39, Segment = Segment };
    }
    
    /// <summary>
    /// Room Rate - Semi-Private   
    /// </summary>
    public CP RoomRate_Semi_Private_40
    {
        get => _roomRate_Semi_Private_40 ??= new CP { Position = 40, Segment = Segment };
    }
    
    /// <summary>
    /// Room Rate - Private 
    /// </summary>
    public CP RoomRate_Private_41
    {
        get => _roomRate_Private_41 ??= new CP { Position = 41, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Employment Status
    /// </summary>
    public CWE InsuredSEmploymentStatus_42
    {
        get => _insuredSEmploymentStatus_42 ??= new CWE { Position = 42, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Administrative Sex
    /// </summary>
    public IS InsuredSAdministrativeSex_43
    {
        get => _insuredSAdministrativeSex_43 ??= new IS { Position = 43, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Employer's Address
    /// </summary>
    public FieldNodeList<XAD> InsuredSEmployerSAddress_44
    {
        // The employer address repeats, as the insured's address does in field 19.
        get => _insuredSEmployerSAddress_44 ??= new(Segment, 44);
    }
    
    /// <summary>
    /// Verification Status
    /// </summary>
    public ST VerificationStatus_45
    {
        get => _verificationStatus_45 ??= new ST { Position = 45, Segment = Segment };
    }
    
    /// <summary>
    /// Prior Insurance Plan ID    
    /// </summary>
    public IS PriorInsurancePlanID_46
    {
        get => _priorInsurancePlanID_46 ??= new IS { Position = 46, Segment = Segment };
    }
    
    /// <summary>
    /// Coverage Type  
    /// </summary>
    public IS CoverageType_47
    {
        get => _coverageType_47 ??= new IS { Position = 47, Segment = Segment };
    }
    
    /// <summary>
    /// Handicap   
    /// </summary>
    public IS Handicap_48
    {
        get => _handicap_48 ??= new IS { Position = 48, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's ID Number    
    /// </summary>
    public FieldNodeList<CX> InsuredSIDNumber_49
    {
        // The insured's identifiers are a repeating CX list, so several ID numbers can coexist in
        // one field.
        get => _insuredSIDNumber_49 ??= new(Segment, 49);
    }
    
    /// <summary>
    /// Signature Code 
    /// </summary>
    public IS SignatureCode_50
    {
        get => _signatureCode_50 ??= new IS { Position = 50, Segment = Segment };
    }
    
    /// <summary>
    /// Signature Code Date    
    /// </summary>
    public DT SignatureCodeDate_51
    {
        get => _signatureCodeDate_51 ??= new DT { Position = 51, Segment = Segment };
    }
    
    /// <summary>
    /// Insured's Birth Place 
    /// </summary>
    public ST InsuredSBirthPlace_52
    {
        get => _insuredSBirthPlace_52 ??= new ST { Position = 52, Segment = Segment };
    }
    
    /// <summary>
    /// VIP Indicator  
    /// </summary>
    public IS VIPIndicator_53
    {
        // Field 53 is the last field this class maps. Fields beyond it have no typed property
        // here.
        get => _vIPIndicator_53 ??= new IS { Position = 53, Segment = Segment };
    }
}
