namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view over one RXD segment. As in RXA and RXC, each accessor creates its wrapper on
    /// first read, binds it to a 1-based position after the "RXD" identifier and then returns the
    /// cached instance.
    /// </summary>
    public class RXD : BaseSegment
    {
        public RXD() : base("RXD") { }
    
        private NM dispenseSub_IDCounter_01;
        /// <summary>
        /// Dispense Sub-ID Counter (RXD.1) 
        /// </summary>
        public NM DispenseSub_IDCounter_01 => dispenseSub_IDCounter_01 ?? (dispenseSub_IDCounter_01 = new NM { FieldIndex = 1, Segment = Segment });
    
        private CWE dispenseGiveCode_02;
        /// <summary>
        /// Dispense/Give Code (RXD.2) 
        /// </summary>
        public CWE DispenseGiveCode_02 => dispenseGiveCode_02 ?? (dispenseGiveCode_02 = new CWE { FieldIndex = 2, Segment = Segment });
    
        private DTM dateTimeDispensed_03;
        /// <summary>
        /// Date/Time Dispensed (RXD.3) 
        /// </summary>
        public DTM DateTimeDispensed_03 => dateTimeDispensed_03 ?? (dateTimeDispensed_03 = new DTM { FieldIndex = 3, Segment = Segment });
    
        private NM actualDispenseAmount_04;
        /// <summary>
        /// Actual Dispense Amount (RXD.4) 
        /// </summary>
        public NM ActualDispenseAmount_04 => actualDispenseAmount_04 ?? (actualDispenseAmount_04 = new NM { FieldIndex = 4, Segment = Segment });
    
        private CWE actualDispenseUnits_05;
        /// <summary>
        /// Actual Dispense Units (RXD.5) 
        /// </summary>
        public CWE ActualDispenseUnits_05 => actualDispenseUnits_05 ?? (actualDispenseUnits_05 = new CWE { FieldIndex = 5, Segment = Segment });
    
        private CWE actualDosageForm_06;
        /// <summary>
        /// Actual Dosage Form (RXD.6) 
        /// </summary>
        public CWE ActualDosageForm_06 => actualDosageForm_06 ?? (actualDosageForm_06 = new CWE { FieldIndex = 6, Segment = Segment });
    
        private ST prescriptionNumber_07;
        /// <summary>
        /// Prescription Number (RXD.7) 
        /// </summary>
        public ST PrescriptionNumber_07 => prescriptionNumber_07 ?? (prescriptionNumber_07 = new ST { FieldIndex = 7, Segment = Segment });
    
        private NM numberOfRefillsRemaining_08;
        /// <summary>
        /// Number of Refills Remaining (RXD.8) 
        /// </summary>
        public NM NumberOfRefillsRemaining_08 => numberOfRefillsRemaining_08 ?? (numberOfRefillsRemaining_08 = new NM { FieldIndex = 8, Segment = Segment });
    
        /// <summary>
        /// The dispense notes repeat as ST values here, while RXA.9 holds its notes as CWE.
        /// </summary>
        private FieldNodeList<ST> dispenseNotes_09;
        /// <summary>
        /// Dispense Notes (RXD.9) 
        /// </summary>
        public FieldNodeList<ST> DispenseNotes_09 => dispenseNotes_09 ?? (dispenseNotes_09 = new FieldNodeList<ST>(Segment, 9));
    
        private FieldNodeList<XCN> dispensingProvider_10;
        /// <summary>
        /// Dispensing Provider (RXD.10) 
        /// </summary>
        public FieldNodeList<XCN> DispensingProvider_10 => dispensingProvider_10 ?? (dispensingProvider_10 = new FieldNodeList<XCN>(Segment, 10));
    
        private ID substitutionStatus_11;
        /// <summary>
        /// Substitution Status (RXD.11) 
        /// </summary>
        public ID SubstitutionStatus_11 => substitutionStatus_11 ?? (substitutionStatus_11 = new ID { FieldIndex = 11, Segment = Segment });
    
        /// <summary>
        /// Total Daily Dose is the only CQ field in these segments and is bound as a single value,
        /// not a list.
        /// </summary>
        private CQ totalDailyDose_12;
        /// <summary>
        /// Total Daily Dose (RXD.12) 
        /// </summary>
        public CQ TotalDailyDose_12 => totalDailyDose_12 ?? (totalDailyDose_12 = new CQ { FieldIndex = 12, Segment = Segment });
    
        private LA2 dispense_ToLocation_13;
        /// <summary>
        /// Dispense-to Location (RXD.13) 
        /// </summary>
        public LA2 Dispense_ToLocation_13 => dispense_ToLocation_13 ?? (dispense_ToLocation_13 = new LA2 { FieldIndex = 13, Segment = Segment });
    
        private ID needsHumanReview_14;
        /// <summary>
        /// Needs Human Review (RXD.14) 
        /// </summary>
        public ID NeedsHumanReview_14 => needsHumanReview_14 ?? (needsHumanReview_14 = new ID { FieldIndex = 14, Segment = Segment });
    
        /// <summary>
        /// The extra capital S in "SupplierS" stands for the possessive in the field title; the
        /// name is kept as it is.
        /// </summary>
        private FieldNodeList<CWE> pharmacyTreatmentSupplierSSpecialDispensingInstructions_15;
        /// <summary>
        /// Pharmacy/Treatment Supplier's Special Dispensing Instructions (RXD.15) 
        /// </summary>
        public FieldNodeList<CWE> PharmacyTreatmentSupplierSSpecialDispensingInstructions_15 => pharmacyTreatmentSupplierSSpecialDispensingInstructions_15 ?? (pharmacyTreatmentSupplierSSpecialDispensingInstructions_15 = new FieldNodeList<CWE>(Segment, 15));
    
        private NM actualStrength_16;
        /// <summary>
        /// Actual Strength (RXD.16) 
        /// </summary>
        public NM ActualStrength_16 => actualStrength_16 ?? (actualStrength_16 = new NM { FieldIndex = 16, Segment = Segment });
    
        private CWE actualStrengthUnit_17;
        /// <summary>
        /// Actual Strength Unit (RXD.17) 
        /// </summary>
        public CWE ActualStrengthUnit_17 => actualStrengthUnit_17 ?? (actualStrengthUnit_17 = new CWE { FieldIndex = 17, Segment = Segment });
    
        /// <summary>
        /// Lot numbers, expiration dates and manufacturer names (18 to 20) are three independent
        /// lists; their order is matched only by whatever code fills them.
        /// </summary>
        private FieldNodeList<ST> substanceLotNumber_18;
        /// <summary>
        /// Substance Lot Number (RXD.18) 
        /// </summary>
        public FieldNodeList<ST> SubstanceLotNumber_18 => substanceLotNumber_18 ?? (substanceLotNumber_18 = new FieldNodeList<ST>(Segment, 18));
    
        private FieldNodeList<DTM> substanceExpirationDate_19;
        /// <summary>
        /// Substance Expiration Date (RXD.19) 
        /// </summary>
        public FieldNodeList<DTM> SubstanceExpirationDate_19 => substanceExpirationDate_19 ?? (substanceExpirationDate_19 = new FieldNodeList<DTM>(Segment, 19));
    
        private FieldNodeList<CWE> substanceManufacturerName_20;
        /// <summary>
        /// Substance Manufacturer Name (RXD.20) 
        /// </summary>
        public FieldNodeList<CWE> SubstanceManufacturerName_20 => substanceManufacturerName_20 ?? (substanceManufacturerName_20 = new FieldNodeList<CWE>(Segment, 20));
    
        private FieldNodeList<CWE> indication_21;
        /// <summary>
        /// Indication (RXD.21) 
        /// </summary>
        public FieldNodeList<CWE> Indication_21 => indication_21 ?? (indication_21 = new FieldNodeList<CWE>(Segment, 21));
    
        /// <summary>
        /// The package size NM at 22 goes with the CWE unit at 23, in the same number-then-unit
        /// pairing used at 4/5, 16/17 and 28/29.
        /// </summary>
        private NM dispensePackageSize_22;
        /// <summary>
        /// Dispense Package Size (RXD.22) 
        /// </summary>
        public NM DispensePackageSize_22 => dispensePackageSize_22 ?? (dispensePackageSize_22 = new NM { FieldIndex = 22, Segment = Segment });
    
        private CWE dispensePackageSizeUnit_23;
        /// <summary>
        /// Dispense Package Size Unit (RXD.23) 
        /// </summary>
        public CWE DispensePackageSizeUnit_23 => dispensePackageSizeUnit_23 ?? (dispensePackageSizeUnit_23 = new CWE { FieldIndex = 23, Segment = Segment });
    
        private ID dispensePackageMethod_24;
        /// <summary>
        /// Dispense Package Method (RXD.24) 
        /// </summary>
        public ID DispensePackageMethod_24 => dispensePackageMethod_24 ?? (dispensePackageMethod_24 = new ID { FieldIndex = 24, Segment = Segment });
    
        private FieldNodeList<CWE> supplementaryCode_25;
        /// <summary>
        /// Supplementary Code (RXD.25) 
        /// </summary>
        public FieldNodeList<CWE> SupplementaryCode_25 => supplementaryCode_25 ?? (supplementaryCode_25 = new FieldNodeList<CWE>(Segment, 25));
    
        private CWE initiatingLocation_26;
        /// <summary>
        /// Initiating Location (RXD.26) 
        /// </summary>
        public CWE InitiatingLocation_26 => initiatingLocation_26 ?? (initiatingLocation_26 = new CWE { FieldIndex = 26, Segment = Segment });
    
        private CWE packagingAssemblyLocation_27;
        /// <summary>
        /// Packaging/Assembly Location (RXD.27) 
        /// </summary>
        public CWE PackagingAssemblyLocation_27 => packagingAssemblyLocation_27 ?? (packagingAssemblyLocation_27 = new CWE { FieldIndex = 27, Segment = Segment });
    
        private NM actualDrugStrengthVolume_28;
        /// <summary>
        /// Actual Drug Strength Volume (RXD.28) 
        /// </summary>
        public NM ActualDrugStrengthVolume_28 => actualDrugStrengthVolume_28 ?? (actualDrugStrengthVolume_28 = new NM { FieldIndex = 28, Segment = Segment });
    
        private CWE actualDrugStrengthVolumeUnits_29;
        /// <summary>
        /// Actual Drug Strength Volume Units (RXD.29) 
        /// </summary>
        public CWE ActualDrugStrengthVolumeUnits_29 => actualDrugStrengthVolumeUnits_29 ?? (actualDrugStrengthVolumeUnits_29 = new CWE { FieldIndex = 29, Segment = Segment });
    
        /// <summary>
        /// The pharmacy code at 30 and its address at 31 are separate fields; setting one does not
        /// fill in the other.
        /// </summary>
        private CWE dispenseToPharmacy_30;
        /// <summary>
        /// Dispense to Pharmacy (RXD.30) 
        /// </summary>
        public CWE DispenseToPharmacy_30 => dispenseToPharmacy_30 ?? (dispenseToPharmacy_30 = new CWE { FieldIndex = 30, Segment = Segment });
    
        private XAD dispenseToPharmacyAddress_31;
        /// <summary>
        /// Dispense to Pharmacy Address (RXD.31) 
        /// </summary>
        public XAD DispenseToPharmacyAddress_31 => dispenseToPharmacyAddress_31 ?? (dispenseToPharmacyAddress_31 = new XAD { FieldIndex = 31, Segment = Segment });
    
        /// <summary>
        /// The same field appears as RXA.26, but this accessor binds to position 32 in this
        /// segment; copying between the two has to go through both properties.
        /// </summary>
        private ID pharmacyOrderType_32;
        /// <summary>
        /// Pharmacy Order Type (RXD.32) 
        /// </summary>
        public ID PharmacyOrderType_32 => pharmacyOrderType_32 ?? (pharmacyOrderType_32 = new ID { FieldIndex = 32, Segment = Segment });
    
        /// <summary>
        /// The highest position mapped in this class is 33; positions past it have no typed
        /// accessor here.
        /// </summary>
        private CWE dispenseType_33;
        /// <summary>
        /// Dispense Type (RXD.33) 
        /// </summary>
        public CWE DispenseType_33 => dispenseType_33 ?? (dispenseType_33 = new CWE { FieldIndex = 33, Segment = Segment });
    }
}
