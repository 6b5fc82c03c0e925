/*
 * Gives lazily created, typed access to the 30 numbered fields of an RXG segment built on
 * BaseSegment, using the same create, stamp and cache getter shape as RXE. Each property checks
 * its private backing field and builds the field object on the first read, with its 1-based
 * Position and the inherited Segment value. It then stores the object and returns it, so repeat
 * reads share one instance. Six positions (9, 13, 19, 20, 21 and 22) are FieldNodeList collections
 * that take segment and position through their constructor. Many names match RXE properties but
 * sit at other positions, so the numeric suffix, not the name, fixes each field's slot.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// No member here is static, so each RXG instance keeps its own cached field objects, and two
    /// segment instances never share a field object through this class.
    /// </summary>
    public class RXG : global::Alrora.Core.HL7.BaseSegment
    {
        /// <summary>
        /// Backing fields in position order, 1 to 30. The two counters first have no RXE equivalent
        /// and push the shared give fields two places later than on RXE.
        /// </summary>
        global::Alrora.Core.HL7.NM giveSubIdCounter;
        global::Alrora.Core.HL7.NM dispenseSubIdCounter;
        global::Alrora.Core.HL7.TQ quantityTiming;
        global::Alrora.Core.HL7.CWE giveCode;
        global::Alrora.Core.HL7.NM giveAmountMinimum;
        global::Alrora.Core.HL7.NM giveAmountMaximum;
        global::Alrora.Core.HL7.CWE giveUnits;
        global::Alrora.Core.HL7.CWE giveDosageForm;
        /// <summary>
        /// Six slots are FieldNodeList collections: this one, specialAdministrationInstructions and
        /// the four from substanceLotNumber to indication. Two of them hold ST and DTM elements
        /// instead of CWE.
        /// </summary>
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> administrationNotes;
        global::Alrora.Core.HL7.ID substitutionStatus;
        global::Alrora.Core.HL7.LA2 dispenseToLocation;
        global::Alrora.Core.HL7.ID needsHumanReview;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> specialAdministrationInstructions;
        global::Alrora.Core.HL7.ST givePer;
        global::Alrora.Core.HL7.ST giveRateAmount;
        global::Alrora.Core.HL7.CWE giveRateUnits;
        global::Alrora.Core.HL7.NM giveStrength;
        global::Alrora.Core.HL7.CWE giveStrengthUnits;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.ST> substanceLotNumber;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.DTM> substanceExpirationDate;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> substanceManufacturerName;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> indication;
        global::Alrora.Core.HL7.NM giveDrugStrengthVolume;
        global::Alrora.Core.HL7.CWE giveDrugStrengthVolumeUnits;
        global::Alrora.Core.HL7.CWE giveBarcodeIdentifier;
        global::Alrora.Core.HL7.ID pharmacyOrderType;
        global::Alrora.Core.HL7.CWE dispenseToPharmacy;
        global::Alrora.Core.HL7.XAD dispenseToPharmacyAddress;
        global::Alrora.Core.HL7.PL deliverToPatientLocation;
        global::Alrora.Core.HL7.XAD deliverToAddress;

        /// <summary>
        /// Hands "RXG" to BaseSegment and creates nothing else, so until a property is read all 30
        /// backing fields are null.
        /// </summary>
        public RXG() : base("RXG")
        {
        }

        /// <summary>
        /// NM at position 1, the first field of this segment. DispenseSub_IDCounter_02 follows
        /// right after it as a second, independent counter object.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveSub_IDCounter_01
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveSubIdCounter;
                global::Alrora.Core.HL7.NM created;
                // Runs on the first call only. Afterwards the backing field holds the created NM,
                // so this branch never runs again for this instance.
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    // Position 1 matches the _01 suffix. The same agreement between suffix and
                    // constant holds for all 30 properties in this class.
                    created.Position = 1;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                // Unconditional write-back. On later calls it is harmless, because it stores the
                // reference the field already holds.
                this.giveSubIdCounter = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 2, told apart from position 1 only by its constant and backing field. Both are
        /// plain NM objects with no link between them.
        /// </summary>
        public global::Alrora.Core.HL7.NM DispenseSub_IDCounter_02
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.dispenseSubIdCounter;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 2;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.dispenseSubIdCounter = existing;
                return result;
            }
        }

        /// <summary>
        /// TQ at 3, where RXE puts QuantityTiming_01 at 1. The two-place shift caused by the
        /// counters carries through GiveDosageForm_08.
        /// </summary>
        public global::Alrora.Core.HL7.TQ QuantityTiming_03
        {
            get
            {
                global::Alrora.Core.HL7.TQ existing;
                existing = this.quantityTiming;
                global::Alrora.Core.HL7.TQ created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.TQ();
                    created.Position = 3;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.TQ result;
                result = existing;
                this.quantityTiming = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 4, and 2 on RXE. The getter stamps the new object with this segment's own number,
        /// so an RXG give code is stamped 4, never 2.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveCode_04
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveCode;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 4;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveCode = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 5. The matching maximum follows at 6, and each keeps its own cache.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveAmount_Minimum_05
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveAmountMinimum;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 5;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.giveAmountMinimum = existing;
                return result;
            }
        }

        /// <summary>
        /// Position 6, and 4 on RXE. The first access allocates the object even when the caller
        /// only reads.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveAmount_Maximum_06
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveAmountMaximum;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 6;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.giveAmountMaximum = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 7. Like every single-object getter here, it never yields null.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveUnits_07
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 7;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 8, the last field whose RXE position is exactly two lower.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveDosageForm_08
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveDosageForm;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 8;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveDosageForm = existing;
                return result;
            }
        }

        /// <summary>
        /// First collection here. The constructor receives this.Segment and 9, and on later reads
        /// the ?? step reuses the cached list.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> AdministrationNotes_09
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.administrationNotes;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 9));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.administrationNotes = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at 10, one above RXE's 9. From here on, the offset against RXE is no longer two.
        /// </summary>
        public global::Alrora.Core.HL7.ID SubstitutionStatus_10
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.substitutionStatus;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 10;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.substitutionStatus = existing;
                return result;
            }
        }

        /// <summary>
        /// LA2 at 11, the only LA2 field in this class. RXE's delivery location at 8 is LA1, so the
        /// two cannot be swapped.
        /// </summary>
        public global::Alrora.Core.HL7.LA2 Dispense_ToLocation_11
        {
            get
            {
                global::Alrora.Core.HL7.LA2 existing;
                existing = this.dispenseToLocation;
                global::Alrora.Core.HL7.LA2 created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.LA2();
                    created.Position = 11;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.LA2 result;
                result = existing;
                this.dispenseToLocation = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at 12, eight lower than RXE's NeedsHumanReview_20.
        /// </summary>
        public global::Alrora.Core.HL7.ID NeedsHumanReview_12
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.needsHumanReview;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 12;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.needsHumanReview = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE collection at 13. Each read returns the same cached list, so entries added through
        /// one reference are visible through the next call.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> PharmacyTreatmentSupplierSSpecialAdministrationInstructions_13
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.specialAdministrationInstructions;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 13));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.specialAdministrationInstructions = existing;
                return result;
            }
        }

        /// <summary>
        /// ST at 14. This field and the next four sit eight below their RXE numbers: 14 to 18 here
        /// against 22 to 26 there.
        /// </summary>
        public global::Alrora.Core.HL7.ST GivePer_14
        {
            get
            {
                global::Alrora.Core.HL7.ST existing;
                existing = this.givePer;
                global::Alrora.Core.HL7.ST created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ST();
                    created.Position = 14;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ST result;
                result = existing;
                this.givePer = existing;
                return result;
            }
        }

        /// <summary>
        /// ST at 15, held separately from GiveRateUnits_16, which follows it.
        /// </summary>
        public global::Alrora.Core.HL7.ST GiveRateAmount_15
        {
            get
            {
                global::Alrora.Core.HL7.ST existing;
                existing = this.giveRateAmount;
                global::Alrora.Core.HL7.ST created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ST();
                    created.Position = 15;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ST result;
                result = existing;
                this.giveRateAmount = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 16. Reading it creates only this object, not the rate amount before it.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveRateUnits_16
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveRateUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 16;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveRateUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 17. It is paired by name with the units at 18 but stored independently.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveStrength_17
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveStrength;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 17;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.giveStrength = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 18, the last field of the run that sits eight below RXE.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveStrengthUnits_18
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveStrengthUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 18;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveStrengthUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// Collection of ST rather than CWE, at 19. It opens a run of four consecutive list slots,
        /// 19 to 22.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.ST> SubstanceLotNumber_19
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.ST> existing;
                existing = this.substanceLotNumber;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.ST>(this.Segment, 19));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.ST> result;
                result = existing;
                this.substanceLotNumber = existing;
                return result;
            }
        }

        /// <summary>
        /// DTM collection at 20. Its element type is DTM, so items from the ST lot-number list at
        /// 19 do not fit here.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.DTM> SubstanceExpirationDate_20
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.DTM> existing;
                existing = this.substanceExpirationDate;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.DTM>(this.Segment, 20));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.DTM> result;
                result = existing;
                this.substanceExpirationDate = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE collection at 21. Positions 21 and 22 both hold CWE lists, so a swapped constant
        /// between them would compile yet attach each list to the other's slot.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> SubstanceManufacturerName_21
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.substanceManufacturerName;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 21));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.substanceManufacturerName = existing;
                return result;
            }
        }

        /// <summary>
        /// Last of the four lists, at 22. RXE's equivalent is GiveIndication_27, at a different
        /// position and under a different name.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> Indication_22
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.indication;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 22));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.indication = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 23, ten below RXE's 33. The units at 24 keep that same gap.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveDrugStrengthVolume_23
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveDrugStrengthVolume;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 23;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.giveDrugStrengthVolume = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 24 with its own backing slot, and 34 on RXE.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveDrugStrengthVolumeUnits_24
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveDrugStrengthVolumeUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 24;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveDrugStrengthVolumeUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 25. RXE has no property of this name, so this field exists only on RXG.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveBarcodeIdentifier_25
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveBarcodeIdentifier;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 25;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.giveBarcodeIdentifier = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at 26. On RXE the same-named field is the last one, at 44, whereas here four fields
        /// follow it.
        /// </summary>
        public global::Alrora.Core.HL7.ID PharmacyOrderType_26
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.pharmacyOrderType;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 26;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.pharmacyOrderType = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 27. With the next three fields it sits thirteen below RXE's positions 40 to 43.
        /// </summary>
        public global::Alrora.Core.HL7.CWE DispenseToPharmacy_27
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.dispenseToPharmacy;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 27;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.dispenseToPharmacy = existing;
                return result;
            }
        }

        /// <summary>
        /// XAD at 28, one of two XAD fields here. Deliver_ToAddress_30 is the other, so only the
        /// constant and backing field separate them.
        /// </summary>
        public global::Alrora.Core.HL7.XAD DispenseToPharmacyAddress_28
        {
            get
            {
                global::Alrora.Core.HL7.XAD existing;
                existing = this.dispenseToPharmacyAddress;
                global::Alrora.Core.HL7.XAD created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.XAD();
                    created.Position = 28;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.XAD result;
                result = existing;
                this.dispenseToPharmacyAddress = existing;
                return result;
            }
        }

        /// <summary>
        /// PL at 29, and 42 on RXE, within the same thirteen-place offset.
        /// </summary>
        public global::Alrora.Core.HL7.PL Deliver_ToPatientLocation_29
        {
            get
            {
                global::Alrora.Core.HL7.PL existing;
                existing = this.deliverToPatientLocation;
                global::Alrora.Core.HL7.PL created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.PL();
                    created.Position = 29;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.PL result;
                result = existing;
                this.deliverToPatientLocation = existing;
                return result;
            }
        }

        /// <summary>
        /// Highest position in RXG. The getter stamps 30, and no property here uses a larger
        /// number.
        /// </summary>
        public global::Alrora.Core.HL7.XAD Deliver_ToAddress_30
        {
            get
            {
                global::Alrora.Core.HL7.XAD existing;
                existing = this.deliverToAddress;
                global::Alrora.Core.HL7.XAD created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.XAD();
                    created.Position = 30;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.XAD result;
                result = existing;
                this.deliverToAddress = existing;
                return result;
            }
        }
    }
}
