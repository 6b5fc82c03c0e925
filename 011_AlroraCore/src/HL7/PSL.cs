/*
 * Provides typed accessors for the fields of an HL7 PSL (product/service line item) segment built
 * on BaseSegment. The constructor names the segment by its identifier. On its first read, each
 * property builds an accessor object for one field position, tags it with that 1-based field
 * number and the inherited Segment value, and caches it in a private field. Later reads return the
 * cached object, so callers can read or set the same field through repeated property access
 * without creating new objects. Five positions are handled as FieldNodeList objects, which receive
 * the same Segment and field number through their constructor instead.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// Exposes 48 field accessors, numbered 1 to 48 with no gaps. The number after the last
    /// underscore in each property name is the Item value it sets, so PSL-7 is reached through
    /// ProductServiceCode_07.
    /// </summary>
    public class PSL : BaseSegment
    {
        /// <summary>
        /// Backing fields for the lazy properties below. Each stays null until its property is
        /// first read and is assigned nowhere else, so once an accessor is created it lives as long
        /// as this PSL instance.
        /// </summary>
        private EI providerProductServiceLineItemNumber;
        private EI payerProductServiceLineItemNumber;
        private SI productServiceLineItemSequenceNumber;
        private EI providerTrackingId;
        private EI payerTrackingId;
        private CWE productServiceLineItemStatus;
        private CWE productServiceCode;
        /// <summary>
        /// The FieldNodeList fields cover positions 8, 17, 18, 19 and 20. They are built through
        /// the list's constructor rather than with Item and Segment initializers.
        /// </summary>
        private FieldNodeList<CWE> productServiceCodeModifier;
        private ST productServiceCodeDescription;
        private DTM productServiceEffectiveDate;
        private DTM productServiceExpirationDate;
        private CQ productServiceQuantity;
        private CP productServiceUnitCost;
        private NM numberOfItemsPerUnit;
        private CP productServiceGrossAmount;
        private CP productServiceBilledAmount;
        private FieldNodeList<IS> productServiceClarificationCodeType;
        private FieldNodeList<ST> productServiceClarificationCodeValue;
        private FieldNodeList<EI> healthDocumentReferenceIdentifier;
        private FieldNodeList<IS> processingConsiderationCode;
        private ID restrictedDisclosureIndicator;
        private CWE relatedProductServiceCodeIndicator;
        private CP productServiceAmountForPhysician;
        private NM productServiceCostFactor;
        private CX costCenter;
        private DR billingPeriod;
        private NM daysWithoutBilling;
        private NM sessionNo;
        private XCN executingPhysicianId;
        private XCN responsiblePhysicianId;
        private CWE roleExecutingPhysician;
        private CWE medicalRoleExecutingPhysician;
        private CWE sideOfBody;
        private NM numberOfTpsPp;
        private CP tpValuePp;
        private NM internalScalingFactorPp;
        private NM externalScalingFactorPp;
        private CP amountPp;
        private NM numberOfTpsTechnicalPart;
        private CP tpValueTechnicalPart;
        private NM internalScalingFactorTechnicalPart;
        private NM externalScalingFactorTechnicalPart;
        private CP amountTechnicalPart;
        private CP totalAmountProfessionalPartTechnicalPart;
        private NM vatRate;
        private ID mainService;
        private ID validation;
        private ST comment;

        /// <summary>
        /// Passes the segment identifier "PSL" to BaseSegment and does nothing else, so no field
        /// accessor exists until its property is read.
        /// </summary>
        public PSL() : base("PSL") { }

        /// <summary>
        /// On the first read, providerProductServiceLineItemNumber is null, so an EI is built with
        /// Item = 1 and the current Segment, stored, and returned. A second read finds the field
        /// set and returns that same EI. Because Segment is copied at that moment, the value
        /// Segment holds when a property is first read is the one its accessor keeps.
        /// </summary>
        public EI ProviderProductServiceLineItemNumber_01 { get { return providerProductServiceLineItemNumber ?? (providerProductServiceLineItemNumber = new EI { Item = 1, Segment = Segment }); } }
        public EI PayerProductServiceLineItemNumber_02 { get { return payerProductServiceLineItemNumber ?? (payerProductServiceLineItemNumber = new EI { Item = 2, Segment = Segment }); } }
        public SI ProductServiceLineItemSequenceNumber_03 { get { return productServiceLineItemSequenceNumber ?? (productServiceLineItemSequenceNumber = new SI { Item = 3, Segment = Segment }); } }
        public EI ProviderTrackingID_04 { get { return providerTrackingId ?? (providerTrackingId = new EI { Item = 4, Segment = Segment }); } }
        public EI PayerTrackingID_05 { get { return payerTrackingId ?? (payerTrackingId = new EI { Item = 5, Segment = Segment }); } }
        public CWE ProductServiceLineItemStatus_06 { get { return productServiceLineItemStatus ?? (productServiceLineItemStatus = new CWE { Item = 6, Segment = Segment }); } }
        public CWE ProductServiceCode_07 { get { return productServiceCode ?? (productServiceCode = new CWE { Item = 7, Segment = Segment }); } }
        /// <summary>
        /// Unlike the single-value properties, the list takes Segment and the field number as
        /// constructor arguments, here (Segment, 8). Keep that argument order when adding another
        /// list-valued field.
        /// </summary>
        public FieldNodeList<CWE> ProductServiceCodeModifier_08 { get { return productServiceCodeModifier ?? (productServiceCodeModifier = new FieldNodeList<CWE>(Segment, 8)); } }
        public ST ProductServiceCodeDescription_09 { get { return productServiceCodeDescription ?? (productServiceCodeDescription = new ST { Item = 9, Segment = Segment }); } }
        public DTM ProductServiceEffectiveDate_10 { get { return productServiceEffectiveDate ?? (productServiceEffectiveDate = new DTM { Item = 10, Segment = Segment }); } }
        public DTM ProductServiceExpirationDate_11 { get { return productServiceExpirationDate ?? (productServiceExpirationDate = new DTM { Item = 11, Segment = Segment }); } }
        public CQ ProductServiceQuantity_12 { get { return productServiceQuantity ?? (productServiceQuantity = new CQ { Item = 12, Segment = Segment }); } }
        public CP ProductServiceUnitCost_13 { get { return productServiceUnitCost ?? (productServiceUnitCost = new CP { Item = 13, Segment = Segment }); } }
        public NM NumberOfItemsPerUnit_14 { get { return numberOfItemsPerUnit ?? (numberOfItemsPerUnit = new NM { Item = 14, Segment = Segment }); } }
        public CP ProductServiceGrossAmount_15 { get { return productServiceGrossAmount ?? (productServiceGrossAmount = new CP { Item = 15, Segment = Segment }); } }
        public CP ProductServiceBilledAmount_16 { get { return productServiceBilledAmount ?? (productServiceBilledAmount = new CP { Item = 16, Segment = Segment }); } }
        /// <summary>
        /// Positions 17 and 18 are separate lists, so nothing in this class keeps their entry
        /// counts in step. A caller pairing a clarification code type with its value must line up
        /// the two lists itself.
        /// </summary>
        public FieldNodeList<IS> ProductServiceClarificationCodeType_17 { get { return productServiceClarificationCodeType ?? (productServiceClarificationCodeType = new FieldNodeList<IS>(Segment, 17)); } }
        public FieldNodeList<ST> ProductServiceClarificationCodeValue_18 { get { return productServiceClarificationCodeValue ?? (productServiceClarificationCodeValue = new FieldNodeList<ST>(Segment, 18)); } }
        public FieldNodeList<EI> HealthDocumentReferenceIdentifier_19 { get { return healthDocumentReferenceIdentifier ?? (healthDocumentReferenceIdentifier = new FieldNodeList<EI>(Segment, 19)); } }
        public FieldNodeList<IS> ProcessingConsiderationCode_20 { get { return processingConsiderationCode ?? (processingConsiderationCode = new FieldNodeList<IS>(Segment, 20)); } }
        public ID RestrictedDisclosureIndicator_21 { get { return restrictedDisclosureIndicator ?? (restrictedDisclosureIndicator = new ID { Item = 21, Segment = Segment }); } }
        public CWE RelatedProductServiceCodeIndicator_22 { get { return relatedProductServiceCodeIndicator ?? (relatedProductServiceCodeIndicator = new CWE { Item = 22, Segment = Segment }); } }
        public CP ProductServiceAmountForPhysician_23 { get { return productServiceAmountForPhysician ?? (productServiceAmountForPhysician = new CP { Item = 23, Segment = Segment }); } }
        public NM ProductServiceCostFactor_24 { get { return productServiceCostFactor ?? (productServiceCostFactor = new NM { Item = 24, Segment = Segment }); } }
        public CX CostCenter_25 { get { return costCenter ?? (costCenter = new CX { Item = 25, Segment = Segment }); } }
        public DR BillingPeriod_26 { get { return billingPeriod ?? (billingPeriod = new DR { Item = 26, Segment = Segment }); } }
        public NM DaysWithoutBilling_27 { get { return daysWithoutBilling ?? (daysWithoutBilling = new NM { Item = 27, Segment = Segment }); } }
        public NM Session_No_28 { get { return sessionNo ?? (sessionNo = new NM { Item = 28, Segment = Segment }); } }
        public XCN ExecutingPhysicianID_29 { get { return executingPhysicianId ?? (executingPhysicianId = new XCN { Item = 29, Segment = Segment }); } }
        public XCN ResponsiblePhysicianID_30 { get { return responsiblePhysicianId ?? (responsiblePhysicianId = new XCN { Item = 30, Segment = Segment }); } }
        public CWE RoleExecutingPhysician_31 { get { return roleExecutingPhysician ?? (roleExecutingPhysician = new CWE { Item = 31, Segment = Segment }); } }
        public CWE MedicalRoleExecutingPhysician_32 { get { return medicalRoleExecutingPhysician ?? (medicalRoleExecutingPhysician = new CWE { Item = 32, Segment = Segment }); } }
        public CWE SideOfBody_33 { get { return sideOfBody ?? (sideOfBody = new CWE { Item = 33, Segment = Segment }); } }
        /// <summary>
        /// Positions 34 to 38 and 39 to 43 follow the same shape for the PP part and the
        /// TechnicalPart: a count (NM), a value (CP), two scaling factors (NM) and an amount (CP).
        /// This class stores each one independently and computes none of them from the others.
        /// </summary>
        public NM NumberOfTPSPP_34 { get { return numberOfTpsPp ?? (numberOfTpsPp = new NM { Item = 34, Segment = Segment }); } }
        public CP TP_ValuePP_35 { get { return tpValuePp ?? (tpValuePp = new CP { Item = 35, Segment = Segment }); } }
        public NM InternalScalingFactorPP_36 { get { return internalScalingFactorPp ?? (internalScalingFactorPp = new NM { Item = 36, Segment = Segment }); } }
        public NM ExternalScalingFactorPP_37 { get { return externalScalingFactorPp ?? (externalScalingFactorPp = new NM { Item = 37, Segment = Segment }); } }
        public CP AmountPP_38 { get { return amountPp ?? (amountPp = new CP { Item = 38, Segment = Segment }); } }
        public NM NumberOfTPSTechnicalPart_39 { get { return numberOfTpsTechnicalPart ?? (numberOfTpsTechnicalPart = new NM { Item = 39, Segment = Segment }); } }
        public CP TP_ValueTechnicalPart_40 { get { return tpValueTechnicalPart ?? (tpValueTechnicalPart = new CP { Item = 40, Segment = Segment }); } }
        public NM InternalScalingFactorTechnicalPart_41 { get { return internalScalingFactorTechnicalPart ?? (internalScalingFactorTechnicalPart = new NM { Item = 41, Segment = Segment }); } }
        public NM ExternalScalingFactorTechnicalPart_42 { get { return externalScalingFactorTechnicalPart ?? (externalScalingFactorTechnicalPart = new NM { Item = 42, Segment = Segment }); } }
        public CP AmountTechnicalPart_43 { get { return amountTechnicalPart ?? (amountTechnicalPart = new CP { Item = 43, Segment = Segment }); } }
        /// <summary>
        /// Position 44 is read and written on its own. The class does not derive it from
        /// AmountPP_38 or AmountTechnicalPart_43, so a caller that wants the three to agree must
        /// set it explicitly.
        /// </summary>
        public CP TotalAmountProfessionalPartTechnicalPart_44 { get { return totalAmountProfessionalPartTechnicalPart ?? (totalAmountProfessionalPartTechnicalPart = new CP { Item = 44, Segment = Segment }); } }
        public NM VAT_Rate_45 { get { return vatRate ?? (vatRate = new NM { Item = 45, Segment = Segment }); } }
        public ID Main_Service_46 { get { return mainService ?? (mainService = new ID { Item = 46, Segment = Segment }); } }
        public ID Validation_47 { get { return validation ?? (validation = new ID { Item = 47, Segment = Segment }); } }
        /// <summary>
        /// This is the last accessor, at position 48. A new field would take Item 49 and a new
        /// private backing field, and should follow the same null-check-and-cache form so that
        /// repeated reads keep returning one object.
        /// </summary>
        public ST Comment_48 { get { return comment ?? (comment = new ST { Item = 48, Segment = Segment }); } }
    }
}
