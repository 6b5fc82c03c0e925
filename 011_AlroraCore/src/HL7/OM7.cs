/*
 * Gives typed, position-tagged access to the 24 fields of a segment whose code, "OM7", is handed
 * to BaseSegment. Every property follows one pattern. On first read it builds a field object
 * carrying its position and the segment's current Segment value, stores it in the matching private
 * field, and returns that same instance on every later read. Positions 3, 5, 21 and 24 are
 * list-typed and are built through the FieldNodeList constructor with Segment and position as
 * arguments. The other twenty are single fields set up with object initializers. Nothing is
 * created until a property is read.
 */
namespace Alrora.Core.HL7 {
    
    /// <summary>
    /// The only thing passed to the base is the code "OM7"; all field access goes through the
    /// properties below.
    /// </summary>
    public class OM7 : BaseSegment
    {
        /// <summary>
        /// Backing fields stay null until their property is first read. Nothing else in the class
        /// writes them, so a non-null value means the property has been read at least once.
        /// </summary>
        private NM sequenceNumber;
        
        private CWE universalServiceIdentifier;
        
        private FieldNodeList<CWE> categoryIdentifier;
        
        private TX categoryDescription;
        
        private FieldNodeList<ST> categorySynonym;
        
        private DTM effectiveStartDateTime;
        
        private DTM effectiveEndDateTime;
        
        private NM defaultDurationQuantity;
        
        private CWE defaultDurationUnits;
        
        private IS defaultFrequency;
        
        private ID consentIndicator;
        
        private CWE consentIdentifier;
        
        private DTM consentEffectiveStartDateTime;
        
        private DTM consentEffectiveEndDateTime;
        
        private NM consentIntervalQuantity;
        
        private CWE consentIntervalUnits;
        
        private NM consentWaitingPeriodQuantity;
        
        private CWE consentWaitingPeriodUnits;
        
        private DTM effectiveDateTimeOfChange;
        
        private XCN enteredBy;
        
        private FieldNodeList<PL> orderableAtLocation;
        
        private IS formularyStatus;
        
        private ID specialOrderIndicator;
        
        private FieldNodeList<CWE> primaryKeyValue;
        
        /// <summary>
        /// Passes only the segment code and builds no field objects, so a freshly constructed OM7
        /// holds 24 null backing fields.
        /// </summary>
        public OM7() : 
                base("OM7") {
        }

        /// <summary>
        /// Field position 1. The number in Position and in the property suffix must agree; shifting one
        /// without the other reads or writes the wrong field.
        /// </summary>
        public NM SequenceNumber_TestObservationMasterFile_01
        {
            get {
                // Assigning inside the return caches the result. The first read builds NM with
                // Position 1 and the current Segment; a second read finds it non-null and returns
                // that same object, so anything written through it persists. Segment is copied at
                // that first read, so the field keeps whatever value this.Segment held then.
                return this.sequenceNumber = this.sequenceNumber ?? new NM { Position = 1, Segment = this.Segment };
            }
        }
        
        public CWE UniversalServiceIdentifier_02
        {
            get {
                return this.universalServiceIdentifier = this.universalServiceIdentifier ?? new CWE { Position = 2, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<CWE> CategoryIdentifier_03
        {
            get {
                // List-typed positions use the FieldNodeList constructor instead of an
                // initializer, with the segment first and the position second. The 3 here must
                // match the suffix just as Position does for single fields.
                return this.categoryIdentifier = this.categoryIdentifier ?? new FieldNodeList<CWE>(Segment, 3);
            }
        }
        
        public TX CategoryDescription_04
        {
            get {
                return this.categoryDescription = this.categoryDescription ?? new TX { Position = 4, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<ST> CategorySynonym_05
        {
            get {
                return this.categorySynonym = this.categorySynonym ?? new FieldNodeList<ST>(Segment, 5);
            }
        }
        
        /// <summary>
        /// Backing field names drop the TestService wording of the property names, so trace a field
        /// by its position number rather than by searching for its name.
        /// </summary>
        public DTM EffectiveTestServiceStartDateTime_06
        {
            get {
                // Positions 6 and 7 are both DTM, so only the numbers 6 and 7 separate start from
                // end. Exchanging them would compile and silently swap the two dates.
                return this.effectiveStartDateTime = this.effectiveStartDateTime ?? new DTM { Position = 6, Segment = this.Segment };
            }
        }
        
        public DTM EffectiveTestServiceEndDateTime_07
        {
            get {
                return this.effectiveEndDateTime = this.effectiveEndDateTime ?? new DTM { Position = 7, Segment = this.Segment };
            }
        }
        
        public NM TestServiceDefaultDurationQuantity_08
        {
            get {
                // Quantity at 8 and units at 9 form a pair. The consent interval (15, 16) and
                // waiting period (17, 18) follow the same NM-then-CWE layout, so renumbering one
                // half of a pair leaves it matched with the wrong partner.
                return this.defaultDurationQuantity = this.defaultDurationQuantity ?? new NM { Position = 8, Segment = this.Segment };
            }
        }
        
        public CWE TestServiceDefaultDurationUnits_09
        {
            get {
                return this.defaultDurationUnits = this.defaultDurationUnits ?? new CWE { Position = 9, Segment = this.Segment };
            }
        }
        
        public IS TestServiceDefaultFrequency_10
        {
            get {
                return this.defaultFrequency = this.defaultFrequency ?? new IS { Position = 10, Segment = this.Segment };
            }
        }
        
        public ID ConsentIndicator_11
        {
            get {
                // Consent fields occupy positions 11 through 18, all single-valued. Of these, 13
                // and 14 are both DTM and depend only on their numbers to stay distinct.
                return this.consentIndicator = this.consentIndicator ?? new ID { Position = 11, Segment = this.Segment };
            }
        }
        
        public CWE ConsentIdentifier_12
        {
            get {
                return this.consentIdentifier = this.consentIdentifier ?? new CWE { Position = 12, Segment = this.Segment };
            }
        }
        
        public DTM ConsentEffectiveStartDateTime_13
        {
            get {
                return this.consentEffectiveStartDateTime = this.consentEffectiveStartDateTime ?? new DTM { Position = 13, Segment = this.Segment };
            }
        }
        
        public DTM ConsentEffectiveEndDateTime_14
        {
            get {
                return this.consentEffectiveEndDateTime = this.consentEffectiveEndDateTime ?? new DTM { Position = 14, Segment = this.Segment };
            }
        }
        
        public NM ConsentIntervalQuantity_15
        {
            get {
                return this.consentIntervalQuantity = this.consentIntervalQuantity ?? new NM { Position = 15, Segment = this.Segment };
            }
        }
        
        public CWE ConsentIntervalUnits_16
        {
            get {
                return this.consentIntervalUnits = this.consentIntervalUnits ?? new CWE { Position = 16, Segment = this.Segment };
            }
        }
        
        public NM ConsentWaitingPeriodQuantity_17
        {
            get {
                return this.consentWaitingPeriodQuantity = this.consentWaitingPeriodQuantity ?? new NM { Position = 17, Segment = this.Segment };
            }
        }
        
        public CWE ConsentWaitingPeriodUnits_18
        {
            get {
                return this.consentWaitingPeriodUnits = this.consentWaitingPeriodUnits ?? new CWE { Position = 18, Segment = this.Segment };
            }
        }
        
        public DTM EffectiveDateTimeOfChange_19
        {
            get {
                // Position 19 is the fifth DTM in the class, after 6, 7, 13 and 14, and only its
                // number separates it from them.
                return this.effectiveDateTimeOfChange = this.effectiveDateTimeOfChange ?? new DTM { Position = 19, Segment = this.Segment };
            }
        }
        
        public XCN EnteredBy_20
        {
            get {
                return this.enteredBy = this.enteredBy ?? new XCN { Position = 20, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<PL> Orderable_AtLocation_21
        {
            get {
                // A list of PL built the same way as positions 3 and 5. The 21 appears both as the
                // constructor argument and in the property suffix.
                return this.orderableAtLocation = this.orderableAtLocation ?? new FieldNodeList<PL>(Segment, 21);
            }
        }
        
        public IS FormularyStatus_22
        {
            get {
                return this.formularyStatus = this.formularyStatus ?? new IS { Position = 22, Segment = this.Segment };
            }
        }
        
        public ID SpecialOrderIndicator_23
        {
            get {
                return this.specialOrderIndicator = this.specialOrderIndicator ?? new ID { Position = 23, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<CWE> PrimaryKeyValue_CDM_24
        {
            get {
                // Position 24 is the highest in the class. Like the other lists, it receives
                // Segment at first read, not at construction.
                return this.primaryKeyValue = this.primaryKeyValue ?? new FieldNodeList<CWE>(Segment, 24);
            }
        }
    }
}
