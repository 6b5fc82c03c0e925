/*
 * Exposes the fields of an HL7 v2.5 PV1 segment as typed wrapper objects that are created on
 * demand, one property for each field position from 1 to 52. Each property checks its private
 * backing field. Only when that field is null does it build a wrapper bound to the Segment
 * inherited from BaseSegment and to the field's position, then store it, so every later read
 * returns the same instance. Single-valued fields get FieldIndex and ParentSegment through an
 * object initializer, while repeating fields are FieldNodeList instances built from the segment
 * and the position. Reading a property is therefore the only step that creates a wrapper, and a
 * field that is never read keeps a null backing field.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// HL7 v2.5 Patient Visit
	/// </summary>
	public class PV1 : BaseSegment
	{
		/// <summary>
		/// Backing field for position 1. Like every field below, it starts null and is assigned
		/// once, by its property's ?? expression, on first read. Example: the first read of
		/// SetID_PV1_01 creates an SI with FieldIndex 1 and stores it here; a second read finds it
		/// non-null and returns that same object.
		/// </summary>
		private SI setIdPv1;
		/// <summary>
		/// Position 2. The wrapper keeps the value Segment had when it was created, because
		/// ParentSegment is set only in the initializer and this class never updates it afterwards.
		/// </summary>
		private IS patientClass;
		/// <summary>
		/// Position 3. PL is also used at positions 6, 11, 42 and 43, each with its own backing
		/// field, so the five locations never share a wrapper.
		/// </summary>
		private PL assignedPatientLocation;
		private IS admissionType;
		/// <summary>
		/// Position 5. CX is also used for visitNumber at 19 and alternateVisitId at 50, and the
		/// three are told apart only by the FieldIndex that each property sets.
		/// </summary>
		private CX preadmitNumber;
		private PL priorPatientLocation;
		/// <summary>
		/// Position 7, the first repeating field. Unlike the single wrappers, FieldNodeList
		/// receives the segment and position through its constructor. Example: the first read of
		/// AttendingDoctor_07 runs new FieldNodeList&lt;XCN&gt;(Segment, 7) and caches the list
		/// here.
		/// </summary>
		private FieldNodeList<XCN> attendingDoctor;
		/// <summary>
		/// Positions 8 and 9 follow the same list pattern as 7, and XCN lists also back positions
		/// 17 and 52.
		/// </summary>
		private FieldNodeList<XCN> referringDoctor;
		private FieldNodeList<XCN> consultingDoctor;
		private IS hospitalService;
		private PL temporaryLocation;
		private IS preadmitTestIndicator;
		/// <summary>
		/// Backs Re_AdmissionIndicator_13. The property sets FieldIndex 13 as a literal, so
		/// renaming either the field or the property leaves the position unchanged.
		/// </summary>
		private IS readmissionIndicator;
		private IS admitSource;
		/// <summary>
		/// Position 15 holds IS values as a list, whereas most IS fields here, such as position 14
		/// above, are single wrappers.
		/// </summary>
		private FieldNodeList<IS> ambulatoryStatus;
		private IS vipIndicator;
		private FieldNodeList<XCN> admittingDoctor;
		private IS patientType;
		private CX visitNumber;
		/// <summary>
		/// Position 20 is a repeating FC list, built the same way as the XCN lists.
		/// </summary>
		private FieldNodeList<FC> financialClass;
		private IS chargePriceIndicator;
		private IS courtesyCode;
		private IS creditRating;
		/// <summary>
		/// Positions 24 to 27 are four separate lists, each created and cached on its own, so
		/// reading one of them does not create the others.
		/// </summary>
		private FieldNodeList<IS> contractCode;
		private FieldNodeList<DT> contractEffectiveDate;
		private FieldNodeList<NM> contractAmount;
		private FieldNodeList<NM> contractPeriod;
		private IS interestCode;
		private IS transferToBadDebtCode;
		/// <summary>
		/// Positions 30 and 35 use DT, while the admit and discharge times at 44 and 45 use DTM.
		/// Changing a type here also means changing the matching property's return type and
		/// initializer.
		/// </summary>
		private DT transferToBadDebtDate;
		private IS badDebtAgencyCode;
		/// <summary>
		/// Positions 32 and 33 are single NM values, unlike the NM lists at 26 and 27.
		/// </summary>
		private NM badDebtTransferAmount;
		private NM badDebtRecoveryAmount;
		private IS deleteAccountIndicator;
		private DT deleteAccountDate;
		private IS dischargeDisposition;
		/// <summary>
		/// Position 37, the only DLD field in this class.
		/// </summary>
		private DLD dischargedToLocation;
		/// <summary>
		/// Position 38, the only CWE field in this class.
		/// </summary>
		private CWE dietType;
		private IS servicingFacility;
		private IS bedStatus;
		private IS accountStatus;
		private PL pendingLocation;
		private PL priorTemporaryLocation;
		/// <summary>
		/// Position 44. Together with position 45, these are the only DTM fields.
		/// </summary>
		private DTM admitDateTime;
		private DTM dischargeDateTime;
		/// <summary>
		/// Positions 46 to 49 are single NM wrappers, each cached in its own field like the others.
		/// </summary>
		private NM currentPatientBalance;
		private NM totalCharges;
		private NM totalAdjustments;
		private NM totalPayments;
		private CX alternateVisitId;
		private IS visitIndicator;
		/// <summary>
		/// Position 52, the highest index this class maps, since no property uses a larger
		/// FieldIndex or list position.
		/// </summary>
		private FieldNodeList<XCN> otherHealthcareProvider;

		/// <summary>
		/// Passes the segment ID "PV1" to BaseSegment and creates no field wrappers. Those appear
		/// only when their properties are first read, after construction has finished, so Segment
		/// can be read by then.
		/// </summary>
		public PV1():base("PV1")
		{
		}
		/// <summary>set id - PV1</summary>
		public SI SetID_PV1_01 { get { return setIdPv1 ?? (setIdPv1 = new SI { FieldIndex = 1, ParentSegment = Segment }); } }
		/// <summary>patient class</summary>
		public IS PatientClass_02 { get { return patientClass ?? (patientClass = new IS { FieldIndex = 2, ParentSegment = Segment }); } }
		/// <summary>assigned patient location</summary>
		public PL AssignedPatientLocation_03 { get { return assignedPatientLocation ?? (assignedPatientLocation = new PL { FieldIndex = 3, ParentSegment = Segment }); } }
		/// <summary>admission type</summary>
		public IS AdmissionType_04 { get { return admissionType ?? (admissionType = new IS { FieldIndex = 4, ParentSegment = Segment }); } }
		/// <summary>preadmit number</summary>
		public CX PreadmitNumber_05 { get { return preadmitNumber ?? (preadmitNumber = new CX { FieldIndex = 5, ParentSegment = Segment }); } }
		/// <summary>prior patient location</summary>
		public PL PriorPatientLocation_06 { get { return priorPatientLocation ?? (priorPatientLocation = new PL { FieldIndex = 6, ParentSegment = Segment }); } }
		/// <summary>attending doctor</summary>
		public FieldNodeList<XCN> AttendingDoctor_07 { get { return attendingDoctor ?? (attendingDoctor = new FieldNodeList<XCN>(Segment, 7)); } }
		/// <summary>referring doctor</summary>
		public FieldNodeList<XCN> ReferringDoctor_08 { get { return referringDoctor ?? (referringDoctor = new FieldNodeList<XCN>(Segment, 8)); } }
		/// <summary>consulting doctor</summary>
		public FieldNodeList<XCN> ConsultingDoctor_09 { get { return consultingDoctor ?? (consultingDoctor = new FieldNodeList<XCN>(Segment, 9)); } }
		/// <summary>hospital service</summary>
		public IS HospitalService_10 { get { return hospitalService ?? (hospitalService = new IS { FieldIndex = 10, ParentSegment = Segment }); } }
		/// <summary>temporary location</summary>
		public PL TemporaryLocation_11 { get { return temporaryLocation ?? (temporaryLocation = new PL { FieldIndex = 11, ParentSegment = Segment }); } }
		/// <summary>preadmit test indicator</summary>
		public IS PreadmitTestIndicator_12 { get { return preadmitTestIndicator ?? (preadmitTestIndicator = new IS { FieldIndex = 12, ParentSegment = Segment }); } }
		/// <summary>re-admission indicator</summary>
		public IS Re_AdmissionIndicator_13 { get { return readmissionIndicator ?? (readmissionIndicator = new IS { FieldIndex = 13, ParentSegment = Segment }); } }
		/// <summary>admit source</summary>
		public IS AdmitSource_14 { get { return admitSource ?? (admitSource = new IS { FieldIndex = 14, ParentSegment = Segment }); } }
		/// <summary>ambulatory status</summary>
		public FieldNodeList<IS> AmbulatoryStatus_15 { get { return ambulatoryStatus ?? (ambulatoryStatus = new FieldNodeList<IS>(Segment, 15)); } }
		/// <summary>VIP indicator</summary>
		public IS VIPIndicator_16 { get { return vipIndicator ?? (vipIndicator = new IS { FieldIndex = 16, ParentSegment = Segment }); } }
		/// <summary>admitting doctor</summary>
		public FieldNodeList<XCN> AdmittingDoctor_17 { get { return admittingDoctor ?? (admittingDoctor = new FieldNodeList<XCN>(Segment, 17)); } }
		/// <summary>patient type</summary>
		public IS PatientType_18 { get { return patientType ?? (patientType = new IS { FieldIndex = 18, ParentSegment = Segment }); } }
		/// <summary>visit number</summary>
		public CX VisitNumber_19 { get { return visitNumber ?? (visitNumber = new CX { FieldIndex = 19, ParentSegment = Segment }); } }
		/// <summary>financial class</summary>
		public FieldNodeList<FC> FinancialClass_20 { get { return financialClass ?? (financialClass = new FieldNodeList<FC>(Segment, 20)); } }
		/// <summary>charge price indicator</summary>
		public IS ChargePriceIndicator_21 { get { return chargePriceIndicator ?? (chargePriceIndicator = new IS { FieldIndex = 21, ParentSegment = Segment }); } }
		/// <summary>courtesy code</summary>
		public IS CourtesyCode_22 { get { return courtesyCode ?? (courtesyCode = new IS { FieldIndex = 22, ParentSegment = Segment }); } }
		/// <summary>credit rating</summary>
		public IS CreditRating_23 { get { return creditRating ?? (creditRating = new IS { FieldIndex = 23, ParentSegment = Segment }); } }
		/// <summary>contract code</summary>
		public FieldNodeList<IS> ContractCode_24 { get { return contractCode ?? (contractCode = new FieldNodeList<IS>(Segment, 24)); } }
		/// <summary>contract effective date</summary>
		public FieldNodeList<DT> ContractEffectiveDate_25 { get { return contractEffectiveDate ?? (contractEffectiveDate = new FieldNodeList<DT>(Segment, 25)); } }
		/// <summary>contract amount</summary>
		public FieldNodeList<NM> ContractAmount_26 { get { return contractAmount ?? (contractAmount = new FieldNodeList<NM>(Segment, 26)); } }
		/// <summary>contract period</summary>
		public FieldNodeList<NM> ContractPeriod_27 { get { return contractPeriod ?? (contractPeriod = new FieldNodeList<NM>(Segment, 27)); } }
		/// <summary>interest code</summary>
		public IS InterestCode_28 { get { return interestCode ?? (interestCode = new IS { FieldIndex = 28, ParentSegment = Segment }); } }
		/// <summary>transfer to bad debt code</summary>
		public IS TransferToBadDebtCode_29 { get { return transferToBadDebtCode ?? (transferToBadDebtCode = new IS { FieldIndex = 29, ParentSegment = Segment }); } }
		/// <summary>transfer to bad debt date</summary>
		public DT TransferToBadDebtDate_30 { get { return transferToBadDebtDate ?? (transferToBadDebtDate = new DT { FieldIndex = 30, ParentSegment = Segment }); } }
		/// <summary>bad debt agency code</summary>
		public IS BadDebtAgencyCode_31 { get { return badDebtAgencyCode ?? (badDebtAgencyCode = new IS { FieldIndex = 31, ParentSegment = Segment }); } }
		/// <summary>bad debt transfer amount</summary>
		public NM BadDebtTransferAmount_32 { get { return badDebtTransferAmount ?? (badDebtTransferAmount = new NM { FieldIndex = 32, ParentSegment = Segment }); } }
		/// <summary>bad debt recovery amount</summary>
		public NM BadDebtRecoveryAmount_33 { get { return badDebtRecoveryAmount ?? (badDebtRecoveryAmount = new NM { FieldIndex = 33, ParentSegment = Segment }); } }
		/// <summary>delete account indicator</summary>
		public IS DeleteAccountIndicator_34 { get { return deleteAccountIndicator ?? (deleteAccountIndicator = new IS { FieldIndex = 34, ParentSegment = Segment }); } }
		/// <summary>delete account date</summary>
		public DT DeleteAccountDate_35 { get { return deleteAccountDate ?? (deleteAccountDate = new DT { FieldIndex = 35, ParentSegment = Segment }); } }
		/// <summary>discharge disposition</summary>
		public IS DischargeDisposition_36 { get { return dischargeDisposition ?? (dischargeDisposition = new IS { FieldIndex = 36, ParentSegment = Segment }); } }
		/// <summary>discharged to location</summary>
		public DLD DischargedToLocation_37 { get { return dischargedToLocation ?? (dischargedToLocation = new DLD { FieldIndex = 37, ParentSegment = Segment }); } }
		/// <summary>diet type</summary>
		public CWE DietType_38 { get { return dietType ?? (dietType = new CWE { FieldIndex = 38, ParentSegment = Segment }); } }
		/// <summary>servicing facility</summary>
		public IS ServicingFacility_39 { get { return servicingFacility ?? (servicingFacility = new IS { FieldIndex = 39, ParentSegment = Segment }); } }
		/// <summary>bed status</summary>
		public IS BedStatus_40 { get { return bedStatus ?? (bedStatus = new IS { FieldIndex = 40, ParentSegment = Segment }); } }
		/// <summary>account status</summary>
		public IS AccountStatus_41 { get { return accountStatus ?? (accountStatus = new IS { FieldIndex = 41, ParentSegment = Segment }); } }
		/// <summary>pending location</summary>
		public PL PendingLocation_42 { get { return pendingLocation ?? (pendingLocation = new PL { FieldIndex = 42, ParentSegment = Segment }); } }
		/// <summary>prior temporary location</summary>
		public PL PriorTemporaryLocation_43 { get { return priorTemporaryLocation ?? (priorTemporaryLocation = new PL { FieldIndex = 43, ParentSegment = Segment }); } }
		/// <summary>admit date/time</summary>
		public DTM AdmitDateTime_44 { get { return admitDateTime ?? (admitDateTime = new DTM { FieldIndex = 44, ParentSegment = Segment }); } }
		/// <summary>discharge date/time</summary>
		public DTM DischargeDateTime_45 { get { return dischargeDateTime ?? (dischargeDateTime = new DTM { FieldIndex = 45, ParentSegment = Segment }); } }
		/// <summary>current patient balance</summary>
		public NM CurrentPatientBalance_46 { get { return currentPatientBalance ?? (currentPatientBalance = new NM { FieldIndex = 46, ParentSegment = Segment }); } }
		/// <summary>total charges</summary>
		public NM TotalCharges_47 { get { return totalCharges ?? (totalCharges = new NM { FieldIndex = 47, ParentSegment = Segment }); } }
		/// <summary>total adjustments</summary>
		public NM TotalAdjustments_48 { get { return totalAdjustments ?? (totalAdjustments = new NM { FieldIndex = 48, ParentSegment = Segment }); } }
		/// <summary>total payments</summary>
		public NM TotalPayments_49 { get { return totalPayments ?? (totalPayments = new NM { FieldIndex = 49, ParentSegment = Segment }); } }
		/// <summary>alternate visit ID</summary>
		public CX AlternateVisitID_50 { get { return alternateVisitId ?? (alternateVisitId = new CX { FieldIndex = 50, ParentSegment = Segment }); } }
		/// <summary>visit indicator</summary>
		public IS VisitIndicator_51 { get { return visitIndicator ?? (visitIndicator = new IS { FieldIndex = 51, ParentSegment = Segment }); } }
		/// <summary>other healthcare provider</summary>
		public FieldNodeList<XCN> OtherHealthcareProvider_52 { get { return otherHealthcareProvider ?? (otherHealthcareProvider = new FieldNodeList<XCN>(Segment, 52)); } }
	}
}
