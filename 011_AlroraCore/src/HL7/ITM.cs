/*
 * Exposes the fields of the ITM segment as read-only properties, one for each position from 1 to
 * 29, and each is backed by a private field that stays null until the property is first read. On
 * that first read the getter builds the object of the matching type, sets its Field to the
 * position number and its Segment to the value inherited from BaseSegment, caches it and returns
 * it. Later reads return the same cached object, so callers fill or inspect a field through the
 * returned object rather than by assigning the property. Positions 16, 18 and 28 repeat and are
 * held as FieldNodeList collections instead.
 */
namespace Alrora.Core.HL7
{
    public class ITM : BaseSegment
    {
        /// <summary>
        /// The literal passed to the base constructor is the segment name. The Segment value that
        /// each getter below copies into its new object comes from the base class.
        /// </summary>
        public ITM() : base("ITM") { }

	    /// <summary>
	    /// Null until ItemIdentifier_01 is first read; after that it holds the one EI instance that
	    /// every later read returns.
	    /// </summary>
	    private EI itemIdentifier;
	    public EI ItemIdentifier_01
        {
            get
            {
				// Reading the cache into a local lets the null check and the return use one
				// reference. On the first call temp is null and a new EI is built with Field 1; on
				// every later call the cached instance passes straight through.
				EI temp = this.itemIdentifier;
				if (temp == null) {
					// Field is set to 1 to match the _01 suffix, and every getter in this class
					// keeps that pairing, so a property's number and its Field value must change
					// together. Segment is copied at this moment, so reassigning this.Segment
					// later does not reach an accessor that already exists.
					temp = new EI(); temp.Field = 1; temp.Segment = this.Segment; 
				}
				// Writing temp back is what makes the object persist. Without it each read would
				// return a fresh, disconnected EI, and values set through one read would be gone
				// on the next.
				this.itemIdentifier = temp;
				return temp;
            }
        }
	    private ST itemDescription;
	    public ST ItemDescription_02
        {
            get
            {
				ST temp = this.itemDescription;
				if (temp == null) {
					temp = new ST(); temp.Field = 2; temp.Segment = this.Segment; 
				}
				this.itemDescription = temp;
				return temp;
            }
        }
	    private CWE itemStatus;
	    public CWE ItemStatus_03
        {
            get
            {
				CWE temp = this.itemStatus;
				if (temp == null) {
					// Example: reading ItemStatus_03 twice yields the same CWE, whose Field is 3,
					// so data set on the first result is visible through the second.
					temp = new CWE(); temp.Field = 3; temp.Segment = this.Segment; 
				}
				this.itemStatus = temp;
				return temp;
            }
        }
	    private CWE itemType;
	    public CWE ItemType_04
        {
            get
            {
				CWE temp = this.itemType;
				if (temp == null) {
					temp = new CWE(); temp.Field = 4; temp.Segment = this.Segment; 
				}
				this.itemType = temp;
				return temp;
            }
        }
	    private CWE itemCategory;
	    public CWE ItemCategory_05
        {
            get
            {
				CWE temp = this.itemCategory;
				if (temp == null) {
					temp = new CWE(); temp.Field = 5; temp.Segment = this.Segment; 
				}
				this.itemCategory = temp;
				return temp;
            }
        }
	    private CNE subjectToExpirationIndicator;
	    public CNE SubjectToExpirationIndicator_06
        {
            get
            {
				CNE temp = this.subjectToExpirationIndicator;
				if (temp == null) {
					// Every field named as an indicator in this segment (6, 11, 14, 17, 22, 23, 24
					// and 26) is typed CNE, while coded fields such as 3, 4, 5 and 12 are CWE. The
					// type named here decides which class is created and handed to callers.
					temp = new CNE(); temp.Field = 6; temp.Segment = this.Segment; 
				}
				this.subjectToExpirationIndicator = temp;
				return temp;
            }
        }
	    private EI manufacturerIdentifier;
	    public EI ManufacturerIdentifier_07
        {
            get
            {
				EI temp = this.manufacturerIdentifier;
				if (temp == null) {
					temp = new EI(); temp.Field = 7; temp.Segment = this.Segment; 
				}
				this.manufacturerIdentifier = temp;
				return temp;
            }
        }
	    private ST manufacturerName;
	    public ST ManufacturerName_08
        {
            get
            {
				ST temp = this.manufacturerName;
				if (temp == null) {
					temp = new ST(); temp.Field = 8; temp.Segment = this.Segment; 
				}
				this.manufacturerName = temp;
				return temp;
            }
        }
	    private ST manufacturerCatalogNumber;
	    public ST ManufacturerCatalogNumber_09
        {
            get
            {
				ST temp = this.manufacturerCatalogNumber;
				if (temp == null) {
					temp = new ST(); temp.Field = 9; temp.Segment = this.Segment; 
				}
				this.manufacturerCatalogNumber = temp;
				return temp;
            }
        }
	    private CWE manufacturerLabelerIdentificationCode;
	    public CWE ManufacturerLabelerIdentificationCode_10
        {
            get
            {
				CWE temp = this.manufacturerLabelerIdentificationCode;
				if (temp == null) {
					temp = new CWE(); temp.Field = 10; temp.Segment = this.Segment; 
				}
				this.manufacturerLabelerIdentificationCode = temp;
				return temp;
            }
        }
	    private CNE patientChargeableIndicator;
	    public CNE PatientChargeableIndicator_11
        {
            get
            {
				CNE temp = this.patientChargeableIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 11; temp.Segment = this.Segment; 
				}
				this.patientChargeableIndicator = temp;
				return temp;
            }
        }
	    private CWE transactionCode;
	    public CWE TransactionCode_12
        {
            get
            {
				CWE temp = this.transactionCode;
				if (temp == null) {
					temp = new CWE(); temp.Field = 12; temp.Segment = this.Segment; 
				}
				this.transactionCode = temp;
				return temp;
            }
        }
	    /// <summary>
	    /// The backing field name drops the underscore that the property name carries; the Field
	    /// number 13 is what ties the object to its position.
	    /// </summary>
	    private CP transactionAmountUnit;
	    public CP TransactionAmount_Unit_13
        {
            get
            {
				CP temp = this.transactionAmountUnit;
				if (temp == null) {
					temp = new CP(); temp.Field = 13; temp.Segment = this.Segment; 
				}
				this.transactionAmountUnit = temp;
				return temp;
            }
        }
	    private CNE stockedItemIndicator;
	    public CNE StockedItemIndicator_14
        {
            get
            {
				CNE temp = this.stockedItemIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 14; temp.Segment = this.Segment; 
				}
				this.stockedItemIndicator = temp;
				return temp;
            }
        }
	    private CWE supplyRiskCodes;
	    public CWE SupplyRiskCodes_15
        {
            get
            {
				CWE temp = this.supplyRiskCodes;
				if (temp == null) {
					temp = new CWE(); temp.Field = 15; temp.Segment = this.Segment; 
				}
				this.supplyRiskCodes = temp;
				return temp;
            }
        }
	    /// <summary>
	    /// Backing store for repeating position 16: null until first read, then one
	    /// FieldNodeList&lt;XON&gt; shared by all reads.
	    /// </summary>
	    private FieldNodeList<XON> approvingRegulatoryAgency;
	    public FieldNodeList<XON> ApprovingRegulatoryAgency_16
        {
            get
            {
				FieldNodeList<XON> temp = this.approvingRegulatoryAgency;
				// Unlike the single-value getters, the list receives the segment and field number
				// through its constructor rather than through property assignments.
				if (temp == null) { temp = new FieldNodeList<XON>(this.Segment, 16); }
				this.approvingRegulatoryAgency = temp;
				return temp;
            }
        }
	    private CNE latexIndicator;
	    public CNE LatexIndicator_17
        {
            get
            {
				CNE temp = this.latexIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 17; temp.Segment = this.Segment; 
				}
				this.latexIndicator = temp;
				return temp;
            }
        }
	    private FieldNodeList<CWE> rulingAct;
	    public FieldNodeList<CWE> RulingAct_18
        {
            get
            {
				FieldNodeList<CWE> temp = this.rulingAct;
				// Same lazy pattern for repeating position 18; the element type comes from the
				// generic argument, here CWE.
				if (temp == null) { temp = new FieldNodeList<CWE>(this.Segment, 18); }
				this.rulingAct = temp;
				return temp;
            }
        }
	    private IS itemNaturalAccountCode;
	    public IS ItemNaturalAccountCode_19
        {
            get
            {
				IS temp = this.itemNaturalAccountCode;
				if (temp == null) {
					temp = new IS(); temp.Field = 19; temp.Segment = this.Segment; 
				}
				this.itemNaturalAccountCode = temp;
				return temp;
            }
        }
	    private NM approvedToBuyQuantity;
	    public NM ApprovedToBuyQuantity_20
        {
            get
            {
				NM temp = this.approvedToBuyQuantity;
				if (temp == null) {
					// Quantity at 20 is NM and price at 21 is MO; the two getters differ only in
					// the class they build.
					temp = new NM(); temp.Field = 20; temp.Segment = this.Segment; 
				}
				this.approvedToBuyQuantity = temp;
				return temp;
            }
        }
	    private MO approvedToBuyPrice;
	    public MO ApprovedToBuyPrice_21
        {
            get
            {
				MO temp = this.approvedToBuyPrice;
				if (temp == null) {
					temp = new MO(); temp.Field = 21; temp.Segment = this.Segment; 
				}
				this.approvedToBuyPrice = temp;
				return temp;
            }
        }
	    private CNE taxableItemIndicator;
	    public CNE TaxableItemIndicator_22
        {
            get
            {
				CNE temp = this.taxableItemIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 22; temp.Segment = this.Segment; 
				}
				this.taxableItemIndicator = temp;
				return temp;
            }
        }
	    private CNE freightChargeIndicator;
	    public CNE FreightChargeIndicator_23
        {
            get
            {
				CNE temp = this.freightChargeIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 23; temp.Segment = this.Segment; 
				}
				this.freightChargeIndicator = temp;
				return temp;
            }
        }
	    private CNE itemSetIndicator;
	    public CNE ItemSetIndicator_24
        {
            get
            {
				CNE temp = this.itemSetIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 24; temp.Segment = this.Segment; 
				}
				this.itemSetIndicator = temp;
				return temp;
            }
        }
	    private EI itemSetIdentifier;
	    public EI ItemSetIdentifier_25
        {
            get
            {
				EI temp = this.itemSetIdentifier;
				if (temp == null) {
					temp = new EI(); temp.Field = 25; temp.Segment = this.Segment; 
				}
				this.itemSetIdentifier = temp;
				return temp;
            }
        }
	    private CNE trackDepartmentUsageIndicator;
	    public CNE TrackDepartmentUsageIndicator_26
        {
            get
            {
				CNE temp = this.trackDepartmentUsageIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 26; temp.Segment = this.Segment; 
				}
				this.trackDepartmentUsageIndicator = temp;
				return temp;
            }
        }
	    private CNE procedureCode;
	    public CNE ProcedureCode_27
        {
            get
            {
				CNE temp = this.procedureCode;
				if (temp == null) {
					temp = new CNE(); temp.Field = 27; temp.Segment = this.Segment; 
				}
				this.procedureCode = temp;
				return temp;
            }
        }
	    private FieldNodeList<CNE> procedureCodeModifier;
	    public FieldNodeList<CNE> ProcedureCodeModifier_28
        {
            get
            {
				FieldNodeList<CNE> temp = this.procedureCodeModifier;
				// The third and last repeating position of this segment, 28, is built the same way
				// with CNE elements.
				if (temp == null) { temp = new FieldNodeList<CNE>(this.Segment, 28); }
				this.procedureCodeModifier = temp;
				return temp;
            }
        }
	    private CWE specialHandlingCode;
	    public CWE SpecialHandlingCode_29
        {
            get
            {
				CWE temp = this.specialHandlingCode;
				if (temp == null) {
					// Position 29 is the highest this class exposes, so no property here reaches a
					// position above it.
					temp = new CWE(); temp.Field = 29; temp.Segment = this.Segment; 
				}
				this.specialHandlingCode = temp;
				return temp;
            }
        }
    }
}
