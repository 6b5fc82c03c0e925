/*
 * Provides typed access to the 23 positions of the segment coded "PCR", with each field object
 * built lazily by its getter. On first read a getter creates the field with its Position and the
 * segment's current Segment value, stores it in its backing field, and returns it. Later reads get
 * the same instance, so values written through it stay. Positions 12, 21, 22 and 23 are list-typed
 * and come from the FieldNodeList constructor with Segment and position as arguments; the rest
 * come from object initializers. The constructor only supplies the code and builds no fields.
 */
namespace Alrora.Core.HL7 {
    
    public class PCR : BaseSegment
    {
        /// <summary>
        /// Each backing field is null until its property is read, and only that property's getter
        /// ever assigns it.
        /// </summary>
        private CWE implicatedProduct;
        
        private IS genericProduct;
        
        private CWE productClass;
        
        private CQ totalDurationOfTherapy;
        
        private DTM productManufactureDate;
        
        private DTM productExpirationDate;
        
        private DTM productImplantationDate;
        
        private DTM productExplantationDate;
        
        private IS singleUseDevice;
        
        private CWE indicationForProductUse;
        
        private IS productProblem;
        
        private FieldNodeList<ST> productSerialLotNumber;
        
        private IS productAvailableForInspection;
        
        private CWE productEvaluationPerformed;
        
        private CWE productEvaluationStatus;
        
        private CWE productEvaluationResults;
        
        private ID evaluatedProductSource;
        
        private DTM dateProductReturnedToManufacturer;
        
        private ID deviceOperatorQualifications;
        
        private ID relatednessAssessment;
        
        private FieldNodeList<ID> actionTakenInResponseToTheEvent;
        
        private FieldNodeList<ID> eventCausalityObservations;
        
        private FieldNodeList<ID> indirectExposureMechanism;
        
        /// <summary>
        /// Passes "PCR" to BaseSegment, so a new instance holds 23 null backing fields.
        /// </summary>
        public PCR() : 
                base("PCR") {
        }

        public CWE ImplicatedProduct_01
        {
            get {
                // The ?? means only the first read allocates. That read builds CWE with Position 1
                // and whatever this.Segment holds then, and a later read returns that same object
                // even if Segment has since changed.
                return this.implicatedProduct = this.implicatedProduct ?? new CWE { Position = 1, Segment = this.Segment };
            }
        }
        
        public IS GenericProduct_02
        {
            get {
                return this.genericProduct = this.genericProduct ?? new IS { Position = 2, Segment = this.Segment };
            }
        }
        
        public CWE ProductClass_03
        {
            get {
                return this.productClass = this.productClass ?? new CWE { Position = 3, Segment = this.Segment };
            }
        }
        
        public CQ TotalDurationOfTherapy_04
        {
            get {
                return this.totalDurationOfTherapy = this.totalDurationOfTherapy ?? new CQ { Position = 4, Segment = this.Segment };
            }
        }
        
        /// <summary>
        /// Positions 5 to 8 are all DTM. Only the Position values keep them apart.
        /// </summary>
        public DTM ProductManufactureDate_05
        {
            get {
                return this.productManufactureDate = this.productManufactureDate ?? new DTM { Position = 5, Segment = this.Segment };
            }
        }
        
        public DTM ProductExpirationDate_06
        {
            get {
                return this.productExpirationDate = this.productExpirationDate ?? new DTM { Position = 6, Segment = this.Segment };
            }
        }
        
        public DTM ProductImplantationDate_07
        {
            get {
                return this.productImplantationDate = this.productImplantationDate ?? new DTM { Position = 7, Segment = this.Segment };
            }
        }
        
        public DTM ProductExplantationDate_08
        {
            get {
                return this.productExplantationDate = this.productExplantationDate ?? new DTM { Position = 8, Segment = this.Segment };
            }
        }
        
        public IS SingleUseDevice_09
        {
            get {
                // Positions 2, 9, 11 and 13 are all IS. A getter copied between them compiles
                // unchanged, so check the Position value as well as the type.
                return this.singleUseDevice = this.singleUseDevice ?? new IS { Position = 9, Segment = this.Segment };
            }
        }
        
        public CWE IndicationForProductUse_10
        {
            get {
                return this.indicationForProductUse = this.indicationForProductUse ?? new CWE { Position = 10, Segment = this.Segment };
            }
        }
        
        public IS ProductProblem_11
        {
            get {
                return this.productProblem = this.productProblem ?? new IS { Position = 11, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<ST> ProductSerialLotNumber_12
        {
            get {
                // Position 12 is a list of ST built from Segment and 12, and it is the only list
                // before position 21.
                return this.productSerialLotNumber = this.productSerialLotNumber ?? new FieldNodeList<ST>(Segment, 12);
            }
        }
        
        public IS ProductAvailableForInspection_13
        {
            get {
                return this.productAvailableForInspection = this.productAvailableForInspection ?? new IS { Position = 13, Segment = this.Segment };
            }
        }
        
        public CWE ProductEvaluationPerformed_14
        {
            get {
                // Positions 14, 15 and 16 are consecutive CWE fields, distinguished only by their
                // numbers.
                return this.productEvaluationPerformed = this.productEvaluationPerformed ?? new CWE { Position = 14, Segment = this.Segment };
            }
        }
        
        public CWE ProductEvaluationStatus_15
        {
            get {
                return this.productEvaluationStatus = this.productEvaluationStatus ?? new CWE { Position = 15, Segment = this.Segment };
            }
        }
        
        public CWE ProductEvaluationResults_16
        {
            get {
                return this.productEvaluationResults = this.productEvaluationResults ?? new CWE { Position = 16, Segment = this.Segment };
            }
        }
        
        public ID EvaluatedProductSource_17
        {
            get {
                // Positions 17, 19 and 20 are ID. Position 18 between them is a DTM, separate from
                // the 5 to 8 group.
                return this.evaluatedProductSource = this.evaluatedProductSource ?? new ID { Position = 17, Segment = this.Segment };
            }
        }
        
        public DTM DateProductReturnedToManufacturer_18
        {
            get {
                return this.dateProductReturnedToManufacturer = this.dateProductReturnedToManufacturer ?? new DTM { Position = 18, Segment = this.Segment };
            }
        }
        
        public ID DeviceOperatorQualifications_19
        {
            get {
                return this.deviceOperatorQualifications = this.deviceOperatorQualifications ?? new ID { Position = 19, Segment = this.Segment };
            }
        }
        
        public ID RelatednessAssessment_20
        {
            get {
                return this.relatednessAssessment = this.relatednessAssessment ?? new ID { Position = 20, Segment = this.Segment };
            }
        }
        
        public FieldNodeList<ID> ActionTakenInResponseToTheEvent_21
        {
            get {
                // Positions 21, 22 and 23 are all FieldNodeList<ID>. Since the type is identical,
                // the constructor's second argument is the only thing tying each list to its
                // position.
                return this.actionTakenInResponseToTheEvent = this.actionTakenInResponseToTheEvent ?? new FieldNodeList<ID>(Segment, 21);
            }
        }
        
        public FieldNodeList<ID> EventCausalityObservations_22
        {
            get {
                return this.eventCausalityObservations = this.eventCausalityObservations ?? new FieldNodeList<ID>(Segment, 22);
            }
        }
        
        public FieldNodeList<ID> IndirectExposureMechanism_23
        {
            get {
                // Position 23 is the last in the class. Like the others, it captures Segment at
                // first read rather than at construction.
                return this.indirectExposureMechanism = this.indirectExposureMechanism ?? new FieldNodeList<ID>(Segment, 23);
            }
        }
    }
}
