/*
 * Represents the PV2 segment as fifty field objects, numbered 1 to 50 to match each getter's
 * suffix. Each public getter checks its private backing field. On the first read it builds the
 * object with its position as Sequence and the inherited Segment value, stores it, and returns it.
 * Later reads return that same stored instance. Eight repeating positions (5, 7, 13, 23, 39, 41,
 * 45 and 49) are FieldNodeList instances built from Segment and the position number. Every other
 * position is a single typed object. A field that is never read is never created by this class.
 */
using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:PV2: Patient Visit - Additional Info
	public class PV2 : BaseSegment
	{
		/// <summary>
		/// Backing fields, one per position 1 through 50 in declaration order. Each stays null
		/// until its public getter is first read. No code in this class clears or replaces one
		/// afterwards, so a getter returns the same instance for the life of the PV2.
		/// </summary>
		private PL priorPendingLocation;
		/// <summary>
		/// Positions 2, 3 and 4 share the CWE type but are separate objects. Reading
		/// AccommodationCode_02 builds only a CWE with Sequence 2 and leaves admitReason and
		/// transferReason null until their own getters run.
		/// </summary>
		private CWE accommodationCode;
		/// <summary>
		/// Example: the first read of AdmitReason_03 finds this null. It builds a CWE with Sequence
		/// 3 and the current Segment, stores it here and returns it. A second read finds it
		/// non-null and returns that same CWE without building another.
		/// </summary>
		private CWE admitReason;
		private CWE transferReason;
		/// <summary>
		/// Position 5 repeats, so it is stored as a FieldNodeList&lt;ST&gt; built with (Segment,
		/// 5). It is not a single ST with Sequence and Segment set through an object initializer,
		/// though the summary still names the element type ST.
		/// </summary>
		private FieldNodeList<ST> patientValuables;
		/// <summary>
		/// Position 6 is a single ST even though position 5 before it is a list of ST. Changing
		/// either declared type changes what callers receive from the matching getter.
		/// </summary>
		private ST patientValuablesLocation;
		/// <summary>
		/// Repeating position 7, created as FieldNodeList&lt;IS&gt;(Segment, 7) on first read.
		/// </summary>
		private FieldNodeList<IS> visitUserCode;
		/// <summary>
		/// Positions 8 and 9 are both DTM. The Sequence value each getter sets (8 or 9) ties the
		/// object to its position, so a copied getter line needs both its backing field and its
		/// number edited.
		/// </summary>
		private DTM expectedAdmitDateTime;
		private DTM expectedDischargeDateTime;
		/// <summary>
		/// Positions 10, 11 and 20 are NM. Positions 10 and 11 sit together with near-identical
		/// names, so each getter's Sequence must stay matched to the numeral in its property name.
		/// </summary>
		private NM estimatedLengthOfInpatientStay;
		private NM actualLengthOfInpatientStay;
		private ST visitDescription;
		/// <summary>
		/// Repeating position 13, created as FieldNodeList&lt;XCN&gt;(Segment, 13).
		/// </summary>
		private FieldNodeList<XCN> referralSourceCode;
		/// <summary>
		/// Positions 14, 17, 26, 28, 29, 46 and 50 are single DT fields spread through the segment.
		/// Their getters differ only in backing field and Sequence value.
		/// </summary>
		private DT previousServiceDate;
		/// <summary>
		/// Positions 15, 19, 22, 32 and 34 through 37 are single ID fields. Positions 16, 18, 21,
		/// 24, 25, 27, 31, 43 and 44 are single IS fields. All are built the same way, with their
		/// own position as Sequence.
		/// </summary>
		private ID employmentIllnessRelatedIndicator;
		private IS purgeStatusCode;
		private DT purgeStatusDate;
		private IS specialProgramCode;
		private ID retentionIndicator;
		/// <summary>
		/// Read through ExpectedNumberOfInsurancePlans_20, which sets Sequence 20. The assignment
		/// inside the ?? expression stores the new NM before it is returned, which is what lets the
		/// second read find it cached.
		/// </summary>
		private NM expectedNumberOfInsurancePlans;
		private IS visitPublicityCode;
		private ID visitProtectionIndicator;
		/// <summary>
		/// Repeating position 23, created once as FieldNodeList&lt;XON&gt;(Segment, 23) and reused
		/// like the other list-backed positions.
		/// </summary>
		private FieldNodeList<XON> clinicOrganizationName;
		private IS patientStatusCode;
		private IS visitPriorityCode;
		private DT previousTreatmentDate;
		private IS expectedDischargeDisposition;
		private DT signatureOnFileDate;
		private DT firstSimilarIllnessDate;
		/// <summary>
		/// Position 30 is a single CWE. The other single CWE positions are 2, 3, 4, 38, 40 and 42.
		/// </summary>
		private CWE patientChargeAdjustmentCode;
		private IS recurringServiceCode;
		private ID billingMediaCode;
		private DTM expectedSurgeryDateAndTime;
		private ID militaryPartnershipCode;
		/// <summary>
		/// Backs MilitaryNon_AvailabilityCode_35. The hyphen shown in the summary becomes an
		/// underscore in the property name, while the field drops it entirely, so a search for one
		/// spelling will not find the others.
		/// </summary>
		private ID militaryNonAvailabilityCode;
		private ID newbornBabyIndicator;
		private ID babyDetainedIndicator;
		private CWE modeOfArrivalCode;
		/// <summary>
		/// Positions 39 and 41 repeat as FieldNodeList&lt;CWE&gt;, but position 40 between them is
		/// a lone CWE with Sequence 40.
		/// </summary>
		private FieldNodeList<CWE> recreationalDrugUseCode;
		private CWE admissionLevelOfCareCode;
		private FieldNodeList<CWE> precautionCode;
		private CWE patientConditionCode;
		private IS livingWillCode;
		private IS organDonorCode;
		/// <summary>
		/// Repeating position 45, created as FieldNodeList&lt;CWE&gt;(Segment, 45).
		/// </summary>
		private FieldNodeList<CWE> advanceDirectiveCode;
		private DT patientStatusEffectiveDate;
		/// <summary>
		/// Backs ExpectedLOAReturnDateTime_47. The property keeps LOA in capitals, while this field
		/// spells it Loa.
		/// </summary>
		private DTM expectedLoaReturnDateTime;
		/// <summary>
		/// Backs ExpectedPre_AdmissionTestingDateTime_48, another name where the summary's hyphen
		/// became an underscore in the property.
		/// </summary>
		private DTM expectedPreAdmissionTestingDateTime;
		/// <summary>
		/// Repeating position 49, created as FieldNodeList&lt;IS&gt;(Segment, 49). It is the last
		/// of the eight list-backed positions.
		/// </summary>
		private FieldNodeList<IS> notifyClergyCode;
		/// <summary>
		/// Highest position, 50. A further position would follow the same pattern with Sequence 51,
		/// its own backing field and its own getter.
		/// </summary>
		private DT advanceDirectiveLastVerifiedDate;
	
		/// <summary>
		/// Passes the segment name to BaseSegment and creates no field objects, so a new PV2 holds
		/// all fifty backing fields as null until their getters are read.
		/// </summary>
		public PV2() : base("PV2") {}
	
		/// <summary>
		/// PriorPendingLocation (PL) 01
		/// </summary>
		public PL PriorPendingLocation_01 { get { return priorPendingLocation ?? (priorPendingLocation = new PL() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// AccommodationCode (CWE) 02
		/// </summary>
		public CWE AccommodationCode_02 { get { return accommodationCode ?? (accommodationCode = new CWE() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// AdmitReason (CWE) 03
		/// </summary>
		public CWE AdmitReason_03 { get { return admitReason ?? (admitReason = new CWE() { Sequence = 3, Segment = Segment }); } }

		/// <summary>
		/// TransferReason (CWE) 04
		/// </summary>
		public CWE TransferReason_04 { get { return transferReason ?? (transferReason = new CWE() { Sequence = 4, Segment = Segment }); } }

		/// <summary>
		/// PatientValuables (ST) 05
		/// </summary>
		public FieldNodeList<ST> PatientValuables_05 { get { return patientValuables ?? (patientValuables = new FieldNodeList<ST>(Segment, 5)); } }

		/// <summary>
		/// PatientValuablesLocation (ST) 06
		/// </summary>
		public ST PatientValuablesLocation_06 { get { return patientValuablesLocation ?? (patientValuablesLocation = new ST() { Sequence = 6, Segment = Segment }); } }

		/// <summary>
		/// VisitUserCode (IS) 07
		/// </summary>
		public FieldNodeList<IS> VisitUserCode_07 { get { return visitUserCode ?? (visitUserCode = new FieldNodeList<IS>(Segment, 7)); } }

		/// <summary>
		/// ExpectedAdmitDateTime (DTM) 08
		/// </summary>
		public DTM ExpectedAdmitDateTime_08 { get { return expectedAdmitDateTime ?? (expectedAdmitDateTime = new DTM() { Sequence = 8, Segment = Segment }); } }

		/// <summary>
		/// ExpectedDischargeDateTime (DTM) 09
		/// </summary>
		public DTM ExpectedDischargeDateTime_09 { get { return expectedDischargeDateTime ?? (expectedDischargeDateTime = new DTM() { Sequence = 9, Segment = Segment }); } }

		/// <summary>
		/// EstimatedLengthOfInpatientStay (NM) 10
		/// </summary>
		public NM EstimatedLengthOfInpatientStay_10 { get { return estimatedLengthOfInpatientStay ?? (estimatedLengthOfInpatientStay = new NM() { Sequence = 10, Segment = Segment }); } }

		/// <summary>
		/// ActualLengthOfInpatientStay (NM) 11
		/// </summary>
		public NM ActualLengthOfInpatientStay_11 { get { return actualLengthOfInpatientStay ?? (actualLengthOfInpatientStay = new NM() { Sequence = 11, Segment = Segment }); } }

		/// <summary>
		/// VisitDescription (ST) 12
		/// </summary>
		public ST VisitDescription_12 { get { return visitDescription ?? (visitDescription = new ST() { Sequence = 12, Segment = Segment }); } }

		/// <summary>
		/// ReferralSourceCode (XCN) 13
		/// </summary>
		public FieldNodeList<XCN> ReferralSourceCode_13 { get { return referralSourceCode ?? (referralSourceCode = new FieldNodeList<XCN>(Segment, 13)); } }

		/// <summary>
		/// PreviousServiceDate (DT) 14
		/// </summary>
		public DT PreviousServiceDate_14 { get { return previousServiceDate ?? (previousServiceDate = new DT() { Sequence = 14, Segment = Segment }); } }

		/// <summary>
		/// EmploymentIllnessRelatedIndicator (ID) 15
		/// </summary>
		public ID EmploymentIllnessRelatedIndicator_15 { get { return employmentIllnessRelatedIndicator ?? (employmentIllnessRelatedIndicator = new ID() { Sequence = 15, Segment = Segment }); } }

		/// <summary>
		/// PurgeStatusCode (IS) 16
		/// </summary>
		public IS PurgeStatusCode_16 { get { return purgeStatusCode ?? (purgeStatusCode = new IS() { Sequence = 16, Segment = Segment }); } }

		/// <summary>
		/// PurgeStatusDate (DT) 17
		/// </summary>
		public DT PurgeStatusDate_17 { get { return purgeStatusDate ?? (purgeStatusDate = new DT() { Sequence = 17, Segment = Segment }); } }

		/// <summary>
		/// SpecialProgramCode (IS) 18
		/// </summary>
		public IS SpecialProgramCode_18 { get { return specialProgramCode ?? (specialProgramCode = new IS() { Sequence = 18, Segment = Segment }); } }

		/// <summary>
		/// RetentionIndicator (ID) 19
		/// </summary>
		public ID RetentionIndicator_19 { get { return retentionIndicator ?? (retentionIndicator = new ID() { Sequence = 19, Segment = Segment }); } }

		/// <summary>
		/// ExpectedNumberOfInsurancePlans (NM) 20
		/// </summary>
		public NM ExpectedNumberOfInsurancePlans_20 { get { return expectedNumberOfInsurancePlans ?? (expectedNumberOfInsurancePlans = new NM() { Sequence = 20, Segment = Segment }); } }

		/// <summary>
		/// VisitPublicityCode (IS) 21
		/// </summary>
		public IS VisitPublicityCode_21 { get { return visitPublicityCode ?? (visitPublicityCode = new IS() { Sequence = 21, Segment = Segment }); } }

		/// <summary>
		/// VisitProtectionIndicator (ID) 22
		/// </summary>
		public ID VisitProtectionIndicator_22 { get { return visitProtectionIndicator ?? (visitProtectionIndicator = new ID() { Sequence = 22, Segment = Segment }); } }

		/// <summary>
		/// ClinicOrganizationName (XON) 23
		/// </summary>
		public FieldNodeList<XON> ClinicOrganizationName_23 { get { return clinicOrganizationName ?? (clinicOrganizationName = new FieldNodeList<XON>(Segment, 23)); } }

		/// <summary>
		/// PatientStatusCode (IS) 24
		/// </summary>
		public IS PatientStatusCode_24 { get { return patientStatusCode ?? (patientStatusCode = new IS() { Sequence = 24, Segment = Segment }); } }

		/// <summary>
		/// VisitPriorityCode (IS) 25
		/// </summary>
		public IS VisitPriorityCode_25 { get { return visitPriorityCode ?? (visitPriorityCode = new IS() { Sequence = 25, Segment = Segment }); } }

		/// <summary>
		/// PreviousTreatmentDate (DT) 26
		/// </summary>
		public DT PreviousTreatmentDate_26 { get { return previousTreatmentDate ?? (previousTreatmentDate = new DT() { Sequence = 26, Segment = Segment }); } }

		/// <summary>
		/// ExpectedDischargeDisposition (IS) 27
		/// </summary>
		public IS ExpectedDischargeDisposition_27 { get { return expectedDischargeDisposition ?? (expectedDischargeDisposition = new IS() { Sequence = 27, Segment = Segment }); } }

		/// <summary>
		/// SignatureOnFileDate (DT) 28
		/// </summary>
		public DT SignatureOnFileDate_28 { get { return signatureOnFileDate ?? (signatureOnFileDate = new DT() { Sequence = 28, Segment = Segment }); } }

		/// <summary>
		/// FirstSimilarIllnessDate (DT) 29
		/// </summary>
		public DT FirstSimilarIllnessDate_29 { get { return firstSimilarIllnessDate ?? (firstSimilarIllnessDate = new DT() { Sequence = 29, Segment = Segment }); } }

		/// <summary>
		/// PatientChargeAdjustmentCode (CWE) 30
		/// </summary>
		public CWE PatientChargeAdjustmentCode_30 { get { return patientChargeAdjustmentCode ?? (patientChargeAdjustmentCode = new CWE() { Sequence = 30, Segment = Segment }); } }

		/// <summary>
		/// RecurringServiceCode (IS) 31
		/// </summary>
		public IS RecurringServiceCode_31 { get { return recurringServiceCode ?? (recurringServiceCode = new IS() { Sequence = 31, Segment = Segment }); } }

		/// <summary>
		/// BillingMediaCode (ID) 32
		/// </summary>
		public ID BillingMediaCode_32 { get { return billingMediaCode ?? (billingMediaCode = new ID() { Sequence = 32, Segment = Segment }); } }

		/// <summary>
		/// ExpectedSurgeryDateAndTime (DTM) 33
		/// </summary>
		public DTM ExpectedSurgeryDateAndTime_33 { get { return expectedSurgeryDateAndTime ?? (expectedSurgeryDateAndTime = new DTM() { Sequence = 33, Segment = Segment }); } }

		/// <summary>
		/// MilitaryPartnershipCode (ID) 34
		/// </summary>
		public ID MilitaryPartnershipCode_34 { get { return militaryPartnershipCode ?? (militaryPartnershipCode = new ID() { Sequence = 34, Segment = Segment }); } }

		/// <summary>
		/// MilitaryNon-AvailabilityCode (ID) 35
		/// </summary>
		public ID MilitaryNon_AvailabilityCode_35 { get { return militaryNonAvailabilityCode ?? (militaryNonAvailabilityCode = new ID() { Sequence = 35, Segment = Segment }); } }

		/// <summary>
		/// NewbornBabyIndicator (ID) 36
		/// </summary>
		public ID NewbornBabyIndicator_36 { get { return newbornBabyIndicator ?? (newbornBabyIndicator = new ID() { Sequence = 36, Segment = Segment }); } }

		/// <summary>
		/// BabyDetainedIndicator (ID) 37
		/// </summary>
		public ID BabyDetainedIndicator_37 { get { return babyDetainedIndicator ?? (babyDetainedIndicator = new ID() { Sequence = 37, Segment = Segment }); } }

		/// <summary>
		/// ModeOfArrivalCode (CWE) 38
		/// </summary>
		public CWE ModeOfArrivalCode_38 { get { return modeOfArrivalCode ?? (modeOfArrivalCode = new CWE() { Sequence = 38, Segment = Segment }); } }

		/// <summary>
		/// RecreationalDrugUseCode (CWE) 39
		/// </summary>
		public FieldNodeList<CWE> RecreationalDrugUseCode_39 { get { return recreationalDrugUseCode ?? (recreationalDrugUseCode = new FieldNodeList<CWE>(Segment, 39)); } }

		/// <summary>
		/// AdmissionLevelOfCareCode (CWE) 40
		/// </summary>
		public CWE AdmissionLevelOfCareCode_40 { get { return admissionLevelOfCareCode ?? (admissionLevelOfCareCode = new CWE() { Sequence = 40, Segment = Segment }); } }

		/// <summary>
		/// PrecautionCode (CWE) 41
		/// </summary>
		public FieldNodeList<CWE> PrecautionCode_41 { get { return precautionCode ?? (precautionCode = new FieldNodeList<CWE>(Segment, 41)); } }

		/// <summary>
		/// PatientConditionCode (CWE) 42
		/// </summary>
		public CWE PatientConditionCode_42 { get { return patientConditionCode ?? (patientConditionCode = new CWE() { Sequence = 42, Segment = Segment }); } }

		/// <summary>
		/// LivingWillCode (IS) 43
		/// </summary>
		public IS LivingWillCode_43 { get { return livingWillCode ?? (livingWillCode = new IS() { Sequence = 43, Segment = Segment }); } }

		/// <summary>
		/// OrganDonorCode (IS) 44
		/// </summary>
		public IS OrganDonorCode_44 { get { return organDonorCode ?? (organDonorCode = new IS() { Sequence = 44, Segment = Segment }); } }

		/// <summary>
		/// AdvanceDirectiveCode (CWE) 45
		/// </summary>
		public FieldNodeList<CWE> AdvanceDirectiveCode_45 { get { return advanceDirectiveCode ?? (advanceDirectiveCode = new FieldNodeList<CWE>(Segment, 45)); } }

		/// <summary>
		/// PatientStatusEffectiveDate (DT) 46
		/// </summary>
		public DT PatientStatusEffectiveDate_46 { get { return patientStatusEffectiveDate ?? (patientStatusEffectiveDate = new DT() { Sequence = 46, Segment = Segment }); } }

		/// <summary>
		/// ExpectedLOAReturnDateTime (DTM) 47
		/// </summary>
		public DTM ExpectedLOAReturnDateTime_47 { get { return expectedLoaReturnDateTime ?? (expectedLoaReturnDateTime = new DTM() { Sequence = 47, Segment = Segment }); } }

		/// <summary>
		/// ExpectedPre-AdmissionTestingDateTime (DTM) 48
		/// </summary>
		public DTM ExpectedPre_AdmissionTestingDateTime_48 { get { return expectedPreAdmissionTestingDateTime ?? (expectedPreAdmissionTestingDateTime = new DTM() { Sequence = 48, Segment = Segment }); } }

		/// <summary>
		/// NotifyClergyCode (IS) 49
		/// </summary>
		public FieldNodeList<IS> NotifyClergyCode_49 { get { return notifyClergyCode ?? (notifyClergyCode = new FieldNodeList<IS>(Segment, 49)); } }

		/// <summary>
		/// AdvanceDirectiveLastVerifiedDate (DT) 50
		/// </summary>
		public DT AdvanceDirectiveLastVerifiedDate_50 { get { return advanceDirectiveLastVerifiedDate ?? (advanceDirectiveLastVerifiedDate = new DT() { Sequence = 50, Segment = Segment }); } }
	}
	
}
