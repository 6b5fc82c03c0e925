/*
 * Six HL7 segment classes, PRA, PRB, PRC, PRD, PSG and PSH, expose each field of their segment as
 * a typed property. Each constructor passes its three-letter segment name to BaseSegment. Each
 * property builds its field wrapper on first read, gives it a fixed field number and the current
 * this.Segment, and stores it in a matching private field. Later reads return that same object.
 * Single fields get a data-type object through an object initializer. List-valued fields get a
 * FieldNodeList<T> built from the segment and the field number. No property does anything beyond
 * this lazy creation and caching.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// Maps twelve fields, numbered 1 through 12 with no gaps. Fields 2, 3, 5, 6, 7 and 11 are
    /// FieldNodeList properties, and the other six return single wrappers.
    /// </summary>
    public class PRA : BaseSegment
    {
        /// <summary>
        /// Every backing field stays null until its property is first read. The numeric suffix in
        /// each field name matches the FieldNumber or list position its property assigns, so
        /// renumbering one without the other makes the name lie about the position used.
        /// </summary>
        private CWE _PrimaryKeyValue_PRA_01;
        private FieldNodeList<CWE> _PractitionerGroup_02;
        private FieldNodeList<IS> _PractitionerCategory_03;
        private ID _ProviderBilling_04;
        private FieldNodeList<SPD> _Specialty_05;
        private FieldNodeList<PLN> _PractitionerIDNumbers_06;
        private FieldNodeList<PIP> _Privileges_07;
        private DT _DateEnteredPractice_08;
        private CWE _Institution_09;
        private DT _DateLeftPractice_10;
        private FieldNodeList<CWE> _GovernmentReimbursementBillingEligibility_11;
        private SI _SetID_PRA_12;
        /// <summary>
        /// The string given to the base is the segment name. All properties below read
        /// this.Segment, which is inherited rather than declared here.
        /// </summary>
        public PRA() : base("PRA") { }
    
        /// <summary>
        /// The assignment inside the return is what caches the wrapper. On the first read the field
        /// is null, so a CWE with FieldNumber 1 is created, stored and returned. On the second read
        /// the field is non-null, so the same reference is stored again and returned. The getter
        /// therefore never returns null, and every caller shares one wrapper per field.
        /// </summary>
        public CWE PrimaryKeyValue_PRA_01{ get {return this._PrimaryKeyValue_PRA_01 = this._PrimaryKeyValue_PRA_01 ?? new CWE { FieldNumber = 1, Segment = this.Segment };} }

        /// <summary>
        /// List-valued fields pass the segment and field number 2 to the FieldNodeList constructor
        /// instead of using an object initializer. The position is therefore fixed when the list is
        /// built.
        /// </summary>
        public FieldNodeList<CWE> PractitionerGroup_02{ get {return this._PractitionerGroup_02 = this._PractitionerGroup_02 ?? new FieldNodeList<CWE>(this.Segment, 2);} }

        public FieldNodeList<IS> PractitionerCategory_03{ get {return this._PractitionerCategory_03 = this._PractitionerCategory_03 ?? new FieldNodeList<IS>(this.Segment, 3);} }

        /// <summary>
        /// ID is used here for a single value at position 4. The same lazy pattern applies, so a
        /// first read from any caller creates the wrapper even if nothing is ever written to it.
        /// </summary>
        public ID ProviderBilling_04{ get {return this._ProviderBilling_04 = this._ProviderBilling_04 ?? new ID { FieldNumber = 4, Segment = this.Segment };} }

        public FieldNodeList<SPD> Specialty_05{ get {return this._Specialty_05 = this._Specialty_05 ?? new FieldNodeList<SPD>(this.Segment, 5);} }

        public FieldNodeList<PLN> PractitionerIDNumbers_06{ get {return this._PractitionerIDNumbers_06 = this._PractitionerIDNumbers_06 ?? new FieldNodeList<PLN>(this.Segment, 6);} }

        public FieldNodeList<PIP> Privileges_07{ get {return this._Privileges_07 = this._Privileges_07 ?? new FieldNodeList<PIP>(this.Segment, 7);} }

        /// <summary>
        /// DT appears only in this class, at positions 8 and 10. The other classes use DTM for
        /// their date fields.
        /// </summary>
        public DT DateEnteredPractice_08{ get {return this._DateEnteredPractice_08 = this._DateEnteredPractice_08 ?? new DT { FieldNumber = 8, Segment = this.Segment };} }

        /// <summary>
        /// Institution is a single CWE, while practitioner group at 2 and reimbursement eligibility
        /// at 11 are lists of the same type. Switching between single and list changes the
        /// property's return type for callers.
        /// </summary>
        public CWE Institution_09{ get {return this._Institution_09 = this._Institution_09 ?? new CWE { FieldNumber = 9, Segment = this.Segment };} }

        public DT DateLeftPractice_10{ get {return this._DateLeftPractice_10 = this._DateLeftPractice_10 ?? new DT { FieldNumber = 10, Segment = this.Segment };} }

        public FieldNodeList<CWE> GovernmentReimbursementBillingEligibility_11{ get {return this._GovernmentReimbursementBillingEligibility_11 = this._GovernmentReimbursementBillingEligibility_11 ?? new FieldNodeList<CWE>(this.Segment, 11);} }

        /// <summary>
        /// The last mapped position is 12, set up like field 1 as a single wrapper. this.Segment is
        /// read only on this first access, and the cached SI keeps that value afterwards.
        /// </summary>
        public SI SetID_PRA_12{ get {return this._SetID_PRA_12 = this._SetID_PRA_12 ?? new SI { FieldNumber = 12, Segment = this.Segment };} }
    }

    /// <summary>
    /// Maps twenty-eight fields, 1 through 28. Only field 11 is a list, and field 28 is the only
    /// CNE in the class. Every other property returns a single wrapper created on first read.
    /// </summary>
    public class PRB : BaseSegment
    {
        /// <summary>
        /// Each of the 28 backing fields pairs with the property of the same name, minus the
        /// leading underscore, and with the number in its suffix.
        /// </summary>
        private ID _ActionCode_01;
        private DTM _ActionDateTime_02;
        private CWE _ProblemID_03;
        private EI _ProblemInstanceID_04;
        private EI _EpisodeOfCareID_05;
        private NM _ProblemListPriority_06;
        private DTM _ProblemEstablishedDateTime_07;
        private DTM _AnticipatedProblemResolutionDateTime_08;
        private DTM _ActualProblemResolutionDateTime_09;
        private CWE _ProblemClassification_10;
        private FieldNodeList<CWE> _ProblemManagementDiscipline_11;
        private CWE _ProblemPersistence_12;
        private CWE _ProblemConfirmationStatus_13;
        private CWE _ProblemLifeCycleStatus_14;
        private DTM _ProblemLifeCycleStatusDateTime_15;
        private DTM _ProblemDateOfOnset_16;
        private ST _ProblemOnsetText_17;
        private CWE _ProblemRanking_18;
        private CWE _CertaintyOfProblem_19;
        private NM _ProbabilityOfProblem_20;
        private CWE _IndividualAwarenessOfProblem_21;
        private CWE _ProblemPrognosis_22;
        private CWE _IndividualAwarenessOfPrognosis_23;
        private ST _FamilySignificantOtherAwarenessOfProblemPrognosis_24;
        private CWE _SecuritySensitivity_25;
        private CWE _ProblemSeverity_26;
        private CWE _ProblemPerspective_27;
        private CNE _MoodCode_28;
        /// <summary>
        /// Passes the name PRB to the base. No field wrapper is created here; each is built on the
        /// first read of its property.
        /// </summary>
        public PRB() : base("PRB") { }
    
        /// <summary>
        /// Follows the pattern of every single-field property: the first read creates an ID with
        /// FieldNumber 1 and the current Segment, and later reads return the cached object.
        /// </summary>
        public ID ActionCode_01{ get {return this._ActionCode_01 = this._ActionCode_01 ?? new ID { FieldNumber = 1, Segment = this.Segment };} }

        public DTM ActionDateTime_02{ get {return this._ActionDateTime_02 = this._ActionDateTime_02 ?? new DTM { FieldNumber = 2, Segment = this.Segment };} }

        public CWE ProblemID_03{ get {return this._ProblemID_03 = this._ProblemID_03 ?? new CWE { FieldNumber = 3, Segment = this.Segment };} }

        public EI ProblemInstanceID_04{ get {return this._ProblemInstanceID_04 = this._ProblemInstanceID_04 ?? new EI { FieldNumber = 4, Segment = this.Segment };} }

        public EI EpisodeOfCareID_05{ get {return this._EpisodeOfCareID_05 = this._EpisodeOfCareID_05 ?? new EI { FieldNumber = 5, Segment = this.Segment };} }

        /// <summary>
        /// NM is used at positions 6 and 20, the only numeric fields in this class.
        /// </summary>
        public NM ProblemListPriority_06{ get {return this._ProblemListPriority_06 = this._ProblemListPriority_06 ?? new NM { FieldNumber = 6, Segment = this.Segment };} }

        public DTM ProblemEstablishedDateTime_07{ get {return this._ProblemEstablishedDateTime_07 = this._ProblemEstablishedDateTime_07 ?? new DTM { FieldNumber = 7, Segment = this.Segment };} }

        public DTM AnticipatedProblemResolutionDateTime_08{ get {return this._AnticipatedProblemResolutionDateTime_08 = this._AnticipatedProblemResolutionDateTime_08 ?? new DTM { FieldNumber = 8, Segment = this.Segment };} }

        public DTM ActualProblemResolutionDateTime_09{ get {return this._ActualProblemResolutionDateTime_09 = this._ActualProblemResolutionDateTime_09 ?? new DTM { FieldNumber = 9, Segment = this.Segment };} }

        public CWE ProblemClassification_10{ get {return this._ProblemClassification_10 = this._ProblemClassification_10 ?? new CWE { FieldNumber = 10, Segment = this.Segment };} }

        /// <summary>
        /// The only FieldNodeList in this class, at position 11, built from the segment and that
        /// number.
        /// </summary>
        public FieldNodeList<CWE> ProblemManagementDiscipline_11{ get {return this._ProblemManagementDiscipline_11 = this._ProblemManagementDiscipline_11 ?? new FieldNodeList<CWE>(this.Segment, 11);} }

        public CWE ProblemPersistence_12{ get {return this._ProblemPersistence_12 = this._ProblemPersistence_12 ?? new CWE { FieldNumber = 12, Segment = this.Segment };} }

        public CWE ProblemConfirmationStatus_13{ get {return this._ProblemConfirmationStatus_13 = this._ProblemConfirmationStatus_13 ?? new CWE { FieldNumber = 13, Segment = this.Segment };} }

        public CWE ProblemLifeCycleStatus_14{ get {return this._ProblemLifeCycleStatus_14 = this._ProblemLifeCycleStatus_14 ?? new CWE { FieldNumber = 14, Segment = this.Segment };} }

        public DTM ProblemLifeCycleStatusDateTime_15{ get {return this._ProblemLifeCycleStatusDateTime_15 = this._ProblemLifeCycleStatusDateTime_15 ?? new DTM { FieldNumber = 15, Segment = this.Segment };} }

        public DTM ProblemDateOfOnset_16{ get {return this._ProblemDateOfOnset_16 = this._ProblemDateOfOnset_16 ?? new DTM { FieldNumber = 16, Segment = this.Segment };} }

        /// <summary>
        /// ST is used at 17 and 24, the two plain-text positions in this class. Like the other
        /// getters, the first read captures this.Segment into the new wrapper.
        /// </summary>
        public ST ProblemOnsetText_17{ get {return this._ProblemOnsetText_17 = this._ProblemOnsetText_17 ?? new ST { FieldNumber = 17, Segment = this.Segment };} }

        public CWE ProblemRanking_18{ get {return this._ProblemRanking_18 = this._ProblemRanking_18 ?? new CWE { FieldNumber = 18, Segment = this.Segment };} }

        public CWE CertaintyOfProblem_19{ get {return this._CertaintyOfProblem_19 = this._CertaintyOfProblem_19 ?? new CWE { FieldNumber = 19, Segment = this.Segment };} }

        public NM ProbabilityOfProblem_20{ get {return this._ProbabilityOfProblem_20 = this._ProbabilityOfProblem_20 ?? new NM { FieldNumber = 20, Segment = this.Segment };} }

        public CWE IndividualAwarenessOfProblem_21{ get {return this._IndividualAwarenessOfProblem_21 = this._IndividualAwarenessOfProblem_21 ?? new CWE { FieldNumber = 21, Segment = this.Segment };} }

        public CWE ProblemPrognosis_22{ get {return this._ProblemPrognosis_22 = this._ProblemPrognosis_22 ?? new CWE { FieldNumber = 22, Segment = this.Segment };} }

        public CWE IndividualAwarenessOfPrognosis_23{ get {return this._IndividualAwarenessOfPrognosis_23 = this._IndividualAwarenessOfPrognosis_23 ?? new CWE { FieldNumber = 23, Segment = this.Segment };} }

        public ST FamilySignificantOtherAwarenessOfProblemPrognosis_24{ get {return this._FamilySignificantOtherAwarenessOfProblemPrognosis_24 = this._FamilySignificantOtherAwarenessOfProblemPrognosis_24 ?? new ST { FieldNumber = 24, Segment = this.Segment };} }

        public CWE SecuritySensitivity_25{ get {return this._SecuritySensitivity_25 = this._SecuritySensitivity_25 ?? new CWE { FieldNumber = 25, Segment = this.Segment };} }

        public CWE ProblemSeverity_26{ get {return this._ProblemSeverity_26 = this._ProblemSeverity_26 ?? new CWE { FieldNumber = 26, Segment = this.Segment };} }

        public CWE ProblemPerspective_27{ get {return this._ProblemPerspective_27 = this._ProblemPerspective_27 ?? new CWE { FieldNumber = 27, Segment = this.Segment };} }

        /// <summary>
        /// The highest position in the class. A read of MoodCode_28 creates only this wrapper and
        /// leaves the other 27 backing fields as they were.
        /// </summary>
        public CNE MoodCode_28{ get {return this._MoodCode_28 = this._MoodCode_28 ?? new CNE { FieldNumber = 28, Segment = this.Segment };} }
    }

    /// <summary>
    /// Maps eighteen fields. Fields 2 through 6 and field 14 are lists. Quantities at 7 and 8 use
    /// NM, and the price and cost fields 9, 10 and 17 use MO.
    /// </summary>
    public class PRC : BaseSegment
    {
        /// <summary>
        /// The backing fields follow the same null-until-read rule. PRC shares the PrimaryKeyValue
        /// suffix style with PRA so the two segment classes get distinct names.
        /// </summary>
        private CWE _PrimaryKeyValue_PRC_01;
        private FieldNodeList<CWE> _FacilityID_PRC_02;
        private FieldNodeList<CWE> _Department_03;
        private FieldNodeList<IS> _ValidPatientClasses_04;
        private FieldNodeList<CP> _Price_05;
        private FieldNodeList<ST> _Formula_06;
        private NM _MinimumQuantity_07;
        private NM _MaximumQuantity_08;
        private MO _MinimumPrice_09;
        private MO _MaximumPrice_10;
        private DTM _EffectiveStartDate_11;
        private DTM _EffectiveEndDate_12;
        private IS _PriceOverrideFlag_13;
        private FieldNodeList<CWE> _BillingCategory_14;
        private ID _ChargeableFlag_15;
        private ID _ActiveInactiveFlag_16;
        private MO _Cost_17;
        private IS _ChargeOnIndicator_18;
        /// <summary>
        /// Passes PRC as the segment name to the base. All eighteen properties below depend on the
        /// Segment the base exposes.
        /// </summary>
        public PRC() : base("PRC") { }
    
        public CWE PrimaryKeyValue_PRC_01{ get {return this._PrimaryKeyValue_PRC_01 = this._PrimaryKeyValue_PRC_01 ?? new CWE { FieldNumber = 1, Segment = this.Segment };} }

        /// <summary>
        /// A list of CWE at position 2. Each read after the first returns the same list object, so
        /// anything a caller adds through it stays on this cached instance.
        /// </summary>
        public FieldNodeList<CWE> FacilityID_PRC_02{ get {return this._FacilityID_PRC_02 = this._FacilityID_PRC_02 ?? new FieldNodeList<CWE>(this.Segment, 2);} }

        public FieldNodeList<CWE> Department_03{ get {return this._Department_03 = this._Department_03 ?? new FieldNodeList<CWE>(this.Segment, 3);} }

        public FieldNodeList<IS> ValidPatientClasses_04{ get {return this._ValidPatientClasses_04 = this._ValidPatientClasses_04 ?? new FieldNodeList<IS>(this.Segment, 4);} }

        /// <summary>
        /// The price field is a list of CP, unlike the single MO fields at 9 and 10.
        /// </summary>
        public FieldNodeList<CP> Price_05{ get {return this._Price_05 = this._Price_05 ?? new FieldNodeList<CP>(this.Segment, 5);} }

        public FieldNodeList<ST> Formula_06{ get {return this._Formula_06 = this._Formula_06 ?? new FieldNodeList<ST>(this.Segment, 6);} }

        /// <summary>
        /// Minimum and maximum quantity at 7 and 8 are separate NM wrappers. Nothing here checks or
        /// relates their values.
        /// </summary>
        public NM MinimumQuantity_07{ get {return this._MinimumQuantity_07 = this._MinimumQuantity_07 ?? new NM { FieldNumber = 7, Segment = this.Segment };} }

        public NM MaximumQuantity_08{ get {return this._MaximumQuantity_08 = this._MaximumQuantity_08 ?? new NM { FieldNumber = 8, Segment = this.Segment };} }

        public MO MinimumPrice_09{ get {return this._MinimumPrice_09 = this._MinimumPrice_09 ?? new MO { FieldNumber = 9, Segment = this.Segment };} }

        public MO MaximumPrice_10{ get {return this._MaximumPrice_10 = this._MaximumPrice_10 ?? new MO { FieldNumber = 10, Segment = this.Segment };} }

        /// <summary>
        /// The start and end dates at 11 and 12 are independent DTM wrappers, and neither getter
        /// looks at the other.
        /// </summary>
        public DTM EffectiveStartDate_11{ get {return this._EffectiveStartDate_11 = this._EffectiveStartDate_11 ?? new DTM { FieldNumber = 11, Segment = this.Segment };} }

        public DTM EffectiveEndDate_12{ get {return this._EffectiveEndDate_12 = this._EffectiveEndDate_12 ?? new DTM { FieldNumber = 12, Segment = this.Segment };} }

        public IS PriceOverrideFlag_13{ get {return this._PriceOverrideFlag_13 = this._PriceOverrideFlag_13 ?? new IS { FieldNumber = 13, Segment = this.Segment };} }

        public FieldNodeList<CWE> BillingCategory_14{ get {return this._BillingCategory_14 = this._BillingCategory_14 ?? new FieldNodeList<CWE>(this.Segment, 14);} }

        /// <summary>
        /// Positions 15 and 16 both use ID for single values, each with its own cached wrapper.
        /// </summary>
        public ID ChargeableFlag_15{ get {return this._ChargeableFlag_15 = this._ChargeableFlag_15 ?? new ID { FieldNumber = 15, Segment = this.Segment };} }

        public ID ActiveInactiveFlag_16{ get {return this._ActiveInactiveFlag_16 = this._ActiveInactiveFlag_16 ?? new ID { FieldNumber = 16, Segment = this.Segment };} }

        public MO Cost_17{ get {return this._Cost_17 = this._Cost_17 ?? new MO { FieldNumber = 17, Segment = this.Segment };} }

        /// <summary>
        /// The last PRC position, 18, is a single IS like position 13.
        /// </summary>
        public IS ChargeOnIndicator_18{ get {return this._ChargeOnIndicator_18 = this._ChargeOnIndicator_18 ?? new IS { FieldNumber = 18, Segment = this.Segment };} }
    }

    /// <summary>
    /// Maps fourteen fields, and all but 4, 6 and 8 are lists. Field 8 is a single DTM, while field
    /// 9 is a list of DTM, so the two date fields are reached differently.
    /// </summary>
    public class PRD : BaseSegment
    {
        /// <summary>
        /// Eleven of these fourteen backing fields hold FieldNodeList instances. Each list is
        /// created once on first read, like the single wrappers.
        /// </summary>
        private FieldNodeList<CWE> _ProviderRole_01;
        private FieldNodeList<XPN> _ProviderName_02;
        private FieldNodeList<XAD> _ProviderAddress_03;
        private PL _ProviderLocation_04;
        private FieldNodeList<XTN> _ProviderCommunicationInformation_05;
        private CWE _PreferredMethodOfContact_06;
        private FieldNodeList<PLN> _ProviderIdentifiers_07;
        private DTM _EffectiveStartDateOfProviderRole_08;
        private FieldNodeList<DTM> _EffectiveEndDateOfProviderRole_09;
        private FieldNodeList<XON> _ProviderOrganizationNameAndIdentifier_10;
        private FieldNodeList<XAD> _ProviderOrganizationAddress_11;
        private FieldNodeList<PL> _ProviderOrganizationLocationInformation_12;
        private FieldNodeList<XTN> _ProviderOrganizationCommunicationInformation_13;
        private FieldNodeList<CWE> _ProviderOrganizationMethodOfContact_14;
        /// <summary>
        /// Passes PRD as the segment name. As in the other classes, no field objects exist until a
        /// property is read.
        /// </summary>
        public PRD() : base("PRD") { }
    
        /// <summary>
        /// Position 1 is already a list here, unlike the other classes, whose first field is a
        /// single wrapper.
        /// </summary>
        public FieldNodeList<CWE> ProviderRole_01{ get {return this._ProviderRole_01 = this._ProviderRole_01 ?? new FieldNodeList<CWE>(this.Segment, 1);} }

        public FieldNodeList<XPN> ProviderName_02{ get {return this._ProviderName_02 = this._ProviderName_02 ?? new FieldNodeList<XPN>(this.Segment, 2);} }

        public FieldNodeList<XAD> ProviderAddress_03{ get {return this._ProviderAddress_03 = this._ProviderAddress_03 ?? new FieldNodeList<XAD>(this.Segment, 3);} }

        /// <summary>
        /// Position 4 is a single PL, while position 12 is a list of PL. A caller must use the list
        /// at 12 and the single object at 4.
        /// </summary>
        public PL ProviderLocation_04{ get {return this._ProviderLocation_04 = this._ProviderLocation_04 ?? new PL { FieldNumber = 4, Segment = this.Segment };} }

        public FieldNodeList<XTN> ProviderCommunicationInformation_05{ get {return this._ProviderCommunicationInformation_05 = this._ProviderCommunicationInformation_05 ?? new FieldNodeList<XTN>(this.Segment, 5);} }

        public CWE PreferredMethodOfContact_06{ get {return this._PreferredMethodOfContact_06 = this._PreferredMethodOfContact_06 ?? new CWE { FieldNumber = 6, Segment = this.Segment };} }

        public FieldNodeList<PLN> ProviderIdentifiers_07{ get {return this._ProviderIdentifiers_07 = this._ProviderIdentifiers_07 ?? new FieldNodeList<PLN>(this.Segment, 7);} }

        /// <summary>
        /// The single start date at 8 and the list of end dates at 9 have different shapes. Code
        /// that pairs them must index into the list at 9.
        /// </summary>
        public DTM EffectiveStartDateOfProviderRole_08{ get {return this._EffectiveStartDateOfProviderRole_08 = this._EffectiveStartDateOfProviderRole_08 ?? new DTM { FieldNumber = 8, Segment = this.Segment };} }

        /// <summary>
        /// The list is built with field number 9 and the same Segment that the single DTM at 8
        /// receives on its own first read.
        /// </summary>
        public FieldNodeList<DTM> EffectiveEndDateOfProviderRole_09{ get {return this._EffectiveEndDateOfProviderRole_09 = this._EffectiveEndDateOfProviderRole_09 ?? new FieldNodeList<DTM>(this.Segment, 9);} }

        public FieldNodeList<XON> ProviderOrganizationNameAndIdentifier_10{ get {return this._ProviderOrganizationNameAndIdentifier_10 = this._ProviderOrganizationNameAndIdentifier_10 ?? new FieldNodeList<XON>(this.Segment, 10);} }

        public FieldNodeList<XAD> ProviderOrganizationAddress_11{ get {return this._ProviderOrganizationAddress_11 = this._ProviderOrganizationAddress_11 ?? new FieldNodeList<XAD>(this.Segment, 11);} }

        public FieldNodeList<PL> ProviderOrganizationLocationInformation_12{ get {return this._ProviderOrganizationLocationInformation_12 = this._ProviderOrganizationLocationInformation_12 ?? new FieldNodeList<PL>(this.Segment, 12);} }

        public FieldNodeList<XTN> ProviderOrganizationCommunicationInformation_13{ get {return this._ProviderOrganizationCommunicationInformation_13 = this._ProviderOrganizationCommunicationInformation_13 ?? new FieldNodeList<XTN>(this.Segment, 13);} }

        /// <summary>
        /// The last PRD position, 14, is a list of CWE. Position 6 holds a single CWE for the
        /// corresponding provider-level value.
        /// </summary>
        public FieldNodeList<CWE> ProviderOrganizationMethodOfContact_14{ get {return this._ProviderOrganizationMethodOfContact_14 = this._ProviderOrganizationMethodOfContact_14 ?? new FieldNodeList<CWE>(this.Segment, 14);} }
    }

    /// <summary>
    /// Maps six fields, 1 through 6, with no lists, so every property returns one cached wrapper.
    /// </summary>
    public class PSG : BaseSegment
    {
        private EI _ProviderProductServiceGroupNumber_01;
        private EI _PayerProductServiceGroupNumber_02;
        private SI _ProductServiceGroupSequenceNumber_03;
        private ID _AdjudicateAsGroup_04;
        private CP _ProductServiceGroupBilledAmount_05;
        private ST _ProductServiceGroupDescription_06;
        /// <summary>
        /// Passes PSG as the segment name to the base class.
        /// </summary>
        public PSG() : base("PSG") { }
    
        /// <summary>
        /// Positions 1 and 2 both use EI but are separate objects with their own field numbers, so
        /// reads and writes through one never touch the other.
        /// </summary>
        public EI ProviderProductServiceGroupNumber_01{ get {return this._ProviderProductServiceGroupNumber_01 = this._ProviderProductServiceGroupNumber_01 ?? new EI { FieldNumber = 1, Segment = this.Segment };} }

        public EI PayerProductServiceGroupNumber_02{ get {return this._PayerProductServiceGroupNumber_02 = this._PayerProductServiceGroupNumber_02 ?? new EI { FieldNumber = 2, Segment = this.Segment };} }

        /// <summary>
        /// SI is used for the sequence value at position 3, in the same lazy way as the other
        /// fields.
        /// </summary>
        public SI ProductServiceGroupSequenceNumber_03{ get {return this._ProductServiceGroupSequenceNumber_03 = this._ProductServiceGroupSequenceNumber_03 ?? new SI { FieldNumber = 3, Segment = this.Segment };} }

        public ID AdjudicateAsGroup_04{ get {return this._AdjudicateAsGroup_04 = this._AdjudicateAsGroup_04 ?? new ID { FieldNumber = 4, Segment = this.Segment };} }

        /// <summary>
        /// The billed amount is a single CP here, while PRC keeps CP values in a list.
        /// </summary>
        public CP ProductServiceGroupBilledAmount_05{ get {return this._ProductServiceGroupBilledAmount_05 = this._ProductServiceGroupBilledAmount_05 ?? new CP { FieldNumber = 5, Segment = this.Segment };} }

        public ST ProductServiceGroupDescription_06{ get {return this._ProductServiceGroupDescription_06 = this._ProductServiceGroupDescription_06 ?? new ST { FieldNumber = 6, Segment = this.Segment };} }
    }

    /// <summary>
    /// Maps fourteen fields, and only 13 and 14 are lists, both of NM. The quantities at 6, 7 and
    /// 10 use CQ. Fields 7 and 10 are each followed by an ID and an FT field, at 8 and 9 and at 11
    /// and 12.
    /// </summary>
    public class PSH : BaseSegment
    {
        /// <summary>
        /// Every backing field here starts null and is filled by its property on first read,
        /// matching the number in its suffix.
        /// </summary>
        private ST _ReportType_01;
        private ST _ReportFormIdentifier_02;
        private DTM _ReportDate_03;
        private DTM _ReportIntervalStartDate_04;
        private DTM _ReportIntervalEndDate_05;
        private CQ _QuantityManufactured_06;
        private CQ _QuantityDistributed_07;
        private ID _QuantityDistributedMethod_08;
        private FT _QuantityDistributedComment_09;
        private CQ _QuantityInUse_10;
        private ID _QuantityInUseMethod_11;
        private FT _QuantityInUseComment_12;
        private FieldNodeList<NM> _NumberOfProductExperienceReportsFiledByFacility_13;
        private FieldNodeList<NM> _NumberOfProductExperienceReportsFiledByDistributor_14;
        /// <summary>
        /// Passes PSH as the segment name. The fourteen properties below all read this.Segment when
        /// they first build a wrapper.
        /// </summary>
        public PSH() : base("PSH") { }
    
        /// <summary>
        /// Positions 1 and 2 are both ST. Each getter creates its own wrapper, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public ST ReportType_01{ get {return this._ReportType_01 = this._ReportType_01 ?? new ST { FieldNumber = 1, Segment = this.Segment };} }

        public ST ReportFormIdentifier_02{ get {return this._ReportFormIdentifier_02 = this._ReportFormIdentifier_02 ?? new ST { FieldNumber = 2, Segment = this.Segment };} }

        /// <summary>
        /// Positions 3, 4 and 5 are three independent DTM wrappers. Nothing here requires the
        /// interval start to come before its end.
        /// </summary>
        public DTM ReportDate_03{ get {return this._ReportDate_03 = this._ReportDate_03 ?? new DTM { FieldNumber = 3, Segment = this.Segment };} }

        public DTM ReportIntervalStartDate_04{ get {return this._ReportIntervalStartDate_04 = this._ReportIntervalStartDate_04 ?? new DTM { FieldNumber = 4, Segment = this.Segment };} }

        public DTM ReportIntervalEndDate_05{ get {return this._ReportIntervalEndDate_05 = this._ReportIntervalEndDate_05 ?? new DTM { FieldNumber = 5, Segment = this.Segment };} }

        /// <summary>
        /// The first of three CQ positions. Unlike 7 and 10, position 6 has no ID or FT field after
        /// it.
        /// </summary>
        public CQ QuantityManufactured_06{ get {return this._QuantityManufactured_06 = this._QuantityManufactured_06 ?? new CQ { FieldNumber = 6, Segment = this.Segment };} }

        public CQ QuantityDistributed_07{ get {return this._QuantityDistributed_07 = this._QuantityDistributed_07 ?? new CQ { FieldNumber = 7, Segment = this.Segment };} }

        /// <summary>
        /// The ID at 8 and the FT at 9 sit right after the CQ at 7. They are separate wrappers that
        /// each cache only themselves.
        /// </summary>
        public ID QuantityDistributedMethod_08{ get {return this._QuantityDistributedMethod_08 = this._QuantityDistributedMethod_08 ?? new ID { FieldNumber = 8, Segment = this.Segment };} }

        public FT QuantityDistributedComment_09{ get {return this._QuantityDistributedComment_09 = this._QuantityDistributedComment_09 ?? new FT { FieldNumber = 9, Segment = this.Segment };} }

        /// <summary>
        /// The second CQ with an ID and FT pair after it, at 11 and 12, built the same way as
        /// positions 7 to 9.
        /// </summary>
        public CQ QuantityInUse_10{ get {return this._QuantityInUse_10 = this._QuantityInUse_10 ?? new CQ { FieldNumber = 10, Segment = this.Segment };} }

        public ID QuantityInUseMethod_11{ get {return this._QuantityInUseMethod_11 = this._QuantityInUseMethod_11 ?? new ID { FieldNumber = 11, Segment = this.Segment };} }

        public FT QuantityInUseComment_12{ get {return this._QuantityInUseComment_12 = this._QuantityInUseComment_12 ?? new FT { FieldNumber = 12, Segment = this.Segment };} }

        /// <summary>
        /// The two list fields, 13 and 14, share the element type NM but are separate FieldNodeList
        /// objects with their own field numbers.
        /// </summary>
        public FieldNodeList<NM> NumberOfProductExperienceReportsFiledByFacility_13{ get {return this._NumberOfProductExperienceReportsFiledByFacility_13 = this._NumberOfProductExperienceReportsFiledByFacility_13 ?? new FieldNodeList<NM>(this.Segment, 13);} }

        /// <summary>
        /// The last PSH position. As everywhere else, the getter returns the cached list on every
        /// read after the first.
        /// </summary>
        public FieldNodeList<NM> NumberOfProductExperienceReportsFiledByDistributor_14{ get {return this._NumberOfProductExperienceReportsFiledByDistributor_14 = this._NumberOfProductExperienceReportsFiledByDistributor_14 ?? new FieldNodeList<NM>(this.Segment, 14);} }
    }
}
