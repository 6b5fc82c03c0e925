/*
 * Gives typed, lazily created access to the 44 numbered fields of an RXE segment built on
 * BaseSegment. Each field has a private backing slot that stays null until its property is first
 * read. The getter then creates the field object, stamps it with its 1-based position and the
 * inherited Segment value, caches it and returns it, so every later read returns that same
 * instance. Seven positions hold FieldNodeList collections, which receive segment and position
 * through their constructor instead. There are no setters, so callers change field contents
 * through the returned objects rather than replacing them.
 */
namespace Alrora.Core.HL7
{
    /// <summary>
    /// Each getter assigns this.Segment to a new field only once, at creation. A field read before
    /// Segment holds its final value keeps the earlier value, because this class never assigns
    /// Segment to that field again.
    /// </summary>
    public class RXE : global::Alrora.Core.HL7.BaseSegment
    {
        /// <summary>
        /// One backing field per segment position, declared in position order from 1 to 44. Each
        /// stays null until its property getter runs, and no code in this class sets one back to
        /// null.
        /// </summary>
        global::Alrora.Core.HL7.TQ quantityTiming;
        global::Alrora.Core.HL7.CWE giveCode;
        global::Alrora.Core.HL7.NM giveAmountMinimum;
        global::Alrora.Core.HL7.NM giveAmountMaximum;
        global::Alrora.Core.HL7.CWE giveUnits;
        global::Alrora.Core.HL7.CWE giveDosageForm;
        /// <summary>
        /// Seven slots are FieldNodeList collections rather than single field objects: positions 7,
        /// 13, 14, 21, 27, 31 and 37. Their getters use the null-coalescing operator and pass
        /// segment and position to the list constructor.
        /// </summary>
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> providerAdministrationInstructions;
        global::Alrora.Core.HL7.LA1 deliverToLocation;
        global::Alrora.Core.HL7.ID substitutionStatus;
        global::Alrora.Core.HL7.NM dispenseAmount;
        global::Alrora.Core.HL7.CWE dispenseUnits;
        global::Alrora.Core.HL7.NM numberOfRefills;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> orderingProviderDeaNumber;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> pharmacistVerifierId;
        global::Alrora.Core.HL7.ST prescriptionNumber;
        global::Alrora.Core.HL7.NM numberOfRefillsRemaining;
        global::Alrora.Core.HL7.NM numberOfRefillsDosesDispensed;
        global::Alrora.Core.HL7.DTM mostRecentRefillDateTime;
        global::Alrora.Core.HL7.CQ totalDailyDose;
        global::Alrora.Core.HL7.ID needsHumanReview;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> specialDispensingInstructions;
        global::Alrora.Core.HL7.ST givePer;
        global::Alrora.Core.HL7.ST giveRateAmount;
        global::Alrora.Core.HL7.CWE giveRateUnits;
        global::Alrora.Core.HL7.NM giveStrength;
        global::Alrora.Core.HL7.CWE giveStrengthUnits;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> giveIndication;
        global::Alrora.Core.HL7.NM dispensePackageSize;
        global::Alrora.Core.HL7.CWE dispensePackageSizeUnit;
        global::Alrora.Core.HL7.ID dispensePackageMethod;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> supplementaryCode;
        global::Alrora.Core.HL7.DTM originalOrderDateTime;
        global::Alrora.Core.HL7.NM giveDrugStrengthVolume;
        global::Alrora.Core.HL7.CWE giveDrugStrengthVolumeUnits;
        global::Alrora.Core.HL7.CWE controlledSubstanceSchedule;
        global::Alrora.Core.HL7.ID formularyStatus;
        global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> pharmaceuticalSubstanceAlternative;
        global::Alrora.Core.HL7.CWE pharmacyOfMostRecentFill;
        global::Alrora.Core.HL7.NM initialDispenseAmount;
        global::Alrora.Core.HL7.CWE dispensingPharmacy;
        global::Alrora.Core.HL7.XAD dispensingPharmacyAddress;
        global::Alrora.Core.HL7.PL deliverToPatientLocation;
        global::Alrora.Core.HL7.XAD deliverToAddress;
        global::Alrora.Core.HL7.ID pharmacyOrderType;

        /// <summary>
        /// Passes the literal "RXE" to BaseSegment and creates no fields. A freshly constructed
        /// instance therefore holds only null backing fields until properties are read.
        /// </summary>
        public RXE() : base("RXE")
        {
        }

        /// <summary>
        /// Position 1 of this segment. The same-named property on RXG sits at position 3, so the
        /// two TQ objects are stamped with different positions even though their getters are
        /// otherwise alike.
        /// </summary>
        public global::Alrora.Core.HL7.TQ QuantityTiming_01
        {
            get
            {
                // Works on a local copy of the cached reference, so the null check, the creation
                // and the write-back below all act on one reference.
                global::Alrora.Core.HL7.TQ existing = this.quantityTiming;
                global::Alrora.Core.HL7.TQ created;
                // Null only on the first read. The write-back below stores the new object, so a
                // second call skips this block and returns the identical TQ instance.
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.TQ();
                    // Position is the 1-based field number and matches the numeric suffix of the
                    // property name. Every getter in this class keeps that pairing, from 1 here to
                    // 44 at PharmacyOrderType_44.
                    created.Position = 1;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.TQ result;
                result = existing;
                // This store runs on every call, not only after creation. When the field already
                // existed it reassigns the same reference, which leaves state unchanged.
                this.quantityTiming = existing;
                return result;
            }
        }

        /// <summary>
        /// Position 2 here but 4 on RXG. RXG puts its two sub-ID counters first, so its timing and
        /// give fields sit two places later than on RXE.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveCode_02
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveCode;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    // Position and Segment are set before the object is cached, so no caller ever
                    // gets a CWE from this getter without both values assigned.
                    created.Position = 2;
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
        /// The minimum and maximum give amounts are separate NM objects at positions 3 and 4.
        /// Nothing in this class relates one to the other.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveAmount_Minimum_03
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveAmountMinimum;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 3;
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
        /// Lazily created NM at position 4. As with position 3, the first read allocates the object
        /// even if the caller only wants to check whether it holds a value.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveAmount_Maximum_04
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveAmountMaximum;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 4;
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
        /// CWE at position 5, held apart from the amounts at 3 and 4. Each has its own cache, so
        /// reading GiveUnits_05 does not create the amount fields.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveUnits_05
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 5;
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
        /// Position 6 ends the leading run, positions 1 to 6, whose RXG counterparts sit exactly
        /// two places later at 3 to 8.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveDosageForm_06
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveDosageForm;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 6;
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
        /// First collection-typed field. The list gets this.Segment and 7 through its constructor
        /// instead of through property assignments after construction.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> ProviderSAdministrationInstructions_07
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.providerAdministrationInstructions;
                // The ?? keeps the cached list when one exists and builds a new one only while the
                // backing field is null, matching the if-based pattern used for single fields.
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 7));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.providerAdministrationInstructions = existing;
                return result;
            }
        }

        /// <summary>
        /// LA1 at position 8. RXG's dispense-to location uses a different type, LA2, at position
        /// 11, so code shared between the two segments cannot treat these properties as one type.
        /// </summary>
        public global::Alrora.Core.HL7.LA1 Deliver_ToLocation_08
        {
            get
            {
                global::Alrora.Core.HL7.LA1 existing;
                existing = this.deliverToLocation;
                global::Alrora.Core.HL7.LA1 created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.LA1();
                    created.Position = 8;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.LA1 result;
                result = existing;
                this.deliverToLocation = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at position 9. The same-named RXG property is at 10, a one-place difference, down
        /// from the two-place shift of positions 1 to 6.
        /// </summary>
        public global::Alrora.Core.HL7.ID SubstitutionStatus_09
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.substitutionStatus;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 9;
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
        /// NM at position 10. RXG has no dispense-amount property, so this field is reachable only
        /// through RXE.
        /// </summary>
        public global::Alrora.Core.HL7.NM DispenseAmount_10
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.dispenseAmount;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 10;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.dispenseAmount = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 11. It is paired by name with DispenseAmount_10 but held in an independent
        /// backing field, so reading one neither creates nor touches the other.
        /// </summary>
        public global::Alrora.Core.HL7.CWE DispenseUnits_11
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.dispenseUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 11;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.dispenseUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// Position 12. This field and the refill counts at 16 and 17 are three separate NM
        /// objects, and this class does no arithmetic between them.
        /// </summary>
        public global::Alrora.Core.HL7.NM NumberOfRefills_12
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.numberOfRefills;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 12;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.numberOfRefills = existing;
                return result;
            }
        }

        /// <summary>
        /// XCN collection at position 13, followed directly by another XCN collection at 14. The
        /// two lists are separate instances, each told its own position through the constructor.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> OrderingProviderSDEANumber_13
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> existing;
                existing = this.orderingProviderDeaNumber;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN>(this.Segment, 13));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> result;
                result = existing;
                this.orderingProviderDeaNumber = existing;
                return result;
            }
        }

        /// <summary>
        /// Position 14 list. Because positions 13 and 14 share an element type, swapping the
        /// constants in these two constructors would compile yet attach each list to the other's
        /// slot.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> PharmacistTreatmentSupplierSVerifierID_14
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> existing;
                existing = this.pharmacistVerifierId;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN>(this.Segment, 14));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.XCN> result;
                result = existing;
                this.pharmacistVerifierId = existing;
                return result;
            }
        }

        /// <summary>
        /// ST at position 15. Like every single-object getter here, it never returns null, because
        /// it returns either the cached instance or one it has just constructed.
        /// </summary>
        public global::Alrora.Core.HL7.ST PrescriptionNumber_15
        {
            get
            {
                global::Alrora.Core.HL7.ST existing;
                existing = this.prescriptionNumber;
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
                this.prescriptionNumber = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at position 16 with its own backing field. The first read allocates it, and later
        /// reads reuse it with whatever state the caller has put into it.
        /// </summary>
        public global::Alrora.Core.HL7.NM NumberOfRefillsRemaining_16
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.numberOfRefillsRemaining;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 16;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.numberOfRefillsRemaining = existing;
                return result;
            }
        }

        /// <summary>
        /// Position 17. DTOfMostRecentRefillOrDoseDispensed_18 follows immediately with a DTM, and
        /// the two share no state beyond the Segment value each receives.
        /// </summary>
        public global::Alrora.Core.HL7.NM NumberOfRefillsDosesDispensed_17
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.numberOfRefillsDosesDispensed;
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
                this.numberOfRefillsDosesDispensed = existing;
                return result;
            }
        }

        /// <summary>
        /// DTM at 18. A second date-time field, OriginalOrderDateTime_32, uses the same type at
        /// another position, so only the position constant and backing field tell them apart.
        /// </summary>
        public global::Alrora.Core.HL7.DTM DTOfMostRecentRefillOrDoseDispensed_18
        {
            get
            {
                global::Alrora.Core.HL7.DTM existing;
                existing = this.mostRecentRefillDateTime;
                global::Alrora.Core.HL7.DTM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.DTM();
                    created.Position = 18;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.DTM result;
                result = existing;
                this.mostRecentRefillDateTime = existing;
                return result;
            }
        }

        /// <summary>
        /// The only CQ-typed field in RXE and RXG, created at position 19 in the same lazy way as
        /// the simpler types.
        /// </summary>
        public global::Alrora.Core.HL7.CQ TotalDailyDose_19
        {
            get
            {
                global::Alrora.Core.HL7.CQ existing;
                existing = this.totalDailyDose;
                global::Alrora.Core.HL7.CQ created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CQ();
                    created.Position = 19;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CQ result;
                result = existing;
                this.totalDailyDose = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at position 20. RXG keeps a property of the same name at 12, so the two numbers
        /// differ by eight.
        /// </summary>
        public global::Alrora.Core.HL7.ID NeedsHumanReview_20
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.needsHumanReview;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 20;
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
        /// CWE collection at 21, the fourth list in this class. It is created with the same
        /// null-coalescing step as the lists at 7, 13 and 14.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> PharmacyTreatmentSupplierSSpecialDispensingInstructions_21
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.specialDispensingInstructions;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 21));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.specialDispensingInstructions = existing;
                return result;
            }
        }

        /// <summary>
        /// ST at position 22. On RXG the same-named property is at 14, so the RXE number is eight
        /// higher.
        /// </summary>
        public global::Alrora.Core.HL7.ST GivePer_22
        {
            get
            {
                global::Alrora.Core.HL7.ST existing;
                existing = this.givePer;
                global::Alrora.Core.HL7.ST created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ST();
                    created.Position = 22;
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
        /// Position 23. The rate amount is an ST while GiveStrength_25 is an NM, so these two
        /// amount-like values come back as different field types.
        /// </summary>
        public global::Alrora.Core.HL7.ST GiveRateAmount_23
        {
            get
            {
                global::Alrora.Core.HL7.ST existing;
                existing = this.giveRateAmount;
                global::Alrora.Core.HL7.ST created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ST();
                    created.Position = 23;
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
        /// CWE at 24, the units companion to the rate amount at 23. The eight-place offset against
        /// RXG, where this field is 16, holds for every field from GivePer_22 through
        /// GiveStrengthUnits_26.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveRateUnits_24
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveRateUnits;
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
                this.giveRateUnits = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 25, and 17 on RXG. The first access builds and stamps the object, and later
        /// accesses return it without assigning Position again.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveStrength_25
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveStrength;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 25;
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
        /// Last field of the run that lines up with RXG at an eight-place offset: 26 here, 18
        /// there.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveStrengthUnits_26
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveStrengthUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 26;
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
        /// CWE collection at 27. RXG's comparable list is named Indication_22, so both the property
        /// name and the position differ between the two classes.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> GiveIndication_27
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.giveIndication;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 27));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.giveIndication = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 28. This field and the package fields at 29 and 30 have no counterpart on RXG.
        /// </summary>
        public global::Alrora.Core.HL7.NM DispensePackageSize_28
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.dispensePackageSize;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 28;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.dispensePackageSize = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 29, with its own lazily created object independent of the package size at 28.
        /// </summary>
        public global::Alrora.Core.HL7.CWE DispensePackageSizeUnit_29
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.dispensePackageSizeUnit;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 29;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.dispensePackageSizeUnit = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at 30. Reading it does not create any neighbouring field, since every getter touches
        /// only its own backing slot.
        /// </summary>
        public global::Alrora.Core.HL7.ID DispensePackageMethod_30
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.dispensePackageMethod;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 30;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.dispensePackageMethod = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE collection at 31. The constructor argument 31 is the only thing tying this list to
        /// its slot, so it has to stay equal to the property suffix.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> SupplementaryCode_31
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.supplementaryCode;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 31));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.supplementaryCode = existing;
                return result;
            }
        }

        /// <summary>
        /// DTM at 32, created like the date-time at 18. The two caches are separate, so each keeps
        /// its own instance for the life of the segment object.
        /// </summary>
        public global::Alrora.Core.HL7.DTM OriginalOrderDateTime_32
        {
            get
            {
                global::Alrora.Core.HL7.DTM existing;
                existing = this.originalOrderDateTime;
                global::Alrora.Core.HL7.DTM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.DTM();
                    created.Position = 32;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.DTM result;
                result = existing;
                this.originalOrderDateTime = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 33. RXG's property of the same name sits at 23, ten places earlier.
        /// </summary>
        public global::Alrora.Core.HL7.NM GiveDrugStrengthVolume_33
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.giveDrugStrengthVolume;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 33;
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
        /// CWE at 34, and 24 on RXG, keeping the same ten-place gap as the volume field before it.
        /// </summary>
        public global::Alrora.Core.HL7.CWE GiveDrugStrengthVolumeUnits_34
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.giveDrugStrengthVolumeUnits;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 34;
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
        /// CWE at 35 with no RXG counterpart. Like the other single fields, it receives its
        /// position by property assignment right after construction.
        /// </summary>
        public global::Alrora.Core.HL7.CWE ControlledSubstanceSchedule_35
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.controlledSubstanceSchedule;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 35;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.controlledSubstanceSchedule = existing;
                return result;
            }
        }

        /// <summary>
        /// ID at 36. The getter matches every other ID getter here, differing only in its backing
        /// field and the constant 36.
        /// </summary>
        public global::Alrora.Core.HL7.ID FormularyStatus_36
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.formularyStatus;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 36;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.formularyStatus = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE collection at 37, the seventh and last list in this class. The fields at positions
        /// 38 to 44 are all single objects.
        /// </summary>
        public global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> PharmaceuticalSubstanceAlternative_37
        {
            get
            {
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> existing;
                existing = this.pharmaceuticalSubstanceAlternative;
                existing = (existing ?? new global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE>(this.Segment, 37));
                global::Alrora.Core.HL7.FieldNodeList<global::Alrora.Core.HL7.CWE> result;
                result = existing;
                this.pharmaceuticalSubstanceAlternative = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 38. The first read allocates the object, so reading every property of a fresh RXE
        /// leaves all 44 backing fields filled.
        /// </summary>
        public global::Alrora.Core.HL7.CWE PharmacyOfMostRecentFill_38
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.pharmacyOfMostRecentFill;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 38;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.pharmacyOfMostRecentFill = existing;
                return result;
            }
        }

        /// <summary>
        /// NM at 39, separate from DispenseAmount_10 even though both are NM. Only the position
        /// constant and backing field tell them apart.
        /// </summary>
        public global::Alrora.Core.HL7.NM InitialDispenseAmount_39
        {
            get
            {
                global::Alrora.Core.HL7.NM existing;
                existing = this.initialDispenseAmount;
                global::Alrora.Core.HL7.NM created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.NM();
                    created.Position = 39;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.NM result;
                result = existing;
                this.initialDispenseAmount = existing;
                return result;
            }
        }

        /// <summary>
        /// CWE at 40. Positions 40 to 43 here match RXG's 27 to 30, an offset of thirteen, although
        /// RXG names this field DispenseToPharmacy_27.
        /// </summary>
        public global::Alrora.Core.HL7.CWE DispensingPharmacy_40
        {
            get
            {
                global::Alrora.Core.HL7.CWE existing;
                existing = this.dispensingPharmacy;
                global::Alrora.Core.HL7.CWE created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.CWE();
                    created.Position = 40;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.CWE result;
                result = existing;
                this.dispensingPharmacy = existing;
                return result;
            }
        }

        /// <summary>
        /// XAD at 41, the first of two XAD fields here. Deliver_ToAddress_43 is the other, so a
        /// mistyped constant between them would still compile.
        /// </summary>
        public global::Alrora.Core.HL7.XAD DispensingPharmacyAddress_41
        {
            get
            {
                global::Alrora.Core.HL7.XAD existing;
                existing = this.dispensingPharmacyAddress;
                global::Alrora.Core.HL7.XAD created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.XAD();
                    created.Position = 41;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.XAD result;
                result = existing;
                this.dispensingPharmacyAddress = existing;
                return result;
            }
        }

        /// <summary>
        /// PL at 42, and 29 on RXG, within the thirteen-place offset that covers positions 40 to
        /// 43.
        /// </summary>
        public global::Alrora.Core.HL7.PL Deliver_ToPatientLocation_42
        {
            get
            {
                global::Alrora.Core.HL7.PL existing;
                existing = this.deliverToPatientLocation;
                global::Alrora.Core.HL7.PL created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.PL();
                    created.Position = 42;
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
        /// XAD at 43 here and 30 on RXG, where it is that segment's last property.
        /// </summary>
        public global::Alrora.Core.HL7.XAD Deliver_ToAddress_43
        {
            get
            {
                global::Alrora.Core.HL7.XAD existing;
                existing = this.deliverToAddress;
                global::Alrora.Core.HL7.XAD created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.XAD();
                    created.Position = 43;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.XAD result;
                result = existing;
                this.deliverToAddress = existing;
                return result;
            }
        }

        /// <summary>
        /// Highest position in RXE. On RXG the same-named ID field is 26 and comes before the
        /// pharmacy and delivery fields, so the order of these properties differs between the two
        /// classes, not just their numbers.
        /// </summary>
        public global::Alrora.Core.HL7.ID PharmacyOrderType_44
        {
            get
            {
                global::Alrora.Core.HL7.ID existing;
                existing = this.pharmacyOrderType;
                global::Alrora.Core.HL7.ID created;
                if ((existing == null))
                {
                    created = new global::Alrora.Core.HL7.ID();
                    created.Position = 44;
                    created.Segment = this.Segment;
                    existing = created;
                }
                global::Alrora.Core.HL7.ID result;
                result = existing;
                this.pharmacyOrderType = existing;
                return result;
            }
        }
    }
}
