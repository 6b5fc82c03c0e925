namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view over one RXA segment. Each field accessor builds its wrapper on first read and
    /// caches it in a backing field, so repeated reads return the same object rather than a fresh
    /// one bound to the same position.
    /// </summary>
    public class RXA : BaseSegment
    {
        /// <summary>
        /// The "RXA" string passed to the base is the segment identifier; the field indexes below
        /// count from 1 after it, so RXA.1 is FieldIndex 1.
        /// </summary>
        public RXA() : base("RXA") { }
    
        /// <summary>
        /// Every backing field stays null until its property is first read. The null-coalescing
        /// assignment is not synchronized, so two threads reading at once may each build a wrapper
        /// and one of them is kept.
        /// </summary>
        private NM giveSub_IDCounter_01;
        /// <summary>
        /// Give Sub-ID Counter (RXA.1) 
        /// </summary>
        public NM GiveSub_IDCounter_01 => giveSub_IDCounter_01 ?? (giveSub_IDCounter_01 = new NM { FieldIndex = 1, Segment = Segment });
    
        private NM administrationSub_IDCounter_02;
        /// <summary>
        /// Administration Sub-ID Counter (RXA.2) 
        /// </summary>
        public NM AdministrationSub_IDCounter_02 => administrationSub_IDCounter_02 ?? (administrationSub_IDCounter_02 = new NM { FieldIndex = 2, Segment = Segment });
    
        private DTM dateTimeStartOfAdministration_03;
        /// <summary>
        /// Date/Time Start of Administration (RXA.3) 
        /// </summary>
        public DTM DateTimeStartOfAdministration_03 => dateTimeStartOfAdministration_03 ?? (dateTimeStartOfAdministration_03 = new DTM { FieldIndex = 3, Segment = Segment });
    
        private DTM dateTimeEndOfAdministration_04;
        /// <summary>
        /// Date/Time End of Administration (RXA.4) 
        /// </summary>
        public DTM DateTimeEndOfAdministration_04 => dateTimeEndOfAdministration_04 ?? (dateTimeEndOfAdministration_04 = new DTM { FieldIndex = 4, Segment = Segment });
    
        private CWE administeredCode_05;
        /// <summary>
        /// Administered Code (RXA.5) 
        /// </summary>
        public CWE AdministeredCode_05 => administeredCode_05 ?? (administeredCode_05 = new CWE { FieldIndex = 5, Segment = Segment });
    
        private NM administeredAmount_06;
        /// <summary>
        /// Administered Amount (RXA.6) 
        /// </summary>
        public NM AdministeredAmount_06 => administeredAmount_06 ?? (administeredAmount_06 = new NM { FieldIndex = 6, Segment = Segment });
    
        private CWE administeredUnits_07;
        /// <summary>
        /// Administered Units (RXA.7) 
        /// </summary>
        public CWE AdministeredUnits_07 => administeredUnits_07 ?? (administeredUnits_07 = new CWE { FieldIndex = 7, Segment = Segment });
    
        private CWE administeredDosageForm_08;
        /// <summary>
        /// Administered Dosage Form (RXA.8) 
        /// </summary>
        public CWE AdministeredDosageForm_08 => administeredDosageForm_08 ?? (administeredDosageForm_08 = new CWE { FieldIndex = 8, Segment = Segment });
    
        /// <summary>
        /// Repeating fields use FieldNodeList instead of a single wrapper, with the segment and
        /// position passed to its constructor rather than set as properties.
        /// </summary>
        private FieldNodeList<CWE> administrationNotes_09;
        /// <summary>
        /// Administration Notes (RXA.9) 
        /// </summary>
        public FieldNodeList<CWE> AdministrationNotes_09 => administrationNotes_09 ?? (administrationNotes_09 = new FieldNodeList<CWE>(Segment, 9));
    
        /// <summary>
        /// Repeating as well; each repetition of the field is an XCN in the same list.
        /// </summary>
        private FieldNodeList<XCN> administeringProvider_10;
        /// <summary>
        /// Administering Provider (RXA.10) 
        /// </summary>
        public FieldNodeList<XCN> AdministeringProvider_10 => administeringProvider_10 ?? (administeringProvider_10 = new FieldNodeList<XCN>(Segment, 10));
    
        private LA2 administered_AtLocation_11;
        /// <summary>
        /// Administered-at Location (RXA.11) 
        /// </summary>
        public LA2 Administered_AtLocation_11 => administered_AtLocation_11 ?? (administered_AtLocation_11 = new LA2 { FieldIndex = 11, Segment = Segment });
    
        private ST administeredPer_12;
        /// <summary>
        /// Administered Per (Time Unit) (RXA.12) 
        /// </summary>
        public ST AdministeredPer_12 => administeredPer_12 ?? (administeredPer_12 = new ST { FieldIndex = 12, Segment = Segment });
    
        private NM administeredStrength_13;
        /// <summary>
        /// Administered Strength (RXA.13) 
        /// </summary>
        public NM AdministeredStrength_13 => administeredStrength_13 ?? (administeredStrength_13 = new NM { FieldIndex = 13, Segment = Segment });
    
        private CWE administeredStrengthUnits_14;
        /// <summary>
        /// Administered Strength Units (RXA.14) 
        /// </summary>
        public CWE AdministeredStrengthUnits_14 => administeredStrengthUnits_14 ?? (administeredStrengthUnits_14 = new CWE { FieldIndex = 14, Segment = Segment });
    
        /// <summary>
        /// Lot numbers repeat here, and the expiration dates at position 16 are a separate list, so
        /// the two are not tied together by this class.
        /// </summary>
        private FieldNodeList<ST> substanceLotNumber_15;
        /// <summary>
        /// Substance Lot Number (RXA.15) 
        /// </summary>
        public FieldNodeList<ST> SubstanceLotNumber_15 => substanceLotNumber_15 ?? (substanceLotNumber_15 = new FieldNodeList<ST>(Segment, 15));
    
        private FieldNodeList<DTM> substanceExpirationDate_16;
        /// <summary>
        /// Substance Expiration Date (RXA.16) 
        /// </summary>
        public FieldNodeList<DTM> SubstanceExpirationDate_16 => substanceExpirationDate_16 ?? (substanceExpirationDate_16 = new FieldNodeList<DTM>(Segment, 16));
    
        private FieldNodeList<CWE> substanceManufacturerName_17;
        /// <summary>
        /// Substance Manufacturer Name (RXA.17) 
        /// </summary>
        public FieldNodeList<CWE> SubstanceManufacturerName_17 => substanceManufacturerName_17 ?? (substanceManufacturerName_17 = new FieldNodeList<CWE>(Segment, 17));
    
        private FieldNodeList<CWE> substanceTreatmentRefusalReason_18;
        /// <summary>
        /// Substance/Treatment Refusal Reason (RXA.18) 
        /// </summary>
        public FieldNodeList<CWE> SubstanceTreatmentRefusalReason_18 => substanceTreatmentRefusalReason_18 ?? (substanceTreatmentRefusalReason_18 = new FieldNodeList<CWE>(Segment, 18));
    
        private FieldNodeList<CWE> indication_19;
        /// <summary>
        /// Indication (RXA.19) 
        /// </summary>
        public FieldNodeList<CWE> Indication_19 => indication_19 ?? (indication_19 = new FieldNodeList<CWE>(Segment, 19));
    
        private ID completionStatus_20;
        /// <summary>
        /// Completion Status (RXA.20) 
        /// </summary>
        public ID CompletionStatus_20 => completionStatus_20 ?? (completionStatus_20 = new ID { FieldIndex = 20, Segment = Segment });
    
        /// <summary>
        /// The "_RXA" in the name is part of the field's own name, not a segment qualifier on the
        /// index; the index is still 21.
        /// </summary>
        private ID actionCode_RXA_21;
        /// <summary>
        /// Action Code-RXA (RXA.21) 
        /// </summary>
        public ID ActionCode_RXA_21 => actionCode_RXA_21 ?? (actionCode_RXA_21 = new ID { FieldIndex = 21, Segment = Segment });
    
        private DTM systemEntryDateTime_22;
        /// <summary>
        /// System Entry Date/Time (RXA.22) 
        /// </summary>
        public DTM SystemEntryDateTime_22 => systemEntryDateTime_22 ?? (systemEntryDateTime_22 = new DTM { FieldIndex = 22, Segment = Segment });
    
        private NM administeredDrugStrengthVolume_23;
        /// <summary>
        /// Administered Drug Strength Volume (RXA.23) 
        /// </summary>
        public NM AdministeredDrugStrengthVolume_23 => administeredDrugStrengthVolume_23 ?? (administeredDrugStrengthVolume_23 = new NM { FieldIndex = 23, Segment = Segment });
    
        private CWE administeredDrugStrengthVolumeUnits_24;
        /// <summary>
        /// Administered Drug Strength Volume Units (RXA.24) 
        /// </summary>
        public CWE AdministeredDrugStrengthVolumeUnits_24 => administeredDrugStrengthVolumeUnits_24 ?? (administeredDrugStrengthVolumeUnits_24 = new CWE { FieldIndex = 24, Segment = Segment });
    
        private CWE administeredBarcodeIdentifier_25;
        /// <summary>
        /// Administered Barcode Identifier (RXA.25) 
        /// </summary>
        public CWE AdministeredBarcodeIdentifier_25 => administeredBarcodeIdentifier_25 ?? (administeredBarcodeIdentifier_25 = new CWE { FieldIndex = 25, Segment = Segment });
    
        private ID pharmacyOrderType_26;
        /// <summary>
        /// Pharmacy Order Type (RXA.26) 
        /// </summary>
        public ID PharmacyOrderType_26 => pharmacyOrderType_26 ?? (pharmacyOrderType_26 = new ID { FieldIndex = 26, Segment = Segment });
    
        /// <summary>
        /// Position 27 is a PL while position 11 is an LA2, so the two location fields take
        /// different wrapper types.
        /// </summary>
        private PL administer_At_27;
        /// <summary>
        /// Administer-at (RXA.27) 
        /// </summary>
        public PL Administer_At_27 => administer_At_27 ?? (administer_At_27 = new PL { FieldIndex = 27, Segment = Segment });
    
        /// <summary>
        /// The highest position mapped in this class is 28; positions past it have no typed
        /// accessor here.
        /// </summary>
        private XAD administered_AtAddress_28;
        /// <summary>
        /// Administered-at Address (RXA.28) 
        /// </summary>
        public XAD Administered_AtAddress_28 => administered_AtAddress_28 ?? (administered_AtAddress_28 = new XAD { FieldIndex = 28, Segment = Segment });
    }
}
