namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of the OM1 segment, which holds the general definition of one test or
    /// observation. Each property builds its field object on first read and stores it, so later
    /// reads return the same instance. Each field object is tied to this segment's Segment and a
    /// one-based field number, and that number must match the HL7 position. A wrong number would
    /// make the property read and write a neighbouring field with no error.
    /// </summary>
    public class OM1 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM1 Segment
        /// </summary>
        public OM1() : base("OM1") { }

        #endregion

		/// <summary>
		/// Field 1 carries the same master-file sequence number as OM2 through OM6. A receiver
		/// pairs those segments with this OM1 by that value, so they must agree.
		/// </summary>
		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM1)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		/// <summary>
		/// This identifier is the test's main code. OM2 to OM6 describe the test through the shared
		/// sequence number, not through this code.
		/// </summary>
		private CWE producerServiceTestObservationId;
		/// <summary>
		/// Returns Producer's Service / Test / Observation ID (Field #02 OM1)
		/// </summary>
		public CWE ProducerSServiceTestObservationID_02 { get => producerServiceTestObservationId ?? (producerServiceTestObservationId = new CWE() { Position = 2, Segment = Segment }); }

		/// <summary>
		/// Repeating fields use FieldNodeList, which takes the segment and field number as
		/// constructor arguments. Single fields instead set them in an object initializer.
		/// Replacing a list with a single type would expose only one value of a field that may
		/// repeat.
		/// </summary>
		private FieldNodeList<ID> permittedDataTypes;
		/// <summary>
		/// Returns Permitted Data Types (Field #03 OM1)
		/// </summary>
		public FieldNodeList<ID> PermittedDataTypes_03 { get => permittedDataTypes ?? (permittedDataTypes = new FieldNodeList<ID>(Segment, 3)); }

		private ID specimenRequired;
		/// <summary>
		/// Returns Specimen Required (Field #04 OM1)
		/// </summary>
		public ID SpecimenRequired_04 { get => specimenRequired ?? (specimenRequired = new ID() { Position = 4, Segment = Segment }); }

		private CWE producerId;
		/// <summary>
		/// Returns Producer's ID (Field #05 OM1)
		/// </summary>
		public CWE ProducerID_05 { get => producerId ?? (producerId = new CWE() { Position = 5, Segment = Segment }); }

		private TX observationDescription;
		/// <summary>
		/// Returns Observation Description (Field #06 OM1)
		/// </summary>
		public TX ObservationDescription_06 { get => observationDescription ?? (observationDescription = new TX() { Position = 6, Segment = Segment }); }

		/// <summary>
		/// Typed as a single CWE, so only one value is reachable here even when the message repeats
		/// the field.
		/// </summary>
		private CWE otherServiceTestObservationIds;
		/// <summary>
		/// Returns Other Service / Test / Observation IDs for the Observation (Field #07 OM1)
		/// </summary>
		public CWE OtherServiceTestObservationIDsForTheObservation_07 { get => otherServiceTestObservationIds ?? (otherServiceTestObservationIds = new CWE() { Position = 7, Segment = Segment }); }

		private FieldNodeList<ST> otherNames;
		/// <summary>
		/// Returns Other Names (Field #08 OM1)
		/// </summary>
		public FieldNodeList<ST> OtherNames_08 { get => otherNames ?? (otherNames = new FieldNodeList<ST>(Segment, 8)); }

		private ST preferredReportName;
		/// <summary>
		/// Returns Preferred Report Name for the Observation (Field #09 OM1)
		/// </summary>
		public ST PreferredReportNameForTheObservation_09 { get => preferredReportName ?? (preferredReportName = new ST() { Position = 9, Segment = Segment }); }

		private ST preferredShortName;
		/// <summary>
		/// Returns Preferred Short Name or Mnemonics for Observation (Field #10 OM1)
		/// </summary>
		public ST PreferredShortNameOrMnemonicForObservation_10 { get => preferredShortName ?? (preferredShortName = new ST() { Position = 10, Segment = Segment }); }

		private ST preferredLongName;
		/// <summary>
		/// Returns Preferred Long Name for the Observation (Field #11 OM1)
		/// </summary>
		public ST PreferredLongNameForTheObservation_11 { get => preferredLongName ?? (preferredLongName = new ST() { Position = 11, Segment = Segment }); }

		private ID orderability;
		/// <summary>
		/// Returns Orderability (Field #12 OM1)
		/// </summary>
		public ID Orderability_12 { get => orderability ?? (orderability = new ID() { Position = 12, Segment = Segment }); }

		/// <summary>
		/// Instruments, methods and departments can each list several entries, so these are lists.
		/// A count of zero means the field is absent or empty.
		/// </summary>
		private FieldNodeList<CWE> instrumentIdentity;
		/// <summary>
		/// Returns Identity of Instrument used to Perform this Study (Field #13 OM1)
		/// </summary>
		public FieldNodeList<CWE> IdentityOfInstrumentUsedToPerformThisStudy_13 { get => instrumentIdentity ?? (instrumentIdentity = new FieldNodeList<CWE>(Segment, 13)); }

		private FieldNodeList<CWE> codedRepresentationOfMethod;
		/// <summary>
		/// Returns Coded Representation of Method (Field #14 OM1)
		/// </summary>
		public FieldNodeList<CWE> CodedRepresentationOfMethod_14 { get => codedRepresentationOfMethod ?? (codedRepresentationOfMethod = new FieldNodeList<CWE>(Segment, 14)); }

		private ID portableDeviceIndicator;
		/// <summary>
		/// Returns Portable Device Indicator (Field #15 OM1)
		/// </summary>
		public ID PortableDeviceIndicator_15 { get => portableDeviceIndicator ?? (portableDeviceIndicator = new ID() { Position = 15, Segment = Segment }); }

		private FieldNodeList<CWE> observationProducingDepartment;
		/// <summary>
		/// Returns Observation Producing Department/Section (Field #16 OM1)
		/// </summary>
		public FieldNodeList<CWE> ObservationProducingDepartmentSection_16 { get => observationProducingDepartment ?? (observationProducingDepartment = new FieldNodeList<CWE>(Segment, 16)); }

		private XTN sectionTelephoneNumber;
		/// <summary>
		/// Returns Telephone Number of Section (Field #17 OM1)
		/// </summary>
		public XTN TelephoneNumberOfSection_17 { get => sectionTelephoneNumber ?? (sectionTelephoneNumber = new XTN() { Position = 17, Segment = Segment }); }

		private IS natureOfServiceTestObservation;
		/// <summary>
		/// Returns Nature of Service/Test/Observation (Field #18 OM1)
		/// </summary>
		public IS NatureOfServiceTestObservation_18 { get => natureOfServiceTestObservation ?? (natureOfServiceTestObservation = new IS() { Position = 18, Segment = Segment }); }

		private CWE reportSubheader;
		/// <summary>
		/// Returns Report Subheader (Field #19 OM1)
		/// </summary>
		public CWE ReportSubheader_19 { get => reportSubheader ?? (reportSubheader = new CWE() { Position = 19, Segment = Segment }); }

		/// <summary>
		/// Kept as ST text rather than NM, so values are compared as strings. For example, "10"
		/// sorts before "9" unless the caller parses them.
		/// </summary>
		private ST reportDisplayOrder;
		/// <summary>
		/// Returns Report Display Order (Field #20 OM1)
		/// </summary>
		public ST ReportDisplayOrder_20 { get => reportDisplayOrder ?? (reportDisplayOrder = new ST() { Position = 20, Segment = Segment }); }

		/// <summary>
		/// Field 21 records when the definition changed, and field 22 records when that change
		/// takes effect. The two can differ, so they must not be swapped.
		/// </summary>
		private DTM definitionChangeTimestamp;
		/// <summary>
		/// Returns Date/Time Stamp for any Change in Definition for the Observation (Field #21 OM1)
		/// </summary>
		public DTM DateTimeStampForAnyChangeInDefinitionForTheObservation_21 { get => definitionChangeTimestamp ?? (definitionChangeTimestamp = new DTM() { Position = 21, Segment = Segment }); }

		private DTM effectiveDateTimeOfChange;
		/// <summary>
		/// Returns Effective Date/Time of Change (Field #22 OM1)
		/// </summary>
		public DTM EffectiveDateTimeOfChange_22 { get => effectiveDateTimeOfChange ?? (effectiveDateTimeOfChange = new DTM() { Position = 22, Segment = Segment }); }

		/// <summary>
		/// Both time fields are plain NM numbers with no unit attached in this segment. The unit
		/// must come from the agreed HL7 meaning.
		/// </summary>
		private NM typicalTurnAroundTime;
		/// <summary>
		/// Returns Typical Turn-around Time (Field #23 OM1)
		/// </summary>
		public NM TypicalTurn_AroundTime_23 { get => typicalTurnAroundTime ?? (typicalTurnAroundTime = new NM() { Position = 23, Segment = Segment }); }

		private NM processingTime;
		/// <summary>
		/// Returns Processing Time (Field #24 OM1)
		/// </summary>
		public NM ProcessingTime_24 { get => processingTime ?? (processingTime = new NM() { Position = 24, Segment = Segment }); }

		/// <summary>
		/// Processing priority repeats and reporting priority does not, which is why one is a list
		/// and the other is a single ID.
		/// </summary>
		private FieldNodeList<ID> processingPriority;
		/// <summary>
		/// Returns Processing Priority (Field #25 OM1)
		/// </summary>
		public FieldNodeList<ID> ProcessingPriority_25 { get => processingPriority ?? (processingPriority = new FieldNodeList<ID>(Segment, 25)); }

		private ID reportingPriority;
		/// <summary>
		/// Returns Reporting Priority (Field #26 OM1)
		/// </summary>
		public ID ReportingPriority_26 { get => reportingPriority ?? (reportingPriority = new ID() { Position = 26, Segment = Segment }); }

		/// <summary>
		/// The outside-site codes and addresses are separate lists. Any pairing between their
		/// entries depends on position and is not enforced here.
		/// </summary>
		private FieldNodeList<CWE> outsideSites;
		/// <summary>
		/// Returns Outside Site(s) Where Observation May be Performed (Field #27 OM1)
		/// </summary>
		public FieldNodeList<CWE> OutsideSiteWhereObservationMayBePerformed_27 { get => outsideSites ?? (outsideSites = new FieldNodeList<CWE>(Segment, 27)); }

		private FieldNodeList<XAD> outsideSiteAddresses;
		/// <summary>
		/// Returns Address of Outside Site(s) (Field #28 OM1)
		/// </summary>
		public FieldNodeList<XAD> AddressOfOutsideSite_28 { get => outsideSiteAddresses ?? (outsideSiteAddresses = new FieldNodeList<XAD>(Segment, 28)); }

		private XTN outsideSitePhoneNumber;
		/// <summary>
		/// Returns Phone Number of Outside Site (Field #29 OM1)
		/// </summary>
		public XTN PhoneNumberOfOutsideSite_29 { get => outsideSitePhoneNumber ?? (outsideSitePhoneNumber = new XTN() { Position = 29, Segment = Segment }); }

		private CWE confidentialityCode;
		/// <summary>
		/// Returns Confidentiality Code (Field #30 OM1)
		/// </summary>
		public CWE ConfidentialityCode_30 { get => confidentialityCode ?? (confidentialityCode = new CWE() { Position = 30, Segment = Segment }); }

		private CWE observationsRequiredToInterpret;
		/// <summary>
		/// Returns Observations Required to Interpret the Observation (Field #31 OM1)
		/// </summary>
		public CWE ObservationsRequiredToInterpretTheObservation_31 { get => observationsRequiredToInterpret ?? (observationsRequiredToInterpret = new CWE() { Position = 31, Segment = Segment }); }

		private TX interpretationOfObservations;
		/// <summary>
		/// Returns Interpretation of Observations (Field #32 OM1)
		/// </summary>
		public TX InterpretationOfObservations_32 { get => interpretationOfObservations ?? (interpretationOfObservations = new TX() { Position = 32, Segment = Segment }); }

		private CWE contraindications;
		/// <summary>
		/// Returns Contraindications to Observations (Field #33 OM1)
		/// </summary>
		public CWE ContraindicationsToObservations_33 { get => contraindications ?? (contraindications = new CWE() { Position = 33, Segment = Segment }); }

		/// <summary>
		/// Field 34 lists the reflex tests, and field 35 holds the free-text rules that trigger
		/// them. Nothing here checks that the two are consistent.
		/// </summary>
		private FieldNodeList<CWE> reflexTests;
		/// <summary>
		/// Returns Reflex Tests/Observations (Field #34 OM1)
		/// </summary>
		public FieldNodeList<CWE> ReflexTestsObservations_34 { get => reflexTests ?? (reflexTests = new FieldNodeList<CWE>(Segment, 34)); }

		private TX reflexTestingRules;
		/// <summary>
		/// Returns Rules that Trigger Reflex Testing (Field #35 OM1)
		/// </summary>
		public TX RulesThatTriggerReflexTesting_35 { get => reflexTestingRules ?? (reflexTestingRules = new TX() { Position = 35, Segment = Segment }); }

		private CWE fixedCannedMessage;
		/// <summary>
		/// Returns Fixed Canned Message (Field #36 OM1)
		/// </summary>
		public CWE FixedCannedMessage_36 { get => fixedCannedMessage ?? (fixedCannedMessage = new CWE() { Position = 36, Segment = Segment }); }

		private TX patientPreparation;
		/// <summary>
		/// Returns Patient Preparation (Field #37 OM1)
		/// </summary>
		public TX PatientPreparation_37 { get => patientPreparation ?? (patientPreparation = new TX() { Position = 37, Segment = Segment }); }

		private CWE procedureMedication;
		/// <summary>
		/// Returns Procedure Medication (Field #38 OM1)
		/// </summary>
		public CWE ProcedureMedication_38 { get => procedureMedication ?? (procedureMedication = new CWE() { Position = 38, Segment = Segment }); }

		private TX affectingFactors;
		/// <summary>
		/// Returns Factors that may Affect the Observation (Field #39 OM1)
		/// </summary>
		public TX FactorsThatMayAffectTheObservation_39 { get => affectingFactors ?? (affectingFactors = new TX() { Position = 39, Segment = Segment }); }

		private FieldNodeList<ST> performanceSchedule;
		/// <summary>
		/// Returns Service/Test/Observation Performance Schedule (Field #40 OM1)
		/// </summary>
		public FieldNodeList<ST> ServiceTestObservationPerformanceSchedule_40 { get => performanceSchedule ?? (performanceSchedule = new FieldNodeList<ST>(Segment, 40)); }

		private TX testMethodsDescription;
		/// <summary>
		/// Returns Description of Test Methods (Field #41 OM1)
		/// </summary>
		public TX DescriptionOfTestMethods_41 { get => testMethodsDescription ?? (testMethodsDescription = new TX() { Position = 41, Segment = Segment }); }

		private CWE kindOfQuantityObserved;
		/// <summary>
		/// Returns Kind of Quantity Observed (Field #42 OM1)
		/// </summary>
		public CWE KindOfQuantityObserved_42 { get => kindOfQuantityObserved ?? (kindOfQuantityObserved = new CWE() { Position = 42, Segment = Segment }); }

		private CWE pointVersusInterval;
		/// <summary>
		/// Returns Point versus Interval (Field #43 OM1)
		/// </summary>
		public CWE PointVersusInterval_43 { get => pointVersusInterval ?? (pointVersusInterval = new CWE() { Position = 43, Segment = Segment }); }

		private TX challengeInformation;
		/// <summary>
		/// Returns Challenge Information (Field #44 OM1)
		/// </summary>
		public TX ChallengeInformation_44 { get => challengeInformation ?? (challengeInformation = new TX() { Position = 44, Segment = Segment }); }

		private CWE relationshipModifier;
		/// <summary>
		/// Returns Relationship Modifier (Field #45 OM1)
		/// </summary>
		public CWE RelationshipModifier_45 { get => relationshipModifier ?? (relationshipModifier = new CWE() { Position = 45, Segment = Segment }); }

		private CWE targetAnatomicSite;
		/// <summary>
		/// Returns Target Anatomic Site of Test (Field #46 OM1)
		/// </summary>
		public CWE TargetAnatomicSiteOfTest_46 { get => targetAnatomicSite ?? (targetAnatomicSite = new CWE() { Position = 46, Segment = Segment }); }

		private CWE imagingModality;
		/// <summary>
		/// Returns Modality of Imaging Measurement (Field #47 OM1)
		/// </summary>
		public CWE ModalityOfImagingMeasurement_47 { get => imagingModality ?? (imagingModality = new CWE() { Position = 47, Segment = Segment }); }
    }
}
