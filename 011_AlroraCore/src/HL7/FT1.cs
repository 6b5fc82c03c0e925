using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// FT1 - Financial transaction segment contains charge data or payment data relating to the patient.
	/// </summary>
	public class FT1 : BaseSegment
	{
		/// <summary>
		/// FT1.1 - Set ID - FT1
		/// </summary>
		private SI setID;
		/// <summary>
		/// FT1.2 - Transaction ID
		/// </summary>
		private ST transactionID;
		/// <summary>
		/// FT1.3 - Transaction Batch ID
		/// </summary>
		private ST transactionBatchID;
		/// <summary>
		/// FT1.4 - Transaction Date
		/// </summary>
		private DR transactionDate;
		/// <summary>
		/// FT1.5 - Transaction Posting Date
		/// </summary>
		private DTM transactionPostingDate;
		/// <summary>
		/// FT1.6 - Transaction Type
		/// </summary>
		private IS transactionType;
		/// <summary>
		/// FT1.7 - Transaction Code
		/// </summary>
		private CWE transactionCode;
		/// <summary>
		/// FT1.8 - Transaction Description
		/// </summary>
		private ST transactionDescription;
		/// <summary>
		/// FT1.9 - Transaction Description - Alt
		/// </summary>
		private ST transactionDescriptionAlt;
		/// <summary>
		/// FT1.10 - Transaction Quantity
		/// </summary>
		private NM transactionQuantity;
		/// <summary>
		/// FT1.11 - Transaction Amount - Extended
		/// </summary>
		private CP transactionAmountExtended;
		/// <summary>
		/// FT1.12 - Transaction Amount - Unit
		/// </summary>
		private CP transactionAmountUnit;
		/// <summary>
		/// FT1.13 - Department Code
		/// </summary>
		private CWE departmentCode;
		/// <summary>
		/// FT1.14 - Insurance Plan ID
		/// </summary>
		private CWE insurancePlanID;
		/// <summary>
		/// FT1.15 - Insurance Amount
		/// </summary>
		private CP insuranceAmount;
		/// <summary>
		/// FT1.16 - Assigned Patient Location
		/// </summary>
		private PL assignedPatientLocation;
		/// <summary>
		/// FT1.17 - Fee Schedule
		/// </summary>
		private IS feeSchedule;
		/// <summary>
		/// FT1.18 - Patient Type
		/// </summary>
		private IS patientType;
		/// <summary>
		/// FT1.19 - Diagnosis Code - FT1
		/// </summary>
		private FieldNodeList<CWE> diagnosisCode;
		/// <summary>
		/// FT1.20 - Performed By Code
		/// </summary>
		private FieldNodeList<XCN> performedByCode;
		/// <summary>
		/// FT1.21 - Ordered By Code
		/// </summary>
		private FieldNodeList<XCN> orderedByCode;
		/// <summary>
		/// FT1.22 - Unit Cost
		/// </summary>
		private CP unitCost;
		/// <summary>
		/// FT1.23 - Filler Order Number
		/// </summary>
		private EI fillerOrderNumber;
		/// <summary>
		/// FT1.24 - Entered By Code
		/// </summary>
		private FieldNodeList<XCN> enteredByCode;
		/// <summary>
		/// FT1.25 - Procedure Code
		/// </summary>
		private CNE procedureCode;
		/// <summary>
		/// FT1.26 - Procedure Code Modifier
		/// </summary>
		private FieldNodeList<CNE> procedureCodeModifier;
		/// <summary>
		/// FT1.27 - Advanced Beneficiary Notice Code
		/// </summary>
		private CWE advancedBeneficiaryNoticeCode;
		/// <summary>
		/// FT1.28 - Medically Necessary Duplicate Procedure Reason
		/// </summary>
		private CWE medicallyNecessaryDuplicateProcedureReason;
		/// <summary>
		/// FT1.29 - NDC Code
		/// </summary>
		private CWE ndcCode;
		/// <summary>
		/// FT1.30 - Payment Reference ID
		/// </summary>
		private CX paymentReferenceID;
		/// <summary>
		/// FT1.31 - Transaction Reference Key
		/// </summary>
		private FieldNodeList<SI> transactionReferenceKey;

		/// <summary>
		/// This constructor initializes the FT1 segment object.
		/// </summary>
		public FT1()
			: base("FT1")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.1 field
		/// </summary>
		public SI SetID_FT1_01
		{
			get 
			{
				// FT1.1 is held as an SI built on the first read and then reused. The number 1
				// must match the field position in the property name.
				return this.setID ?? (this.setID = new SI(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.2 field
		/// </summary>
		public ST TransactionID_02
		{
			get 
			{
				return this.transactionID ?? (this.transactionID = new ST(2, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.3 field
		/// </summary>
		public ST TransactionBatchID_03
		{
			get 
			{
				return this.transactionBatchID ?? (this.transactionBatchID = new ST(3, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.4 field
		/// </summary>
		public DR TransactionDate_04
		{
			get 
			{
				// FT1.4 uses DR, a range type, while FT1.5, the posting date, uses DTM. The two
				// date fields are not interchangeable types.
				return this.transactionDate ?? (this.transactionDate = new DR(4, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.5 field
		/// </summary>
		public DTM TransactionPostingDate_05
		{
			get 
			{
				return this.transactionPostingDate ?? (this.transactionPostingDate = new DTM(5, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.6 field
		/// </summary>
		public IS TransactionType_06
		{
			get 
			{
				// FT1.6 is an IS. No check of the coded value happens in this getter.
				return this.transactionType ?? (this.transactionType = new IS(6, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.7 field
		/// </summary>
		public CWE TransactionCode_07
		{
			get 
			{
				return this.transactionCode ?? (this.transactionCode = new CWE(7, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.8 field
		/// </summary>
		public ST TransactionDescription_08
		{
			get 
			{
				return this.transactionDescription ?? (this.transactionDescription = new ST(8, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.9 field
		/// </summary>
		public ST TransactionDescription_Alt_09
		{
			get 
			{
				return this.transactionDescriptionAlt ?? (this.transactionDescriptionAlt = new ST(9, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.10 field
		/// </summary>
		public NM TransactionQuantity_10
		{
			get 
			{
				// FT1.10 is exposed as NM. Any numeric conversion or validation belongs to NM and
				// is not done here.
				return this.transactionQuantity ?? (this.transactionQuantity = new NM(10, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.11 field
		/// </summary>
		public CP TransactionAmount_Extended_11
		{
			get 
			{
				// FT1.11 and FT1.12 are both CP and differ only in the number passed. Swapping 11
				// and 12 would return the unit amount where the extended amount is expected, with
				// no compile error.
				return this.transactionAmountExtended ?? (this.transactionAmountExtended = new CP(11, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.12 field
		/// </summary>
		public CP TransactionAmount_Unit_12
		{
			get 
			{
				// The extended amount is not computed from the unit amount and quantity here. Each
				// is read on its own from its own field position.
				return this.transactionAmountUnit ?? (this.transactionAmountUnit = new CP(12, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.13 field
		/// </summary>
		public CWE DepartmentCode_13
		{
			get 
			{
				return this.departmentCode ?? (this.departmentCode = new CWE(13, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.14 field
		/// </summary>
		public CWE InsurancePlanID_14
		{
			get 
			{
				return this.insurancePlanID ?? (this.insurancePlanID = new CWE(14, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.15 field
		/// </summary>
		public CP InsuranceAmount_15
		{
			get 
			{
				// FT1.15 is another CP. The three amount fields 11, 12 and 15 and the unit cost at
				// 22 all share this type, so the field number is the only thing that separates
				// them.
				return this.insuranceAmount ?? (this.insuranceAmount = new CP(15, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.16 field
		/// </summary>
		public PL AssignedPatientLocation_16
		{
			get 
			{
				return this.assignedPatientLocation ?? (this.assignedPatientLocation = new PL(16, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.17 field
		/// </summary>
		public IS FeeSchedule_17
		{
			get 
			{
				return this.feeSchedule ?? (this.feeSchedule = new IS(17, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.18 field
		/// </summary>
		public IS PatientType_18
		{
			get 
			{
				return this.patientType ?? (this.patientType = new IS(18, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.19 field
		/// </summary>
		public FieldNodeList<CWE> DiagnosisCode_FT1_19
		{
			get 
			{
				// FT1.19 repeats, so it is a FieldNodeList of CWE. The list constructor takes the
				// segment first and the field number second, the reverse of the single-value
				// types.
				return this.diagnosisCode ?? (this.diagnosisCode = new FieldNodeList<CWE>(this.Segment, 19));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.20 field
		/// </summary>
		public FieldNodeList<XCN> PerformedByCode_20
		{
			get 
			{
				// FT1.20, FT1.21 and FT1.24 are all lists of XCN. Take care that 20, 21 and 24
				// stay with the performed-by, ordered-by and entered-by properties.
				return this.performedByCode ?? (this.performedByCode = new FieldNodeList<XCN>(this.Segment, 20));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.21 field
		/// </summary>
		public FieldNodeList<XCN> OrderedByCode_21
		{
			get 
			{
				return this.orderedByCode ?? (this.orderedByCode = new FieldNodeList<XCN>(this.Segment, 21));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.22 field
		/// </summary>
		public CP UnitCost_22
		{
			get 
			{
				// FT1.22 is a CP and is separate from the per-unit amount in FT1.12.
				return this.unitCost ?? (this.unitCost = new CP(22, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.23 field
		/// </summary>
		public EI FillerOrderNumber_23
		{
			get 
			{
				return this.fillerOrderNumber ?? (this.fillerOrderNumber = new EI(23, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.24 field
		/// </summary>
		public FieldNodeList<XCN> EnteredByCode_24
		{
			get 
			{
				return this.enteredByCode ?? (this.enteredByCode = new FieldNodeList<XCN>(this.Segment, 24));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.25 field
		/// </summary>
		public CNE ProcedureCode_25
		{
			get 
			{
				// FT1.25 is a single CNE while FT1.26, its modifier, is a list of CNE. Callers
				// reach the modifiers through the list only.
				return this.procedureCode ?? (this.procedureCode = new CNE(25, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.26 field
		/// </summary>
		public FieldNodeList<CNE> ProcedureCodeModifier_26
		{
			get 
			{
				// Like every property here, FT1.26 creates its list object once, on the first
				// read, and returns that same object on later reads.
				return this.procedureCodeModifier ?? (this.procedureCodeModifier = new FieldNodeList<CNE>(this.Segment, 26));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.27 field
		/// </summary>
		public CWE AdvancedBeneficiaryNoticeCode_27
		{
			get 
			{
				return this.advancedBeneficiaryNoticeCode ?? (this.advancedBeneficiaryNoticeCode = new CWE(27, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.28 field
		/// </summary>
		public CWE MedicallyNecessaryDuplicateProcedureReason_28
		{
			get 
			{
				return this.medicallyNecessaryDuplicateProcedureReason ?? (this.medicallyNecessaryDuplicateProcedureReason = new CWE(28, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.29 field
		/// </summary>
		public CWE NDCCode_29
		{
			get 
			{
				return this.ndcCode ?? (this.ndcCode = new CWE(29, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.30 field
		/// </summary>
		public CX PaymentReferenceID_30
		{
			get 
			{
				// FT1.30 is held as a CX, the only field of that type in this segment.
				return this.paymentReferenceID ?? (this.paymentReferenceID = new CX(30, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FT1.31 field
		/// </summary>
		public FieldNodeList<SI> TransactionReferenceKey_31
		{
			get 
			{
				// FT1.31 is a list of SI and the highest field mapped here. Extending the class
				// means adding a backing field and a getter in the same form.
				return this.transactionReferenceKey ?? (this.transactionReferenceKey = new FieldNodeList<SI>(this.Segment, 31));
			}
		}
	}
}
