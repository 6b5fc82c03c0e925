/*
 * Provides the IVT segment's 26 field positions as read-only properties; each creates its typed
 * object the first time it is read and returns that cached object from then on. Single-value
 * getters set the new object's Field to the position and its Segment to the inherited value, while
 * the repeating positions 7 and 19 are FieldNodeList<EI> instances given the segment and position
 * in their constructor. Positions 11, 12 and 13 carry the same names and types as in ITM, but the
 * stocked item indicator sits at 15 here rather than 14, so code moved between the two classes
 * must keep each class's own numbers.
 */
namespace Alrora.Core.HL7
{
    public class IVT : BaseSegment
    {
        /// <summary>
        /// As in the other segment classes, the literal names the segment for the base class, which
        /// supplies the Segment value copied by the getters.
        /// </summary>
        public IVT() : base("IVT") { }

	    /// <summary>
	    /// Backing store for SetId_IVT_01, typed SI; it stays null until the first read.
	    /// </summary>
	    private SI setId;
	    public SI SetId_IVT_01
        {
            get
            {
				SI temp = this.setId;
				if (temp == null) {
					// Field 1 mirrors the _01 suffix, as in every getter of this class; the
					// Segment copied here is the value at the time of first access.
					temp = new SI(); temp.Field = 1; temp.Segment = this.Segment; 
				}
				// Storing the object makes every read return one shared SI, so values set through
				// it persist.
				this.setId = temp;
				return temp;
            }
        }
	    private EI inventoryLocationIdentifier;
	    public EI InventoryLocationIdentifier_02
        {
            get
            {
				EI temp = this.inventoryLocationIdentifier;
				if (temp == null) {
					temp = new EI(); temp.Field = 2; temp.Segment = this.Segment; 
				}
				this.inventoryLocationIdentifier = temp;
				return temp;
            }
        }
	    private ST inventoryLocationName;
	    public ST InventoryLocationName_03
        {
            get
            {
				ST temp = this.inventoryLocationName;
				if (temp == null) {
					temp = new ST(); temp.Field = 3; temp.Segment = this.Segment; 
				}
				this.inventoryLocationName = temp;
				return temp;
            }
        }
	    private EI sourceLocationIdentifier;
	    public EI SourceLocationIdentifier_04
        {
            get
            {
				EI temp = this.sourceLocationIdentifier;
				if (temp == null) {
					temp = new EI(); temp.Field = 4; temp.Segment = this.Segment; 
				}
				this.sourceLocationIdentifier = temp;
				return temp;
            }
        }
	    private ST sourceLocationName;
	    public ST SourceLocationName_05
        {
            get
            {
				ST temp = this.sourceLocationName;
				if (temp == null) {
					temp = new ST(); temp.Field = 5; temp.Segment = this.Segment; 
				}
				this.sourceLocationName = temp;
				return temp;
            }
        }
	    private CWE itemStatus;
	    public CWE ItemStatus_06
        {
            get
            {
				CWE temp = this.itemStatus;
				if (temp == null) {
					// ItemStatus is position 6 here but position 3 in ITM; the number comes from
					// this class, not from the property name.
					temp = new CWE(); temp.Field = 6; temp.Segment = this.Segment; 
				}
				this.itemStatus = temp;
				return temp;
            }
        }
	    private FieldNodeList<EI> binLocationIdentifier;
	    public FieldNodeList<EI> BinLocationIdentifier_07
        {
            get
            {
				FieldNodeList<EI> temp = this.binLocationIdentifier;
				// Bin locations repeat, so the list is bound to the segment and position 7 through
				// its constructor.
				if (temp == null) { temp = new FieldNodeList<EI>(this.Segment, 7); }
				this.binLocationIdentifier = temp;
				return temp;
            }
        }
	    private CWE orderPackaging;
	    public CWE OrderPackaging_08
        {
            get
            {
				CWE temp = this.orderPackaging;
				if (temp == null) {
					temp = new CWE(); temp.Field = 8; temp.Segment = this.Segment; 
				}
				this.orderPackaging = temp;
				return temp;
            }
        }
	    private CWE issuePackaging;
	    public CWE IssuePackaging_09
        {
            get
            {
				CWE temp = this.issuePackaging;
				if (temp == null) {
					temp = new CWE(); temp.Field = 9; temp.Segment = this.Segment; 
				}
				this.issuePackaging = temp;
				return temp;
            }
        }
	    private EI defaultInventoryAssetAccount;
	    public EI DefaultInventoryAssetAccount_10
        {
            get
            {
				EI temp = this.defaultInventoryAssetAccount;
				if (temp == null) {
					temp = new EI(); temp.Field = 10; temp.Segment = this.Segment; 
				}
				this.defaultInventoryAssetAccount = temp;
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
	    private CP transactionAmountUnit;
	    public CP TransactionAmount_Unit_13
        {
            get
            {
				CP temp = this.transactionAmountUnit;
				if (temp == null) {
					// The same example holds for every single-value getter: the first read of
					// TransactionAmount_Unit_13 creates a CP with Field 13, and later reads return
					// that CP.
					temp = new CP(); temp.Field = 13; temp.Segment = this.Segment; 
				}
				this.transactionAmountUnit = temp;
				return temp;
            }
        }
	    private CWE itemImportanceCode;
	    public CWE ItemImportanceCode_14
        {
            get
            {
				CWE temp = this.itemImportanceCode;
				if (temp == null) {
					temp = new CWE(); temp.Field = 14; temp.Segment = this.Segment; 
				}
				this.itemImportanceCode = temp;
				return temp;
            }
        }
	    private CNE stockedItemIndicator;
	    public CNE StockedItemIndicator_15
        {
            get
            {
				CNE temp = this.stockedItemIndicator;
				if (temp == null) {
					// The stocked item indicator is at 15 in this segment versus 14 in ITM.
					temp = new CNE(); temp.Field = 15; temp.Segment = this.Segment; 
				}
				this.stockedItemIndicator = temp;
				return temp;
            }
        }
	    private CNE consignmentItemIndicator;
	    public CNE ConsignmentItemIndicator_16
        {
            get
            {
				CNE temp = this.consignmentItemIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 16; temp.Segment = this.Segment; 
				}
				this.consignmentItemIndicator = temp;
				return temp;
            }
        }
	    private CNE reusableItemIndicator;
	    public CNE ReusableItemIndicator_17
        {
            get
            {
				CNE temp = this.reusableItemIndicator;
				if (temp == null) {
					temp = new CNE(); temp.Field = 17; temp.Segment = this.Segment; 
				}
				this.reusableItemIndicator = temp;
				return temp;
            }
        }
	    private CP reusableCost;
	    public CP ReusableCost_18
        {
            get
            {
				CP temp = this.reusableCost;
				if (temp == null) {
					temp = new CP(); temp.Field = 18; temp.Segment = this.Segment; 
				}
				this.reusableCost = temp;
				return temp;
            }
        }
	    private FieldNodeList<EI> substituteItemIdentifier;
	    public FieldNodeList<EI> SubstituteItemIdentifier_19
        {
            get
            {
				FieldNodeList<EI> temp = this.substituteItemIdentifier;
				// Position 19 is the second repeating field, also a list of EI;
				// Latex_FreeSubstituteItemIdentifier_20 just below is a single EI, not a list.
				if (temp == null) { temp = new FieldNodeList<EI>(this.Segment, 19); }
				this.substituteItemIdentifier = temp;
				return temp;
            }
        }
	    private EI latexFreeSubstituteItemIdentifier;
	    public EI Latex_FreeSubstituteItemIdentifier_20
        {
            get
            {
				EI temp = this.latexFreeSubstituteItemIdentifier;
				if (temp == null) {
					temp = new EI(); temp.Field = 20; temp.Segment = this.Segment; 
				}
				this.latexFreeSubstituteItemIdentifier = temp;
				return temp;
            }
        }
	    private CWE recommendedReorderTheory;
	    public CWE RecommendedReorderTheory_21
        {
            get
            {
				CWE temp = this.recommendedReorderTheory;
				if (temp == null) {
					temp = new CWE(); temp.Field = 21; temp.Segment = this.Segment; 
				}
				this.recommendedReorderTheory = temp;
				return temp;
            }
        }
	    private NM recommendedSafetyStockDays;
	    public NM RecommendedSafetyStockDays_22
        {
            get
            {
				NM temp = this.recommendedSafetyStockDays;
				if (temp == null) {
					// Positions 22 through 25 are NM values built the same way, each with its own
					// position as Field.
					temp = new NM(); temp.Field = 22; temp.Segment = this.Segment; 
				}
				this.recommendedSafetyStockDays = temp;
				return temp;
            }
        }
	    private NM recommendedMaximumDaysInventory;
	    public NM RecommendedMaximumDaysInventory_23
        {
            get
            {
				NM temp = this.recommendedMaximumDaysInventory;
				if (temp == null) {
					temp = new NM(); temp.Field = 23; temp.Segment = this.Segment; 
				}
				this.recommendedMaximumDaysInventory = temp;
				return temp;
            }
        }
	    private NM recommendedOrderPoint;
	    public NM RecommendedOrderPoint_24
        {
            get
            {
				NM temp = this.recommendedOrderPoint;
				if (temp == null) {
					temp = new NM(); temp.Field = 24; temp.Segment = this.Segment; 
				}
				this.recommendedOrderPoint = temp;
				return temp;
            }
        }
	    private NM recommendedOrderAmount;
	    public NM RecommendedOrderAmount_25
        {
            get
            {
				NM temp = this.recommendedOrderAmount;
				if (temp == null) {
					temp = new NM(); temp.Field = 25; temp.Segment = this.Segment; 
				}
				this.recommendedOrderAmount = temp;
				return temp;
            }
        }
	    private CNE operatingRoomParLevelIndicator;
	    public CNE OperatingRoomParLevelIndicator_26
        {
            get
            {
				CNE temp = this.operatingRoomParLevelIndicator;
				if (temp == null) {
					// Position 26 is the last this class exposes.
					temp = new CNE(); temp.Field = 26; temp.Segment = this.Segment; 
				}
				this.operatingRoomParLevelIndicator = temp;
				return temp;
            }
        }
    }
}
