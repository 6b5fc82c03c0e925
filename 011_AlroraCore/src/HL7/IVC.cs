/*
 * Maps the IVC segment's 30 field positions to read-only properties, each of which creates and
 * caches the object for its position. A getter reads its private field and only when that field is
 * null builds the typed object, sets its Field to the position number and its Segment to the value
 * inherited from BaseSegment, then stores and returns it. Callers therefore get the same instance
 * on every read of a property and change the field's content through that instance. Only position
 * 24 repeats; it is held as a FieldNodeList<NM> that receives the segment and position through its
 * constructor.
 */
namespace Alrora.Core.HL7
{
    public class IVC : BaseSegment
    {
        /// <summary>
        /// The string given to the base constructor is the segment name; the Segment value that
        /// every getter copies comes from the base class.
        /// </summary>
        public IVC() : base("IVC") { }

	    /// <summary>
	    /// Holds the EI for position 1 after the first read of ProviderInvoiceNumber_01 and stays
	    /// null while the property has never been read.
	    /// </summary>
	    private EI providerInvoiceNumber;
	    public EI ProviderInvoiceNumber_01
        {
            get
            {
				EI temp = this.providerInvoiceNumber;
				if (temp == null) {
					// Field 1 matches the _01 suffix, a pairing kept by every getter in this
					// class. Segment is copied once here, so a later reassignment of this.Segment
					// does not reach this object.
					temp = new EI(); temp.Field = 1; temp.Segment = this.Segment; 
				}
				// Caching the object is what lets a value set through one read survive to the
				// next; without this line each access would hand out a new, empty EI.
				this.providerInvoiceNumber = temp;
				return temp;
            }
        }
	    private EI payerInvoiceNumber;
	    public EI PayerInvoiceNumber_02
        {
            get
            {
				EI temp = this.payerInvoiceNumber;
				if (temp == null) {
					temp = new EI(); temp.Field = 2; temp.Segment = this.Segment; 
				}
				this.payerInvoiceNumber = temp;
				return temp;
            }
        }
	    private EI contractAgreementNumber;
	    public EI ContractAgreementNumber_03
        {
            get
            {
				EI temp = this.contractAgreementNumber;
				if (temp == null) {
					temp = new EI(); temp.Field = 3; temp.Segment = this.Segment; 
				}
				this.contractAgreementNumber = temp;
				return temp;
            }
        }
	    private IS invoiceControl;
	    public IS InvoiceControl_04
        {
            get
            {
				IS temp = this.invoiceControl;
				if (temp == null) {
					// Positions 4, 5, 6, 25, 28 and 29 are typed IS; this getter differs from the
					// EI ones above only in the class it creates.
					temp = new IS(); temp.Field = 4; temp.Segment = this.Segment; 
				}
				this.invoiceControl = temp;
				return temp;
            }
        }
	    private IS invoiceReason;
	    public IS InvoiceReason_05
        {
            get
            {
				IS temp = this.invoiceReason;
				if (temp == null) {
					temp = new IS(); temp.Field = 5; temp.Segment = this.Segment; 
				}
				this.invoiceReason = temp;
				return temp;
            }
        }
	    private IS invoiceType;
	    public IS InvoiceType_06
        {
            get
            {
				IS temp = this.invoiceType;
				if (temp == null) {
					temp = new IS(); temp.Field = 6; temp.Segment = this.Segment; 
				}
				this.invoiceType = temp;
				return temp;
            }
        }
	    private DTM invoiceDateTime;
	    public DTM InvoiceDateTime_07
        {
            get
            {
				DTM temp = this.invoiceDateTime;
				if (temp == null) {
					// DTM is used at positions 7 and 14. Example: the first read of
					// InvoiceDateTime_07 creates a DTM with Field 7, and a second read returns
					// that same DTM.
					temp = new DTM(); temp.Field = 7; temp.Segment = this.Segment; 
				}
				this.invoiceDateTime = temp;
				return temp;
            }
        }
	    private CP invoiceAmount;
	    public CP InvoiceAmount_08
        {
            get
            {
				CP temp = this.invoiceAmount;
				if (temp == null) {
					// The amounts at positions 8, 16, 17, 18, 21, 22 and 23 are all typed CP and
					// built the same way.
					temp = new CP(); temp.Field = 8; temp.Segment = this.Segment; 
				}
				this.invoiceAmount = temp;
				return temp;
            }
        }
	    private ST paymentTerms;
	    public ST PaymentTerms_09
        {
            get
            {
				ST temp = this.paymentTerms;
				if (temp == null) {
					temp = new ST(); temp.Field = 9; temp.Segment = this.Segment; 
				}
				this.paymentTerms = temp;
				return temp;
            }
        }
	    private XON providerOrganization;
	    public XON ProviderOrganization_10
        {
            get
            {
				XON temp = this.providerOrganization;
				if (temp == null) {
					// The provider and payer organizations at 10 and 11 are single XON values
					// here, not lists.
					temp = new XON(); temp.Field = 10; temp.Segment = this.Segment; 
				}
				this.providerOrganization = temp;
				return temp;
            }
        }
	    private XON payerOrganization;
	    public XON PayerOrganization_11
        {
            get
            {
				XON temp = this.payerOrganization;
				if (temp == null) {
					temp = new XON(); temp.Field = 11; temp.Segment = this.Segment; 
				}
				this.payerOrganization = temp;
				return temp;
            }
        }
	    private XCN attention;
	    public XCN Attention_12
        {
            get
            {
				XCN temp = this.attention;
				if (temp == null) {
					temp = new XCN(); temp.Field = 12; temp.Segment = this.Segment; 
				}
				this.attention = temp;
				return temp;
            }
        }
	    private ID lastInvoiceIndicator;
	    public ID LastInvoiceIndicator_13
        {
            get
            {
				ID temp = this.lastInvoiceIndicator;
				if (temp == null) {
					// Position 13 is the only one in this segment typed ID.
					temp = new ID(); temp.Field = 13; temp.Segment = this.Segment; 
				}
				this.lastInvoiceIndicator = temp;
				return temp;
            }
        }
	    private DTM invoiceBookingPeriod;
	    public DTM InvoiceBookingPeriod_14
        {
            get
            {
				DTM temp = this.invoiceBookingPeriod;
				if (temp == null) {
					temp = new DTM(); temp.Field = 14; temp.Segment = this.Segment; 
				}
				this.invoiceBookingPeriod = temp;
				return temp;
            }
        }
	    private ST origin;
	    public ST Origin_15
        {
            get
            {
				ST temp = this.origin;
				if (temp == null) {
					temp = new ST(); temp.Field = 15; temp.Segment = this.Segment; 
				}
				this.origin = temp;
				return temp;
            }
        }
	    private CP invoiceFixedAmount;
	    public CP InvoiceFixedAmount_16
        {
            get
            {
				CP temp = this.invoiceFixedAmount;
				if (temp == null) {
					temp = new CP(); temp.Field = 16; temp.Segment = this.Segment; 
				}
				this.invoiceFixedAmount = temp;
				return temp;
            }
        }
	    private CP specialCosts;
	    public CP SpecialCosts_17
        {
            get
            {
				CP temp = this.specialCosts;
				if (temp == null) {
					temp = new CP(); temp.Field = 17; temp.Segment = this.Segment; 
				}
				this.specialCosts = temp;
				return temp;
            }
        }
	    private CP amountForDoctorsTreatment;
	    public CP AmountForDoctorsTreatment_18
        {
            get
            {
				CP temp = this.amountForDoctorsTreatment;
				if (temp == null) {
					temp = new CP(); temp.Field = 18; temp.Segment = this.Segment; 
				}
				this.amountForDoctorsTreatment = temp;
				return temp;
            }
        }
	    private XCN responsiblePhysician;
	    public XCN ResponsiblePhysician_19
        {
            get
            {
				XCN temp = this.responsiblePhysician;
				if (temp == null) {
					temp = new XCN(); temp.Field = 19; temp.Segment = this.Segment; 
				}
				this.responsiblePhysician = temp;
				return temp;
            }
        }
	    private CX costCenter;
	    public CX CostCenter_20
        {
            get
            {
				CX temp = this.costCenter;
				if (temp == null) {
					// Position 20 is the only CX in this segment.
					temp = new CX(); temp.Field = 20; temp.Segment = this.Segment; 
				}
				this.costCenter = temp;
				return temp;
            }
        }
	    private CP invoicePrepaidAmount;
	    public CP InvoicePrepaidAmount_21
        {
            get
            {
				CP temp = this.invoicePrepaidAmount;
				if (temp == null) {
					temp = new CP(); temp.Field = 21; temp.Segment = this.Segment; 
				}
				this.invoicePrepaidAmount = temp;
				return temp;
            }
        }
	    private CP totalInvoiceAmountWithoutPrepaidAmount;
	    public CP TotalInvoiceAmountWithoutPrepaidAmount_22
        {
            get
            {
				CP temp = this.totalInvoiceAmountWithoutPrepaidAmount;
				if (temp == null) {
					temp = new CP(); temp.Field = 22; temp.Segment = this.Segment; 
				}
				this.totalInvoiceAmountWithoutPrepaidAmount = temp;
				return temp;
            }
        }
	    private CP totalAmountOfVat;
	    public CP Total_AmountOfVAT_23
        {
            get
            {
				// The property name Total_AmountOfVAT_23 and the backing field totalAmountOfVat
				// differ in form; the Field value 23 is what links the object to its position.
				CP temp = this.totalAmountOfVat;
				if (temp == null) {
					temp = new CP(); temp.Field = 23; temp.Segment = this.Segment; 
				}
				this.totalAmountOfVat = temp;
				return temp;
            }
        }
	    private FieldNodeList<NM> vatRatesApplied;
	    public FieldNodeList<NM> VAT_RatesApplied_24
        {
            get
            {
				FieldNodeList<NM> temp = this.vatRatesApplied;
				// This is the only repeating position in the segment: a FieldNodeList<NM> that
				// receives the segment and field number 24 through its constructor instead of
				// property assignments.
				if (temp == null) { temp = new FieldNodeList<NM>(this.Segment, 24); }
				// The list is cached like the single values, so all reads of VAT_RatesApplied_24
				// share one list.
				this.vatRatesApplied = temp;
				return temp;
            }
        }
	    private IS benefitGroup;
	    public IS BenefitGroup_25
        {
            get
            {
				IS temp = this.benefitGroup;
				if (temp == null) {
					temp = new IS(); temp.Field = 25; temp.Segment = this.Segment; 
				}
				this.benefitGroup = temp;
				return temp;
            }
        }
	    private ST providerTaxId;
	    public ST ProviderTaxID_26
        {
            get
            {
				ST temp = this.providerTaxId;
				if (temp == null) {
					// The tax identifiers at 26, 27 and 30 are plain ST values created on first
					// read.
					temp = new ST(); temp.Field = 26; temp.Segment = this.Segment; 
				}
				this.providerTaxId = temp;
				return temp;
            }
        }
	    private ST payerTaxId;
	    public ST PayerTaxID_27
        {
            get
            {
				ST temp = this.payerTaxId;
				if (temp == null) {
					temp = new ST(); temp.Field = 27; temp.Segment = this.Segment; 
				}
				this.payerTaxId = temp;
				return temp;
            }
        }
	    private IS providerTaxStatus;
	    public IS ProviderTaxStatus_28
        {
            get
            {
				IS temp = this.providerTaxStatus;
				if (temp == null) {
					temp = new IS(); temp.Field = 28; temp.Segment = this.Segment; 
				}
				this.providerTaxStatus = temp;
				return temp;
            }
        }
	    private IS payerTaxStatus;
	    public IS PayerTaxStatus_29
        {
            get
            {
				IS temp = this.payerTaxStatus;
				if (temp == null) {
					temp = new IS(); temp.Field = 29; temp.Segment = this.Segment; 
				}
				this.payerTaxStatus = temp;
				return temp;
            }
        }
	    private ST salesTaxId;
	    public ST SalesTaxID_30
        {
            get
            {
				ST temp = this.salesTaxId;
				if (temp == null) {
					// Position 30 is the highest this class exposes.
					temp = new ST(); temp.Field = 30; temp.Segment = this.Segment; 
				}
				this.salesTaxId = temp;
				return temp;
            }
        }
    }
}
