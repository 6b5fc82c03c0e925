/*
 * Exposes the 33 fields of the DRG segment as typed properties, numbered 1 to 33 with no gaps.
 * Each property pairs a backing field with a field object that knows its owner through Segment and
 * its slot through Position. A field object comes into being only when its property is first read,
 * and it takes whatever Segment holds at that moment. The constructor only hands "DRG" to
 * BaseSegment, so a new DRG carries no field objects until callers ask for them.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  DRG message segment
	/// </summary>
	public class DRG : BaseSegment
	{
        /// <summary>
        /// Each accessor builds its field object on first read and caches it, so repeated reads
        /// return the same instance. The number given to Position always equals the accessor's _NN
        /// suffix, and the segment is passed as Segment. A new field must keep the two numbers equal.
        /// </summary>
        private CNE diagnosticRelatedGroup;
        /// <summary>
        /// Reading this property creates only the CNE for position 1. The other 32 backing fields
        /// stay null until their own properties are read.
        /// </summary>
        public CNE DiagnosticRelatedGroup_01 => diagnosticRelatedGroup ?? (diagnosticRelatedGroup = new CNE { Position = 1, Segment = Segment });
        private DTM drgAssignedDateTime;
        public DTM DRGAssignedDateTime_02 => drgAssignedDateTime ?? (drgAssignedDateTime = new DTM { Position = 2, Segment = Segment });
        private ID drgApprovalIndicator;
        public ID DRGApprovalIndicator_03 => drgApprovalIndicator ?? (drgApprovalIndicator = new ID { Position = 3, Segment = Segment });
        private IS drgGrouperReviewCode;
        /// <summary>
        /// IS is used at positions 4, 8, 11, 17, 20 and 26 through 33. Each of those properties has
        /// its own backing field, so sharing a type never makes two positions share one object.
        /// </summary>
        public IS DRGGrouperReviewCode_04 => drgGrouperReviewCode ?? (drgGrouperReviewCode = new IS { Position = 4, Segment = Segment });
        private CWE outlierType;
        public CWE OutlierType_05 => outlierType ?? (outlierType = new CWE { Position = 5, Segment = Segment });
        private NM outlierDays;
        public NM OutlierDays_06 => outlierDays ?? (outlierDays = new NM { Position = 6, Segment = Segment });
        private CP outlierCost;
        public CP OutlierCost_07 => outlierCost ?? (outlierCost = new CP { Position = 7, Segment = Segment });
        private IS drgPayor;
        public IS DRGPayor_08 => drgPayor ?? (drgPayor = new IS { Position = 8, Segment = Segment });
        private CP outlierReimbursement;
        public CP OutlierReimbursement_09 => outlierReimbursement ?? (outlierReimbursement = new CP { Position = 9, Segment = Segment });
        private ID confidentialIndicator;
        public ID ConfidentialIndicator_10 => confidentialIndicator ?? (confidentialIndicator = new ID { Position = 10, Segment = Segment });
        private IS drgTransferType;
        public IS DRGTransferType_11 => drgTransferType ?? (drgTransferType = new IS { Position = 11, Segment = Segment });
        private XPN nameOfCoder;
        public XPN NameOfCoder_12 => nameOfCoder ?? (nameOfCoder = new XPN { Position = 12, Segment = Segment });
        private CWE grouperStatus;
        public CWE GrouperStatus_13 => grouperStatus ?? (grouperStatus = new CWE { Position = 13, Segment = Segment });
        private CWE pcclValueCode;
        public CWE PCCLValueCode_14 => pcclValueCode ?? (pcclValueCode = new CWE { Position = 14, Segment = Segment });
        private NM effectiveWeight;
        public NM EffectiveWeight_15 => effectiveWeight ?? (effectiveWeight = new NM { Position = 15, Segment = Segment });
        private MO monetaryAmount;
        /// <summary>
        /// MO appears at 16 and again at 21 through 24. Each money field gets its own position, so
        /// copying one of these lines without changing both the number and the backing field would
        /// bind two properties to the same slot.
        /// </summary>
        public MO MonetaryAmount_16 => monetaryAmount ?? (monetaryAmount = new MO { Position = 16, Segment = Segment });
        private IS statusPatient;
        public IS StatusPatient_17 => statusPatient ?? (statusPatient = new IS { Position = 17, Segment = Segment });
        private ST grouperSoftwareName;
        /// <summary>
        /// The software name at 18 and version at 19 are both ST and sit next to each other.
        /// Swapping their Position values would make each property read the other's data.
        /// </summary>
        public ST GrouperSoftwareName_18 => grouperSoftwareName ?? (grouperSoftwareName = new ST { Position = 18, Segment = Segment });
        private ST grouperSoftwareVersion;
        public ST GrouperSoftwareVersion_19 => grouperSoftwareVersion ?? (grouperSoftwareVersion = new ST { Position = 19, Segment = Segment });
        private IS statusFinancialCalculation;
        public IS StatusFinancialCalculation_20 => statusFinancialCalculation ?? (statusFinancialCalculation = new IS { Position = 20, Segment = Segment });
        private MO relativeDiscountSurcharge;
        public MO RelativeDiscountSurcharge_21 => relativeDiscountSurcharge ?? (relativeDiscountSurcharge = new MO { Position = 21, Segment = Segment });
        private MO basicCharge;
        public MO BasicCharge_22 => basicCharge ?? (basicCharge = new MO { Position = 22, Segment = Segment });
        private MO totalCharge;
        public MO TotalCharge_23 => totalCharge ?? (totalCharge = new MO { Position = 23, Segment = Segment });
        private MO discountSurcharge;
        public MO DiscountSurcharge_24 => discountSurcharge ?? (discountSurcharge = new MO { Position = 24, Segment = Segment });
        private NM calculatedDays;
        /// <summary>
        /// CalculatedDays at 25 is the third NM, after 6 and 15. It is separate from the MO block
        /// just before it.
        /// </summary>
        public NM CalculatedDays_25 => calculatedDays ?? (calculatedDays = new NM { Position = 25, Segment = Segment });
        private IS statusGender;
        public IS StatusGender_26 => statusGender ?? (statusGender = new IS { Position = 26, Segment = Segment });
        private IS statusAge;
        public IS StatusAge_27 => statusAge ?? (statusAge = new IS { Position = 27, Segment = Segment });
        private IS statusLengthOfStay;
        public IS StatusLengthOfStay_28 => statusLengthOfStay ?? (statusLengthOfStay = new IS { Position = 28, Segment = Segment });
        private IS statusSameDayFlag;
        public IS StatusSameDayFlag_29 => statusSameDayFlag ?? (statusSameDayFlag = new IS { Position = 29, Segment = Segment });
        private IS statusSeparationMode;
        public IS StatusSeparationMode_30 => statusSeparationMode ?? (statusSeparationMode = new IS { Position = 30, Segment = Segment });
        private IS statusWeightAtBirth;
        public IS StatusWeightAtBirth_31 => statusWeightAtBirth ?? (statusWeightAtBirth = new IS { Position = 31, Segment = Segment });
        private IS statusRespirationMinutes;
        public IS StatusRespirationMinutes_32 => statusRespirationMinutes ?? (statusRespirationMinutes = new IS { Position = 32, Segment = Segment });
        private IS statusAdmission;
        /// <summary>
        /// StatusAdmission at 33 is the highest position here. A new field would take 34, with its
        /// own backing field and a matching _34 suffix.
        /// </summary>
        public IS StatusAdmission_33 => statusAdmission ?? (statusAdmission = new IS { Position = 33, Segment = Segment });

	    /// <summary>
	    /// The base call runs before any property can be read, so Segment is set up by BaseSegment
	    /// before the first field object copies it into its Segment property.
	    /// </summary>
	    public DRG() : base("DRG")
	    {
	    }


	}

}
