namespace Alrora.Core.HL7
{

	/// <summary>
	///  DRG message segment
	/// </summary>
	public class DRG : BaseSegment
	{
        /// <summary>
        /// Each accessor builds its field object on first read and caches it, so repeated reads
        /// return the same instance. The number given to fyk always equals the accessor's _NN
        /// suffix, and Segment is passed as fym. A new field must keep the two numbers equal.
        /// </summary>
        private CNE diagnosticRelatedGroup;
        /// <summary>
        /// Position 1 comes right after the segment name "DRG" given to the base constructor.
        /// </summary>
        public CNE DiagnosticRelatedGroup_01 => diagnosticRelatedGroup ?? (diagnosticRelatedGroup = new CNE { fyk = 1, fym = Segment });
        private DTM drgAssignedDateTime;
        public DTM DRGAssignedDateTime_02 => drgAssignedDateTime ?? (drgAssignedDateTime = new DTM { fyk = 2, fym = Segment });
        private ID drgApprovalIndicator;
        public ID DRGApprovalIndicator_03 => drgApprovalIndicator ?? (drgApprovalIndicator = new ID { fyk = 3, fym = Segment });
        private IS drgGrouperReviewCode;
        public IS DRGGrouperReviewCode_04 => drgGrouperReviewCode ?? (drgGrouperReviewCode = new IS { fyk = 4, fym = Segment });
        private CWE outlierType;
        public CWE OutlierType_05 => outlierType ?? (outlierType = new CWE { fyk = 5, fym = Segment });
        private NM outlierDays;
        /// <summary>
        /// OutlierDays and CalculatedDays (25) are both NM but sit at different positions, so they
        /// must not share a backing field.
        /// </summary>
        public NM OutlierDays_06 => outlierDays ?? (outlierDays = new NM { fyk = 6, fym = Segment });
        private CP outlierCost;
        public CP OutlierCost_07 => outlierCost ?? (outlierCost = new CP { fyk = 7, fym = Segment });
        private IS drgPayor;
        public IS DRGPayor_08 => drgPayor ?? (drgPayor = new IS { fyk = 8, fym = Segment });
        private CP outlierReimbursement;
        public CP OutlierReimbursement_09 => outlierReimbursement ?? (outlierReimbursement = new CP { fyk = 9, fym = Segment });
        private ID confidentialIndicator;
        public ID ConfidentialIndicator_10 => confidentialIndicator ?? (confidentialIndicator = new ID { fyk = 10, fym = Segment });
        private IS drgTransferType;
        public IS DRGTransferType_11 => drgTransferType ?? (drgTransferType = new IS { fyk = 11, fym = Segment });
        private XPN nameOfCoder;
        public XPN NameOfCoder_12 => nameOfCoder ?? (nameOfCoder = new XPN { fyk = 12, fym = Segment });
        private CWE grouperStatus;
        public CWE GrouperStatus_13 => grouperStatus ?? (grouperStatus = new CWE { fyk = 13, fym = Segment });
        private CWE pcclValueCode;
        public CWE PCCLValueCode_14 => pcclValueCode ?? (pcclValueCode = new CWE { fyk = 14, fym = Segment });
        private NM effectiveWeight;
        public NM EffectiveWeight_15 => effectiveWeight ?? (effectiveWeight = new NM { fyk = 15, fym = Segment });
        /// <summary>
        /// MonetaryAmount and positions 21 to 24 are all MO. Only the number passed in tells them
        /// apart, so a copied line must have its number changed.
        /// </summary>
        private MO monetaryAmount;
        public MO MonetaryAmount_16 => monetaryAmount ?? (monetaryAmount = new MO { fyk = 16, fym = Segment });
        /// <summary>
        /// Positions 17 and 26 to 33 are all IS status fields. Renumbering one of them reads a
        /// different field of the same type without any compile error.
        /// </summary>
        private IS statusPatient;
        public IS StatusPatient_17 => statusPatient ?? (statusPatient = new IS { fyk = 17, fym = Segment });
        private ST grouperSoftwareName;
        public ST GrouperSoftwareName_18 => grouperSoftwareName ?? (grouperSoftwareName = new ST { fyk = 18, fym = Segment });
        /// <summary>
        /// The software name (18) and version (19) are separate ST fields. Swapping their numbers
        /// still compiles.
        /// </summary>
        private ST grouperSoftwareVersion;
        public ST GrouperSoftwareVersion_19 => grouperSoftwareVersion ?? (grouperSoftwareVersion = new ST { fyk = 19, fym = Segment });
        private IS statusFinancialCalculation;
        public IS StatusFinancialCalculation_20 => statusFinancialCalculation ?? (statusFinancialCalculation = new IS { fyk = 20, fym = Segment });
        private MO relativeDiscountSurcharge;
        public MO RelativeDiscountSurcharge_21 => relativeDiscountSurcharge ?? (relativeDiscountSurcharge = new MO { fyk = 21, fym = Segment });
        private MO basicCharge;
        public MO BasicCharge_22 => basicCharge ?? (basicCharge = new MO { fyk = 22, fym = Segment });
        private MO totalCharge;
        public MO TotalCharge_23 => totalCharge ?? (totalCharge = new MO { fyk = 23, fym = Segment });
        private MO discountSurcharge;
        public MO DiscountSurcharge_24 => discountSurcharge ?? (discountSurcharge = new MO { fyk = 24, fym = Segment });
        private NM calculatedDays;
        public NM CalculatedDays_25 => calculatedDays ?? (calculatedDays = new NM { fyk = 25, fym = Segment });
        private IS statusGender;
        public IS StatusGender_26 => statusGender ?? (statusGender = new IS { fyk = 26, fym = Segment });
        private IS statusAge;
        public IS StatusAge_27 => statusAge ?? (statusAge = new IS { fyk = 27, fym = Segment });
        private IS statusLengthOfStay;
        public IS StatusLengthOfStay_28 => statusLengthOfStay ?? (statusLengthOfStay = new IS { fyk = 28, fym = Segment });
        private IS statusSameDayFlag;
        public IS StatusSameDayFlag_29 => statusSameDayFlag ?? (statusSameDayFlag = new IS { fyk = 29, fym = Segment });
        private IS statusSeparationMode;
        public IS StatusSeparationMode_30 => statusSeparationMode ?? (statusSeparationMode = new IS { fyk = 30, fym = Segment });
        private IS statusWeightAtBirth;
        public IS StatusWeightAtBirth_31 => statusWeightAtBirth ?? (statusWeightAtBirth = new IS { fyk = 31, fym = Segment });
        private IS statusRespirationMinutes;
        public IS StatusRespirationMinutes_32 => statusRespirationMinutes ?? (statusRespirationMinutes = new IS { fyk = 32, fym = Segment });
        private IS statusAdmission;
        public IS StatusAdmission_33 => statusAdmission ?? (statusAdmission = new IS { fyk = 33, fym = Segment });

	    /// <summary>
	    /// The literal "DRG" passed to the base constructor has to match the class name.
	    /// </summary>
	    public DRG() : base("DRG")
	    {
	    }


	}

}
