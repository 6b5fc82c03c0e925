using System;
using System.Linq;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// TQ1 - Timing/Quantity
	/// This segment is used to communicate information about medication administration or dietary supplement administration. When used in connection with 7.3.1.3, it can specify completely the administration instructions for foods, medications, and infusions in a health care application.
	/// </summary>
	public class TQ1:BaseSegment
	{
		/// <summary>
		/// Each backing field stays null until its property is first read. Nothing else in this
		/// class assigns them, so a null here means the field has not been read yet, not that the
		/// field is empty.
		/// </summary>
		private SI _SetIDTQ1 = null;
		private CQ _Quantity = null;
		private FieldNodeList<RPT> _RepeatPattern = null;
		private FieldNodeList<TM> _ExplicitTime = null;
		private FieldNodeList<CQ> _RelativeTimeAndUnits = null;
		private CQ _ServiceDuration = null;
		private DTM _StartDateTime = null;
		private DTM _EndDateTime = null;
		private FieldNodeList<CWE> _Priority = null;
		private TX _ConditionText = null;
		private TX _TextInstruction = null;
		private ID _Conjunction = null;
		private CQ _OccurrenceDuration = null;
		private NM _TotalOccurrences = null;
		/// <summary>
		/// The string passed to the base constructor is the segment ID. Each property below adds
		/// the field position from its own name suffix, so a renamed or moved accessor must keep
		/// that number in step.
		/// </summary>
		public TQ1() : base("TQ1")
		{
		}
		/// <summary>
		/// Set ID - TQ1
		/// components: <seealso cref="SI"/>
		/// </summary>
		public SI SetID_TQ1_01
		{
			get
			{
				if (this._SetIDTQ1 != null) return this._SetIDTQ1;
				// The wrapper takes the Segment value that exists at first access and is cached
				// after that. If Segment is replaced later, this accessor still returns the
				// wrapper bound to the earlier value.
				this._SetIDTQ1 = new SI { FieldIndex = 1, Segment = Segment };
				return this._SetIDTQ1;
			}
		}
		/// <summary>
		/// Quantity
		/// is a composite consisting of a quantity and a units component where the default units of measure is "episode"
		/// </summary>
		public CQ Quantity_02
		{
			get
			{
				if (this._Quantity != null) return this._Quantity;
				// Quantity (field 2) and the two duration fields (6 and 13) share the CQ wrapper
				// type but point at different positions. Copying one of these lines without
				// changing FieldIndex would make two properties read the same field.
				this._Quantity = new CQ { FieldIndex = 2, Segment = Segment };
				return this._Quantity;
			}
		}
		/// <summary>
		/// Repeat Pattern -  Repeatable
		/// components: <seealso cref="RPT"/>
		/// </summary>
		public FieldNodeList<RPT> RepeatPattern_03
		{
			get
			{ 
				// Repeatable fields are built as a FieldNodeList from the segment and the field
				// position, not with FieldIndex. The two constructor arguments are in the order
				// (segment, position).
				FieldNodeList<RPT> getValue = this._RepeatPattern == null ? new FieldNodeList<RPT>(Segment,3) : this._RepeatPattern;
				// The cache field is assigned on every read, but after the first read it only gets
				// back the same instance. Every call therefore returns one shared list.
				this._RepeatPattern = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Explicit Time - Repeatable
		/// components: <seealso cref="TM"/>
		/// </summary>
		public FieldNodeList<TM> ExplicitTime_04
		{
			get
			{ 
				// ExplicitTime is a list of TM values, while Start and End (fields 7 and 8) are
				// single DTM wrappers. Keep the single and repeating forms distinct when editing.
				FieldNodeList<TM> getValue = this._ExplicitTime == null ? new FieldNodeList<TM>(Segment,4) : this._ExplicitTime;
				this._ExplicitTime = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Relative Time and Units - Repeatable
		/// components: <seealso cref="CQ"/>
		/// </summary>
		public FieldNodeList<CQ> RelativeTimeAndUnits_05
		{
			get
			{ 
				FieldNodeList<CQ> getValue = this._RelativeTimeAndUnits == null ? new FieldNodeList<CQ>(Segment,5) : this._RelativeTimeAndUnits;
				this._RelativeTimeAndUnits = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Service Duration
		/// is a composite consisting of a quantity and units of a duration of this Tquantity for which there is a service , medication, or order.This duration of time, for orders or services whose days of performance is different from the dates specified in TQ7, continues for as many hours as specified by Service Duration. This field is also used to specify the duration of service for infusions.
		/// </summary>
		public CQ ServiceDuration_06
		{
			get
			{
				if (this._ServiceDuration != null) return this._ServiceDuration;
				this._ServiceDuration = new CQ { FieldIndex = 6, Segment = Segment };
				return this._ServiceDuration;
			}
		}
		/// <summary>
		/// Start Date/Time
		/// is the earliest date/time for which the service is valid.
		/// </summary>
		public DTM StartDateTime_07
		{
			get
			{
				if (this._StartDateTime != null) return this._StartDateTime;
				// StartDateTime_07 and EndDateTime_08 are separate wrappers at positions 7 and 8.
				// Nothing here checks that the start comes before the end.
				this._StartDateTime = new DTM { FieldIndex = 7, Segment = Segment };
				return this._StartDateTime;
			}
		}
		/// <summary>
		/// End Date/Time
		/// is the latest date/time for which the service is valid.
		/// </summary>
		public DTM EndDateTime_08
		{
			get
			{
				if (this._EndDateTime != null) return this._EndDateTime;
				this._EndDateTime = new DTM { FieldIndex = 8, Segment = Segment };
				return this._EndDateTime;
			}
		}
		/// <summary>
		/// Priority - Repeatable
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public FieldNodeList<CWE> Priority_09
		{
			get
			{ 
				// Priority repeats (a CWE list at position 9), unlike the single ID Conjunction at
				// position 12.
				FieldNodeList<CWE> getValue = this._Priority == null ? new FieldNodeList<CWE>(Segment,9) : this._Priority;
				this._Priority = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Condition Text
		/// components: <seealso cref="TX"/>
		/// </summary>
		public TX ConditionText_10
		{
			get
			{
				if (this._ConditionText != null) return this._ConditionText;
				this._ConditionText = new TX { FieldIndex = 10, Segment = Segment };
				return this._ConditionText;
			}
		}
		/// <summary>
		/// Text Instruction
		/// components: <seealso cref="TX"/>
		/// </summary>
		public TX TextInstruction_11
		{
			get
			{
				if (this._TextInstruction != null) return this._TextInstruction;
				this._TextInstruction = new TX { FieldIndex = 11, Segment = Segment };
				return this._TextInstruction;
			}
		}
		/// <summary>
		/// Conjunction
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID Conjunction_12
		{
			get
			{
				if (this._Conjunction != null) return this._Conjunction;
				this._Conjunction = new ID { FieldIndex = 12, Segment = Segment };
				return this._Conjunction;
			}
		}
		/// <summary>
		/// Occurrence Duration
		/// is a composite consisting of a quantity and the units of duration of this TQuantity that will be applied for each occurrence of the medication administration that is implied by the TQuantity and its repeat cycle pattern. An example is "for each dose, have the patient use e.g. Azmacort Inhaler for 5 days".
		/// </summary>
		public CQ OccurrenceDuration_13
		{
			get
			{
				if (this._OccurrenceDuration != null) return this._OccurrenceDuration;
				this._OccurrenceDuration = new CQ { FieldIndex = 13, Segment = Segment };
				return this._OccurrenceDuration;
			}
		}
		/// <summary>
		/// Total Occurrences
		/// is the total number of occurrences of this medication, dietary supplement, order, or service.
		/// </summary>
		public NM TotalOccurrences_14
		{
			get
			{
				if (this._TotalOccurrences != null) return this._TotalOccurrences;
				// TotalOccurrences is an NM wrapper at position 14, the last field this class
				// exposes.
				this._TotalOccurrences = new NM { FieldIndex = 14, Segment = Segment };
				return this._TotalOccurrences;
			}
		}
	}
	/// <summary>
	/// TQ2 - Timing/Quantity Relationship
	/// </summary>
	public class TQ2:BaseSegment
	{
		/// <summary>
		/// Same lazy pattern as TQ1: a null backing field means the property has not been read on
		/// this instance yet.
		/// </summary>
		private SI _SetIDTQ2 = null;
		private ID _SequenceResultsFlag = null;
		private FieldNodeList<EI> _RelatedPlacerNumber = null;
		private FieldNodeList<EI> _RelatedFillerNumber = null;
		private FieldNodeList<EI> _RelatedPlacerGroupNumber = null;
		private ID _SequenceConditionCode = null;
		private ID _CyclicEntryExitIndicator = null;
		private CQ _SequenceConditionTimeInterval = null;
		private NM _CyclicGroupMaximumNumberOfRepeats = null;
		private ID _SpecialServiceRequestRelationship = null;
		/// <summary>
		/// Segment ID "TQ2". Field positions 1 to 10 follow the numeric suffix of each property.
		/// </summary>
		public TQ2() : base("TQ2")
		{
		}
		/// <summary>
		/// Set ID - TQ2
		/// components: <seealso cref="SI"/>
		/// </summary>
		public SI SetID_TQ2_01
		{
			get
			{
				if (this._SetIDTQ2 != null) return this._SetIDTQ2;
				this._SetIDTQ2 = new SI { FieldIndex = 1, Segment = Segment };
				return this._SetIDTQ2;
			}
		}
		/// <summary>
		/// Sequence/Results - Flag
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID SequenceResultsFlag_02
		{
			get
			{
				if (this._SequenceResultsFlag != null) return this._SequenceResultsFlag;
				this._SequenceResultsFlag = new ID { FieldIndex = 2, Segment = Segment };
				return this._SequenceResultsFlag;
			}
		}
		/// <summary>
		/// Related Placer Number - Repeatable
		/// components: <seealso cref="EI"/>
		/// </summary>
		public FieldNodeList<EI> RelatedPlacerNumber_03
		{
			get
			{ 
				// Fields 3, 4 and 5 are all EI lists. Only the position argument tells them apart,
				// so it must stay 3, 4 and 5 respectively.
				FieldNodeList<EI> getValue = this._RelatedPlacerNumber == null ? new FieldNodeList<EI>(Segment,3) : this._RelatedPlacerNumber;
				this._RelatedPlacerNumber = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Related Filler Number - Repeatable
		/// components: <seealso cref="EI"/>
		/// </summary>
		public FieldNodeList<EI> RelatedFillerNumber_04
		{
			get
			{ 
				FieldNodeList<EI> getValue = this._RelatedFillerNumber == null ? new FieldNodeList<EI>(Segment,4) : this._RelatedFillerNumber;
				this._RelatedFillerNumber = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Related Placer Group Number - Repeatable
		/// components: <seealso cref="EI"/>
		/// </summary>
		public FieldNodeList<EI> RelatedPlacerGroupNumber_05
		{
			get
			{ 
				FieldNodeList<EI> getValue = this._RelatedPlacerGroupNumber == null ? new FieldNodeList<EI>(Segment,5) : this._RelatedPlacerGroupNumber;
				this._RelatedPlacerGroupNumber = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Sequence Condition Code
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID SequenceConditionCode_06
		{
			get
			{
				if (this._SequenceConditionCode != null) return this._SequenceConditionCode;
				this._SequenceConditionCode = new ID { FieldIndex = 6, Segment = Segment };
				return this._SequenceConditionCode;
			}
		}
		/// <summary>
		/// Cyclic Entry/Exit Indicator
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID CyclicEntryExitIndicator_07
		{
			get
			{
				if (this._CyclicEntryExitIndicator != null) return this._CyclicEntryExitIndicator;
				this._CyclicEntryExitIndicator = new ID { FieldIndex = 7, Segment = Segment };
				return this._CyclicEntryExitIndicator;
			}
		}
		/// <summary>
		/// Sequence Condition Time Interval
		/// components: <seealso cref="CQ"/>
		/// </summary>
		public CQ SequenceConditionTimeInterval_08
		{
			get
			{
				if (this._SequenceConditionTimeInterval != null) return this._SequenceConditionTimeInterval;
				this._SequenceConditionTimeInterval = new CQ { FieldIndex = 8, Segment = Segment };
				return this._SequenceConditionTimeInterval;
			}
		}
		/// <summary>
		/// Cyclic Group Maximum Number of Repeats
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM CyclicGroupMaximumNumberOfRepeats_09
		{
			get
			{
				if (this._CyclicGroupMaximumNumberOfRepeats != null) return this._CyclicGroupMaximumNumberOfRepeats;
				this._CyclicGroupMaximumNumberOfRepeats = new NM { FieldIndex = 9, Segment = Segment };
				return this._CyclicGroupMaximumNumberOfRepeats;
			}
		}
		/// <summary>
		/// Special Service Request Relationship
		/// is a browsable table containing the following values : TABLE:target selection profile{S=starts this sequence,X=discontinues this sequence/service, L=stands alone and can only be discontinued by the physician, A=discontinues current services and starts this sequence,O=overlaps with start reserved for serial services,F=concurrent with start reserved for serial services }. This specifies whether the n-th occurrence of this service/sequence is the last one before another service/sequence starts or discontinues or whether after discontinuing current services, another service/sequence starts. If the occurrence is the last of a cycle, this relationship field is used to clarify whether the cyclic service continues or not.
		/// </summary>
		public ID SpecialServiceRequestRelationship_10
		{
			get
			{
				if (this._SpecialServiceRequestRelationship != null) return this._SpecialServiceRequestRelationship;
				// Position 10 is the last field exposed for TQ2. The allowed codes listed in the
				// summary are not checked by this accessor.
				this._SpecialServiceRequestRelationship = new ID { FieldIndex = 10, Segment = Segment };
				return this._SpecialServiceRequestRelationship;
			}
		}
	}
	/// <summary>
	/// UAC - User Authentication Credential
	/// </summary>
	public class UAC:BaseSegment
	{
		/// <summary>
		/// Backing fields for UAC, both created on first read like every other accessor in this
		/// file.
		/// </summary>
		private CWE _UserAuthenticationCredentialTypeCode = null;
		private ED _UserAuthenticationCredential = null;
		/// <summary>
		/// Segment ID "UAC", with two fields: the credential type code at 1 and the encapsulated
		/// credential at 2.
		/// </summary>
		public UAC() : base("UAC")
		{
		}
		/// <summary>
		/// User Authentication Credential Type Code
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public CWE UserAuthenticationCredentialTypeCode_01
		{
			get
			{
				if (this._UserAuthenticationCredentialTypeCode != null) return this._UserAuthenticationCredentialTypeCode;
				this._UserAuthenticationCredentialTypeCode = new CWE { FieldIndex = 1, Segment = Segment };
				return this._UserAuthenticationCredentialTypeCode;
			}
		}
		/// <summary>
		/// User Authentication Credential
		/// components: <seealso cref="ED"/>
		/// </summary>
		public ED UserAuthenticationCredential_02
		{
			get
			{
				if (this._UserAuthenticationCredential != null) return this._UserAuthenticationCredential;
				// The credential is exposed as an ED wrapper at position 2. Its type code is read
				// separately from position 1.
				this._UserAuthenticationCredential = new ED { FieldIndex = 2, Segment = Segment };
				return this._UserAuthenticationCredential;
			}
		}
	}
	/// <summary>
	/// UB1 - UB82 data
	/// </summary>
	public class UB1:BaseSegment
	{
		/// <summary>
		/// Backing fields for UB1. Several names carry a longer form than the property that exposes
		/// them. The property suffix, not the field name, gives the position.
		/// </summary>
		private SI _SetIDUB1 = null;
		private NM _BloodDeductible = null;
		private NM _BloodFurnishedInUnitsPints = null;
		private NM _BloodReplacedInUnitsPints = null;
		private NM _BloodNotReplacedInUnitsPints = null;
		private NM _CoInsuranceDays = null;
		private FieldNodeList<IS> _ConditionCode = null;
		private NM _CoveredDays = null;
		private NM _NonCoveredDays = null;
		private FieldNodeList<UVC> _ValueAmountCode = null;
		private NM _NumberOfGraceDays = null;
		private CWE _SpecialProgramIndicator = null;
		private CWE _PSROURApprovalIndicator = null;
		private DT _PSROURApprovedStayFm = null;
		private DT _PSROURApprovedStayTo = null;
		private FieldNodeList<OCD> _Occurrence = null;
		private CWE _OccurrenceSpan = null;
		private DT _OccurSpanStartDate = null;
		private DT _OccurSpanEndDate = null;
		private ST _UB_82Locator_2 = null;
		private ST _UB_82Locator_9 = null;
		private ST _UB_82Locator_27 = null;
		private ST _UB_82Locator_45 = null;
		/// <summary>
		/// Segment ID "UB1", with fields 1 to 23. The property suffixes match the FieldIndex values
		/// even where the backing field names differ (for example BloodFurnished_Pints_03 uses
		/// _BloodFurnishedInUnitsPints).
		/// </summary>
		public UB1() : base("UB1")
		{
		}
		/// <summary>
		/// Set ID - UB1
		/// components: <seealso cref="SI"/>
		/// </summary>
		public SI SetID_UB1_01
		{
			get
			{
				if (this._SetIDUB1 != null) return this._SetIDUB1;
				this._SetIDUB1 = new SI { FieldIndex = 1, Segment = Segment };
				return this._SetIDUB1;
			}
		}
		/// <summary>
		/// Blood Deductible
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM BloodDeductible_02
		{
			get
			{
				if (this._BloodDeductible != null) return this._BloodDeductible;
				this._BloodDeductible = new NM { FieldIndex = 2, Segment = Segment };
				return this._BloodDeductible;
			}
		}
		/// <summary>
		/// Blood Furnished-In Units (Pints)
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM BloodFurnished_Pints_03
		{
			get
			{
				if (this._BloodFurnishedInUnitsPints != null) return this._BloodFurnishedInUnitsPints;
				// The three blood-unit fields (3, 4 and 5) are separate NM wrappers, and no
				// relation between their values is enforced here.
				this._BloodFurnishedInUnitsPints = new NM { FieldIndex = 3, Segment = Segment };
				return this._BloodFurnishedInUnitsPints;
			}
		}
		/// <summary>
		/// Blood Replaced-In Units (Pints)
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM BloodReplaced_Pints_04
		{
			get
			{
				if (this._BloodReplacedInUnitsPints != null) return this._BloodReplacedInUnitsPints;
				this._BloodReplacedInUnitsPints = new NM { FieldIndex = 4, Segment = Segment };
				return this._BloodReplacedInUnitsPints;
			}
		}
		/// <summary>
		/// Blood Not Replaced-In Units (Pints)
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM BloodNotReplaced_Pints_05
		{
			get
			{
				if (this._BloodNotReplacedInUnitsPints != null) return this._BloodNotReplacedInUnitsPints;
				this._BloodNotReplacedInUnitsPints = new NM { FieldIndex = 5, Segment = Segment };
				return this._BloodNotReplacedInUnitsPints;
			}
		}
		/// <summary>
		/// Co-Insurance Days
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM Co_InsuranceDays_06
		{
			get
			{
				if (this._CoInsuranceDays != null) return this._CoInsuranceDays;
				// In UB1 the day counts (6, 8 and 9) are numeric NM wrappers. UB2 exposes
				// similarly named day fields as ST, so the two classes are not interchangeable.
				this._CoInsuranceDays = new NM { FieldIndex = 6, Segment = Segment };
				return this._CoInsuranceDays;
			}
		}
		/// <summary>
		/// Condition Code - Repeatable
		/// components: <seealso cref="IS"/>
		/// </summary>
		public FieldNodeList<IS> ConditionCode_07
		{
			get
			{ 
				FieldNodeList<IS> getValue = this._ConditionCode == null ? new FieldNodeList<IS>(Segment,7) : this._ConditionCode;
				this._ConditionCode = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Covered Days
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM CoveredDays_08
		{
			get
			{
				if (this._CoveredDays != null) return this._CoveredDays;
				this._CoveredDays = new NM { FieldIndex = 8, Segment = Segment };
				return this._CoveredDays;
			}
		}
		/// <summary>
		/// Non-Covered Days
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM NonCoveredDays_09
		{
			get
			{
				if (this._NonCoveredDays != null) return this._NonCoveredDays;
				this._NonCoveredDays = new NM { FieldIndex = 9, Segment = Segment };
				return this._NonCoveredDays;
			}
		}
		/// <summary>
		/// Value Amount & Code - Repeatable
		/// components: <seealso cref="UVC"/>
		/// </summary>
		public FieldNodeList<UVC> ValueAmountCode_10
		{
			get
			{ 
				// Value Amount & Code is a UVC list at position 10 here and at position 6 in UB2.
				// Same type, different position.
				FieldNodeList<UVC> getValue = this._ValueAmountCode == null ? new FieldNodeList<UVC>(Segment,10) : this._ValueAmountCode;
				this._ValueAmountCode = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Number of Grace Days
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM NumberOfGraceDays_11
		{
			get
			{
				if (this._NumberOfGraceDays != null) return this._NumberOfGraceDays;
				this._NumberOfGraceDays = new NM { FieldIndex = 11, Segment = Segment };
				return this._NumberOfGraceDays;
			}
		}
		/// <summary>
		/// Special Program Indicator
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public CWE SpecialProgramIndicator_12
		{
			get
			{
				if (this._SpecialProgramIndicator != null) return this._SpecialProgramIndicator;
				this._SpecialProgramIndicator = new CWE { FieldIndex = 12, Segment = Segment };
				return this._SpecialProgramIndicator;
			}
		}
		/// <summary>
		/// PSRO/UR Approval Indicator
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public CWE PSROURApprovalIndicator_13
		{
			get
			{
				if (this._PSROURApprovalIndicator != null) return this._PSROURApprovalIndicator;
				this._PSROURApprovalIndicator = new CWE { FieldIndex = 13, Segment = Segment };
				return this._PSROURApprovalIndicator;
			}
		}
		/// <summary>
		/// PSRO/UR Approved Stay - Fm
		/// components: <seealso cref="DT"/>
		/// </summary>
		public DT PSROURApprovedStay_Fm_14
		{
			get
			{
				if (this._PSROURApprovedStayFm != null) return this._PSROURApprovedStayFm;
				// The approved-stay pair (14 from, 15 to) are DT date wrappers. No ordering
				// between them is checked.
				this._PSROURApprovedStayFm = new DT { FieldIndex = 14, Segment = Segment };
				return this._PSROURApprovedStayFm;
			}
		}
		/// <summary>
		/// PSRO/UR Approved Stay - To
		/// components: <seealso cref="DT"/>
		/// </summary>
		public DT PSROURApprovedStay_To_15
		{
			get
			{
				if (this._PSROURApprovedStayTo != null) return this._PSROURApprovedStayTo;
				this._PSROURApprovedStayTo = new DT { FieldIndex = 15, Segment = Segment };
				return this._PSROURApprovedStayTo;
			}
		}
		/// <summary>
		/// Occurrence - Repeatable
		/// components: <seealso cref="OCD"/>
		/// </summary>
		public FieldNodeList<OCD> Occurrence_16
		{
			get
			{ 
				// Occurrence repeats as an OCD list at 16, but Occurrence Span at 17 is a single
				// CWE. The span dates follow at 18 and 19.
				FieldNodeList<OCD> getValue = this._Occurrence == null ? new FieldNodeList<OCD>(Segment,16) : this._Occurrence;
				this._Occurrence = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Occurrence Span
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public CWE OccurrenceSpan_17
		{
			get
			{
				if (this._OccurrenceSpan != null) return this._OccurrenceSpan;
				this._OccurrenceSpan = new CWE { FieldIndex = 17, Segment = Segment };
				return this._OccurrenceSpan;
			}
		}
		/// <summary>
		/// Occur Span Start Date
		/// components: <seealso cref="DT"/>
		/// </summary>
		public DT OccurSpanStartDate_18
		{
			get
			{
				if (this._OccurSpanStartDate != null) return this._OccurSpanStartDate;
				this._OccurSpanStartDate = new DT { FieldIndex = 18, Segment = Segment };
				return this._OccurSpanStartDate;
			}
		}
		/// <summary>
		/// Occur Span End Date
		/// components: <seealso cref="DT"/>
		/// </summary>
		public DT OccurSpanEndDate_19
		{
			get
			{
				if (this._OccurSpanEndDate != null) return this._OccurSpanEndDate;
				this._OccurSpanEndDate = new DT { FieldIndex = 19, Segment = Segment };
				return this._OccurSpanEndDate;
			}
		}
		/// <summary>
		/// UB-82 Locator 2
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB_82Locator2_20
		{
			get
			{
				if (this._UB_82Locator_2 != null) return this._UB_82Locator_2;
				// The locator number in the property name (2, 9, 27, 45) is not the field
				// position. The positions are 20 to 23, in the order the properties appear.
				this._UB_82Locator_2 = new ST { FieldIndex = 20, Segment = Segment };
				return this._UB_82Locator_2;
			}
		}
		/// <summary>
		/// UB-82 Locator 9
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB_82Locator9_21
		{
			get
			{
				if (this._UB_82Locator_9 != null) return this._UB_82Locator_9;
				this._UB_82Locator_9 = new ST { FieldIndex = 21, Segment = Segment };
				return this._UB_82Locator_9;
			}
		}
		/// <summary>
		/// UB-82 Locator 27
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB_82Locator27_22
		{
			get
			{
				if (this._UB_82Locator_27 != null) return this._UB_82Locator_27;
				this._UB_82Locator_27 = new ST { FieldIndex = 22, Segment = Segment };
				return this._UB_82Locator_27;
			}
		}
		/// <summary>
		/// UB-82 Locator 45
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB_82Locator45_23
		{
			get
			{
				if (this._UB_82Locator_45 != null) return this._UB_82Locator_45;
				this._UB_82Locator_45 = new ST { FieldIndex = 23, Segment = Segment };
				return this._UB_82Locator_45;
			}
		}
	}
	/// <summary>
	/// UB2 - UB92 data
	/// </summary>
	public class UB2:BaseSegment
	{
		/// <summary>
		/// Backing fields for UB2. The mix of single and list types here follows the property types
		/// below and must match them.
		/// </summary>
		private SI _SetIDUB2 = null;
		private ST _CoInsuranceDays = null;
		private FieldNodeList<IS> _ConditionCode = null;
		private ST _CoveredDays = null;
		private ST _NonCoveredDays = null;
		private FieldNodeList<UVC> _ValueAmountCode = null;
		private FieldNodeList<OCD> _OccurrenceCodeDate = null;
		private FieldNodeList<OSP> _OccurrenceSpanCodeDates = null;
		private FieldNodeList<ST> _UB92Locator_2 = null;
		private FieldNodeList<ST> _UB92Locator_11 = null;
		private ST _UB92Locator_31 = null;
		private FieldNodeList<ST> _DocumentControlNumber = null;
		private FieldNodeList<ST> _UB92Locator_49 = null;
		private FieldNodeList<ST> _UB92Locator_56 = null;
		private ST _UB92Locator_57 = null;
		private FieldNodeList<ST> _UB92Locator_78 = null;
		private NM _SpecialVisitCount = null;
		/// <summary>
		/// Segment ID "UB2", with fields 1 to 17.
		/// </summary>
		public UB2() : base("UB2")
		{
		}
		/// <summary>
		/// Set ID - UB2
		/// components: <seealso cref="SI"/>
		/// </summary>
		public SI SetID_UB2_01
		{
			get
			{
				if (this._SetIDUB2 != null) return this._SetIDUB2;
				this._SetIDUB2 = new SI { FieldIndex = 1, Segment = Segment };
				return this._SetIDUB2;
			}
		}
		/// <summary>
		/// Co-Insurance Days
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST Co_InsuranceDays_02
		{
			get
			{
				if (this._CoInsuranceDays != null) return this._CoInsuranceDays;
				// Co-insurance, covered and non-covered days (2, 4 and 5) are ST string wrappers
				// in UB2, not NM as in UB1.
				this._CoInsuranceDays = new ST { FieldIndex = 2, Segment = Segment };
				return this._CoInsuranceDays;
			}
		}
		/// <summary>
		/// Condition Code - Repeatable
		/// components: <seealso cref="IS"/>
		/// </summary>
		public FieldNodeList<IS> ConditionCode_03
		{
			get
			{ 
				FieldNodeList<IS> getValue = this._ConditionCode == null ? new FieldNodeList<IS>(Segment,3) : this._ConditionCode;
				this._ConditionCode = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Covered Days
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST CoveredDays_04
		{
			get
			{
				if (this._CoveredDays != null) return this._CoveredDays;
				this._CoveredDays = new ST { FieldIndex = 4, Segment = Segment };
				return this._CoveredDays;
			}
		}
		/// <summary>
		/// Non - Covered Days
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST Non_CoveredDays_05
		{
			get
			{
				if (this._NonCoveredDays != null) return this._NonCoveredDays;
				this._NonCoveredDays = new ST { FieldIndex = 5, Segment = Segment };
				return this._NonCoveredDays;
			}
		}
		/// <summary>
		/// Value Amount & Code - Repeatable
		/// components: <seealso cref="UVC"/>
		/// </summary>
		public FieldNodeList<UVC> ValueAmountCode_06
		{
			get
			{ 
				FieldNodeList<UVC> getValue = this._ValueAmountCode == null ? new FieldNodeList<UVC>(Segment,6) : this._ValueAmountCode;
				this._ValueAmountCode = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Occurrence Code &Date - Repeatable
		/// components: <seealso cref="OCD"/>
		/// </summary>
		public FieldNodeList<OCD> OccurrenceCodeDate_07
		{
			get
			{ 
				// Positions 7 and 8 hold different list types: OCD for code/date pairs and OSP for
				// span code/dates. The summaries read alike, but the wrapper types differ.
				FieldNodeList<OCD> getValue = this._OccurrenceCodeDate == null ? new FieldNodeList<OCD>(Segment,7) : this._OccurrenceCodeDate;
				this._OccurrenceCodeDate = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Occurrence Code&Dates - Repeatable
		/// components: <seealso cref="OSP"/>
		/// </summary>
		public FieldNodeList<OSP> OccurrenceSpanCodeDates_08
		{
			get
			{ 
				FieldNodeList<OSP> getValue = this._OccurrenceSpanCodeDates == null ? new FieldNodeList<OSP>(Segment,8) : this._OccurrenceSpanCodeDates;
				this._OccurrenceSpanCodeDates = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 2 - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> UB92Locator2_09
		{
			get
			{ 
				// As in UB1, the number after "Locator" is a form locator label, not the field
				// position. Locator 2 sits at position 9 and Locator 11 at position 10.
				FieldNodeList<ST> getValue = this._UB92Locator_2 == null ? new FieldNodeList<ST>(Segment,9) : this._UB92Locator_2;
				this._UB92Locator_2 = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 11 - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> UB92Locator11_10
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._UB92Locator_11 == null ? new FieldNodeList<ST>(Segment,10) : this._UB92Locator_11;
				this._UB92Locator_11 = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 31
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB92Locator31_11
		{
			get
			{
				if (this._UB92Locator_31 != null) return this._UB92Locator_31;
				// Position 11 is a single ST while its neighbours at 10 and 12 are lists. Keep
				// this accessor non-repeating when editing nearby fields.
				this._UB92Locator_31 = new ST { FieldIndex = 11, Segment = Segment };
				return this._UB92Locator_31;
			}
		}
		/// <summary>
		/// Document Control Number-Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> DocumentControlNumber_12
		{
			get
			{ 
				// Document Control Number is a repeating ST list at position 12.
				FieldNodeList<ST> getValue = this._DocumentControlNumber == null ? new FieldNodeList<ST>(Segment,12) : this._DocumentControlNumber;
				this._DocumentControlNumber = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 49 - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> UB92Locator49_13
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._UB92Locator_49 == null ? new FieldNodeList<ST>(Segment,13) : this._UB92Locator_49;
				this._UB92Locator_49 = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 56 - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> UB92Locator56_14
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._UB92Locator_56 == null ? new FieldNodeList<ST>(Segment,14) : this._UB92Locator_56;
				this._UB92Locator_56 = getValue;
				return getValue;			}
		}
		/// <summary>
		/// UB92 Locator 57
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST UB92Locator57_15
		{
			get
			{
				if (this._UB92Locator_57 != null) return this._UB92Locator_57;
				// Locator 57 at position 15 is single, between the repeating lists at 14 and 16.
				this._UB92Locator_57 = new ST { FieldIndex = 15, Segment = Segment };
				return this._UB92Locator_57;
			}
		}
		/// <summary>
		/// UB92 Locator 78 - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> UB92Locator78_16
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._UB92Locator_78 == null ? new FieldNodeList<ST>(Segment,16) : this._UB92Locator_78;
				this._UB92Locator_78 = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Special Visit Count
		/// components: <seealso cref="NM"/>
		/// </summary>
		public NM SpecialVisitCount_17
		{
			get
			{
				if (this._SpecialVisitCount != null) return this._SpecialVisitCount;
				// SpecialVisitCount is numeric (NM) at position 17, the last field exposed for
				// UB2.
				this._SpecialVisitCount = new NM { FieldIndex = 17, Segment = Segment };
				return this._SpecialVisitCount;
			}
		}
	}
	/// <summary>
	/// URD - Results Report/Status Definition
	/// </summary>
	public class URD:BaseSegment
	{
		/// <summary>
		/// Backing fields for URD, one per exposed position 1 to 7.
		/// </summary>
		private DTM _RUDateTime = null;
		private ID _ReportPriority = null;
		private FieldNodeList<XCN> _RUWhoSubjectDefinition = null;
		private FieldNodeList<CWE> _RUWhatSubjectDefinition = null;
		private FieldNodeList<CWE> _RUWhatDepartmentCode = null;
		private FieldNodeList<ST> _RUDisplayPrintLocations = null;
		private ID _RUResultsLevel = null;
		/// <summary>
		/// Segment ID "URD", with fields 1 to 7.
		/// </summary>
		public URD() : base("URD")
		{
		}
		/// <summary>
		/// R/U Date/Time
		/// components: <seealso cref="DTM"/>
		/// </summary>
		public DTM RUDateTime_01
		{
			get
			{
				if (this._RUDateTime != null) return this._RUDateTime;
				this._RUDateTime = new DTM { FieldIndex = 1, Segment = Segment };
				return this._RUDateTime;
			}
		}
		/// <summary>
		/// Report Priority
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID ReportPriority_02
		{
			get
			{
				if (this._ReportPriority != null) return this._ReportPriority;
				this._ReportPriority = new ID { FieldIndex = 2, Segment = Segment };
				return this._ReportPriority;
			}
		}
		/// <summary>
		/// R/U Who Subject Definition - Repeatable
		/// components: <seealso cref="XCN"/>
		/// </summary>
		public FieldNodeList<XCN> RUWhoSubjectDefinition_03
		{
			get
			{ 
				// The who-definition is an XCN list at 3. The what-definition and department code
				// (4 and 5) are both CWE lists, told apart only by position.
				FieldNodeList<XCN> getValue = this._RUWhoSubjectDefinition == null ? new FieldNodeList<XCN>(Segment,3) : this._RUWhoSubjectDefinition;
				this._RUWhoSubjectDefinition = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U What Subject Definition - Repeatable
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public FieldNodeList<CWE> RUWhatSubjectDefinition_04
		{
			get
			{ 
				FieldNodeList<CWE> getValue = this._RUWhatSubjectDefinition == null ? new FieldNodeList<CWE>(Segment,4) : this._RUWhatSubjectDefinition;
				this._RUWhatSubjectDefinition = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U What Department Code - Repeatable
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public FieldNodeList<CWE> RUWhatDepartmentCode_05
		{
			get
			{ 
				FieldNodeList<CWE> getValue = this._RUWhatDepartmentCode == null ? new FieldNodeList<CWE>(Segment,5) : this._RUWhatDepartmentCode;
				this._RUWhatDepartmentCode = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Display/Print Locations - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> RUDisplayPrintLocations_06
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._RUDisplayPrintLocations == null ? new FieldNodeList<ST>(Segment,6) : this._RUDisplayPrintLocations;
				this._RUDisplayPrintLocations = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Results Level
		/// components: <seealso cref="ID"/>
		/// </summary>
		public ID RUResultsLevel_07
		{
			get
			{
				if (this._RUResultsLevel != null) return this._RUResultsLevel;
				// The results level at 7 is a single ID wrapper. Report priority at 2 uses the
				// same type at a different position.
				this._RUResultsLevel = new ID { FieldIndex = 7, Segment = Segment };
				return this._RUResultsLevel;
			}
		}
	}
	/// <summary>
	/// URS - Results Report/Status Subtype Definition
	/// </summary>
	public class URS:BaseSegment
	{
		/// <summary>
		/// Backing fields for URS. Six of the nine are lists.
		/// </summary>
		private FieldNodeList<ST> _RUWhereSubjectDefinition = null;
		private DTM _RUWhenDataStartDateTime = null;
		private DTM _RUWhenDataEndDateTime = null;
		private FieldNodeList<ST> _RUWhatUserQualifier = null;
		private FieldNodeList<ST> _RUOtherResultsSubjectDefinition = null;
		private FieldNodeList<ID> _RUWhichDateTimeQualifier = null;
		private FieldNodeList<ID> _RUWhichDateTimeStatusQualifier = null;
		private FieldNodeList<ID> _RUDateTimeSelectionQualifier = null;
		private TQ _RUQuantityTimingQualifier = null;
		/// <summary>
		/// Segment ID "URS". Here field 1 is a repeating list rather than a Set ID.
		/// </summary>
		public URS() : base("URS")
		{
		}
		/// <summary>
		/// R/U Where Subject Definition - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> RUWhereSubjectDefinition_01
		{
			get
			{ 
				// Position 1 is a list of ST. Most other segments in this file start with a single
				// SI at this position.
				FieldNodeList<ST> getValue = this._RUWhereSubjectDefinition == null ? new FieldNodeList<ST>(Segment,1) : this._RUWhereSubjectDefinition;
				this._RUWhereSubjectDefinition = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U When Data Start Date/Time
		/// components: <seealso cref="DTM"/>
		/// </summary>
		public DTM RUWhenDataStartDateTime_02
		{
			get
			{
				if (this._RUWhenDataStartDateTime != null) return this._RUWhenDataStartDateTime;
				// The data window is two single DTM wrappers (2 start, 3 end). Their order is not
				// checked.
				this._RUWhenDataStartDateTime = new DTM { FieldIndex = 2, Segment = Segment };
				return this._RUWhenDataStartDateTime;
			}
		}
		/// <summary>
		/// R/U When Data End Date/Time
		/// components: <seealso cref="DTM"/>
		/// </summary>
		public DTM RUWhenDataEndDateTime_03
		{
			get
			{
				if (this._RUWhenDataEndDateTime != null) return this._RUWhenDataEndDateTime;
				this._RUWhenDataEndDateTime = new DTM { FieldIndex = 3, Segment = Segment };
				return this._RUWhenDataEndDateTime;
			}
		}
		/// <summary>
		/// R/U What User Qualifier - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> RUWhatUserQualifier_04
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._RUWhatUserQualifier == null ? new FieldNodeList<ST>(Segment,4) : this._RUWhatUserQualifier;
				this._RUWhatUserQualifier = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Other Results Subject Definition - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> RUOtherResultsSubjectDefinition_05
		{
			get
			{ 
				FieldNodeList<ST> getValue = this._RUOtherResultsSubjectDefinition == null ? new FieldNodeList<ST>(Segment,5) : this._RUOtherResultsSubjectDefinition;
				this._RUOtherResultsSubjectDefinition = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Which Date/Time Qualifier - Repeatable
		/// components: <seealso cref="ID"/>
		/// </summary>
		public FieldNodeList<ID> RUWhichDateTimeQualifier_06
		{
			get
			{ 
				// Positions 6, 7 and 8 are all ID lists. Only the position argument separates
				// them.
				FieldNodeList<ID> getValue = this._RUWhichDateTimeQualifier == null ? new FieldNodeList<ID>(Segment,6) : this._RUWhichDateTimeQualifier;
				this._RUWhichDateTimeQualifier = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Which Date/Time Status Qualifier - Repeatable
		/// components: <seealso cref="ID"/>
		/// </summary>
		public FieldNodeList<ID> RUWhichDateTimeStatusQualifier_07
		{
			get
			{ 
				FieldNodeList<ID> getValue = this._RUWhichDateTimeStatusQualifier == null ? new FieldNodeList<ID>(Segment,7) : this._RUWhichDateTimeStatusQualifier;
				this._RUWhichDateTimeStatusQualifier = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Date/Time Selection Qualifier - Repeatable
		/// components: <seealso cref="ID"/>
		/// </summary>
		public FieldNodeList<ID> RUDateTimeSelectionQualifier_08
		{
			get
			{ 
				FieldNodeList<ID> getValue = this._RUDateTimeSelectionQualifier == null ? new FieldNodeList<ID>(Segment,8) : this._RUDateTimeSelectionQualifier;
				this._RUDateTimeSelectionQualifier = getValue;
				return getValue;			}
		}
		/// <summary>
		/// R/U Quantity/Timing Qualifier 
		/// components: <seealso cref="TQ"/>
		/// </summary>
		public TQ RUQuantityTimingQualifier_09
		{
			get
			{
				if (this._RUQuantityTimingQualifier != null) return this._RUQuantityTimingQualifier;
				// The quantity/timing qualifier at 9 uses the TQ wrapper, not the TQ1 segment
				// class from this file.
				this._RUQuantityTimingQualifier = new TQ { FieldIndex = 9, Segment = Segment };
				return this._RUQuantityTimingQualifier;
			}
		}
	}
	/// <summary>
	/// VAR - Variance
	/// </summary>
	public class VAR:BaseSegment
	{
		/// <summary>
		/// Backing fields for VAR, one per position 1 to 6.
		/// </summary>
		private EI _VarianceInstanceID = null;
		private DTM _DocumentedDateTime = null;
		private DTM _StatedVarianceDateTime = null;
		private FieldNodeList<XCN> _VarianceOriginator = null;
		private CWE _VarianceClassification = null;
		private FieldNodeList<ST> _VarianceDescription = null;
		/// <summary>
		/// Segment ID "VAR", with fields 1 to 6.
		/// </summary>
		public VAR() : base("VAR")
		{
		}
		/// <summary>
		/// Variance Instance ID
		/// components: <seealso cref="EI"/>
		/// </summary>
		public EI VarianceInstanceID_01
		{
			get
			{
				if (this._VarianceInstanceID != null) return this._VarianceInstanceID;
				this._VarianceInstanceID = new EI { FieldIndex = 1, Segment = Segment };
				return this._VarianceInstanceID;
			}
		}
		/// <summary>
		/// Documented Date/Time
		/// components: <seealso cref="DTM"/>
		/// </summary>
		public DTM DocumentedDateTime_02
		{
			get
			{
				if (this._DocumentedDateTime != null) return this._DocumentedDateTime;
				// DocumentedDateTime (2) and StatedVarianceDateTime (3) are separate DTM wrappers
				// with no relation enforced.
				this._DocumentedDateTime = new DTM { FieldIndex = 2, Segment = Segment };
				return this._DocumentedDateTime;
			}
		}
		/// <summary>
		/// Stated Variance Date/Time
		/// components: <seealso cref="DTM"/>
		/// </summary>
		public DTM StatedVarianceDateTime_03
		{
			get
			{
				if (this._StatedVarianceDateTime != null) return this._StatedVarianceDateTime;
				this._StatedVarianceDateTime = new DTM { FieldIndex = 3, Segment = Segment };
				return this._StatedVarianceDateTime;
			}
		}
		/// <summary>
		/// Variance Originator - Repeatable
		/// components: <seealso cref="XCN"/>
		/// </summary>
		public FieldNodeList<XCN> VarianceOriginator_04
		{
			get
			{ 
				// The originator repeats as an XCN list at 4, while the classification at 5 is a
				// single CWE.
				FieldNodeList<XCN> getValue = this._VarianceOriginator == null ? new FieldNodeList<XCN>(Segment,4) : this._VarianceOriginator;
				this._VarianceOriginator = getValue;
				return getValue;			}
		}
		/// <summary>
		/// Variance Classification
		/// components: <seealso cref="CWE"/>
		/// </summary>
		public CWE VarianceClassification_05
		{
			get
			{
				if (this._VarianceClassification != null) return this._VarianceClassification;
				this._VarianceClassification = new CWE { FieldIndex = 5, Segment = Segment };
				return this._VarianceClassification;
			}
		}
		/// <summary>
		/// Variance Description - Repeatable
		/// components: <seealso cref="ST"/>
		/// </summary>
		public FieldNodeList<ST> VarianceDescription_06
		{
			get
			{ 
				// The description at 6 repeats, so each ST entry is reached through this list.
				FieldNodeList<ST> getValue = this._VarianceDescription == null ? new FieldNodeList<ST>(Segment,6) : this._VarianceDescription;
				this._VarianceDescription = getValue;
				return getValue;			}
		}
	}
	/// <summary>
	/// VND - Vendor
	/// </summary>
	public class VND:BaseSegment
	{
		/// <summary>
		/// Backing fields for VND, one per position 1 to 5.
		/// </summary>
		private SI _SetIdVND = null;
		private EI _VendorIdentifier = null;
		private ST _VendorName = null;
		private EI _VendorCatalogNumber = null;
		private CNE _PrimaryVendorIndicator = null;
		/// <summary>
		/// Segment ID "VND", with fields 1 to 5.
		/// </summary>
		public VND() : base("VND")
		{
		}
		/// <summary>
		/// Set Id - VND
		/// components: <seealso cref="SI"/>
		/// </summary>
		public SI SetId_VND_01
		{
			get
			{
				if (this._SetIdVND != null) return this._SetIdVND;
				this._SetIdVND = new SI { FieldIndex = 1, Segment = Segment };
				return this._SetIdVND;
			}
		}
		/// <summary>
		/// Vendor Identifier
		/// components: <seealso cref="EI"/>
		/// </summary>
		public EI VendorIdentifier_02
		{
			get
			{
				// The vendor identifier (2) and catalog number (4) are both EI wrappers at
				// different positions.
				if (this._VendorIdentifier != null) return this._VendorIdentifier;
				this._VendorIdentifier = new EI { FieldIndex = 2, Segment = Segment };
				return this._VendorIdentifier;
			}
		}
		/// <summary>
		/// Vendor Name
		/// components: <seealso cref="ST"/>
		/// </summary>
		public ST VendorName_03
		{
			get
			{
				if (this._VendorName != null) return this._VendorName;
				this._VendorName = new ST { FieldIndex = 3, Segment = Segment };
				return this._VendorName;
			}
		}
		/// <summary>
		/// Vendor Catalog Number
		/// components: <seealso cref="EI"/>
		/// </summary>
		public EI VendorCatalogNumber_04
		{
			get
			{
				if (this._VendorCatalogNumber != null) return this._VendorCatalogNumber;
				this._VendorCatalogNumber = new EI { FieldIndex = 4, Segment = Segment };
				return this._VendorCatalogNumber;
			}
		}
		/// <summary>
		/// Primary Vendor Indicator
		/// components: <seealso cref="CNE"/>
		/// </summary>
		public CNE PrimaryVendorIndicator_05
		{
			get
			{
				if (this._PrimaryVendorIndicator != null) return this._PrimaryVendorIndicator;
				// The primary vendor indicator at 5 uses CNE, not the CWE used elsewhere in this
				// file for coded fields.
				this._PrimaryVendorIndicator = new CNE { FieldIndex = 5, Segment = Segment };
				return this._PrimaryVendorIndicator;
			}
		}
	}
}
