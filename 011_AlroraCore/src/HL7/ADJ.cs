/*
 * Presents the fifteen fields of an ADJ segment as typed properties. Fourteen are single wrappers
 * created on first read with Parent set to the inherited Segment and their Field number, then
 * cached. Field 7 is instead a FieldNodeList<CWE>, which reaches each repeat of that field through
 * Add, an indexer, First and enumeration.
 */
namespace Alrora.Core.HL7
{
    public class ADJ : BaseSegment
    {
        /// <summary>
        /// Supplies "ADJ" to BaseSegment.
        /// </summary>
        public ADJ() : base("ADJ")
        {
        }

        #region Properties

        private EI _ProviderAdjustmentNumber;

        public EI ProviderAdjustmentNumber_01 { get { return _ProviderAdjustmentNumber ?? (_ProviderAdjustmentNumber = new EI { Parent = Segment, Field = 1 }); } }

        private EI _PayerAdjustmentNumber;

        public EI PayerAdjustmentNumber_02 { get { return _PayerAdjustmentNumber ?? (_PayerAdjustmentNumber = new EI { Parent = Segment, Field = 2 }); } }

        private SI _AdjustmentSequenceNumber;

        public SI AdjustmentSequenceNumber_03 { get { return _AdjustmentSequenceNumber ?? (_AdjustmentSequenceNumber = new SI { Parent = Segment, Field = 3 }); } }

        private IS _AdjustmentCategory;

        public IS AdjustmentCategory_04 { get { return _AdjustmentCategory ?? (_AdjustmentCategory = new IS { Parent = Segment, Field = 4 }); } }

        private CP _AdjustmentAmount;

        /// <summary>
        /// AdjustmentAmount_05 and AdjustmentQuantity_06 are single CP and CQ wrappers; unlike
        /// field 7 they have no per-repeat access.
        /// </summary>
        public CP AdjustmentAmount_05 { get { return _AdjustmentAmount ?? (_AdjustmentAmount = new CP { Parent = Segment, Field = 5 }); } }

        private CQ _AdjustmentQuantity;

        public CQ AdjustmentQuantity_06 { get { return _AdjustmentQuantity ?? (_AdjustmentQuantity = new CQ { Parent = Segment, Field = 6 }); } }

        /// <summary>
        /// FieldNodeList takes the segment and field 7 in its constructor and sets its own Parent
        /// and Field; Count then reports the repeats under field 7 and Add appends one.
        /// </summary>
        private FieldNodeList<CWE> _AdjustmentReasonPA;

        /// <summary>
        /// The list object is cached, but each indexer call or enumeration step on it builds a new
        /// CWE wrapper for the requested repeat number.
        /// </summary>
        public FieldNodeList<CWE> AdjustmentReasonPA_07 { get { return _AdjustmentReasonPA ?? (_AdjustmentReasonPA = new FieldNodeList<CWE>(Segment, 7)); } }

        private ST _AdjustmentDescription;

        public ST AdjustmentDescription_08 { get { return _AdjustmentDescription ?? (_AdjustmentDescription = new ST { Parent = Segment, Field = 8 }); } }

        private NM _OriginalValue;

        public NM OriginalValue_09 { get { return _OriginalValue ?? (_OriginalValue = new NM { Parent = Segment, Field = 9 }); } }

        private NM _SubstituteValue;

        public NM SubstituteValue_10 { get { return _SubstituteValue ?? (_SubstituteValue = new NM { Parent = Segment, Field = 10 }); } }

        private IS _AdjustmentAction;

        public IS AdjustmentAction_11 { get { return _AdjustmentAction ?? (_AdjustmentAction = new IS { Parent = Segment, Field = 11 }); } }

        /// <summary>
        /// Fields 12 and 13 are EI wrappers like fields 1 and 2, told apart only by their Field
        /// numbers.
        /// </summary>
        private EI _ProviderAdjustmentNumberCrossReference;

        public EI ProviderAdjustmentNumberCrossReference_12 { get { return _ProviderAdjustmentNumberCrossReference ?? (_ProviderAdjustmentNumberCrossReference = new EI { Parent = Segment, Field = 12 }); } }

        private EI _ProviderProductServiceLineItemNumberCrossReference;

        public EI ProviderProductServiceLineItemNumberCrossReference_13 { get { return _ProviderProductServiceLineItemNumberCrossReference ?? (_ProviderProductServiceLineItemNumberCrossReference = new EI { Parent = Segment, Field = 13 }); } }

        private DTM _AdjustmentDate;

        public DTM AdjustmentDate_14 { get { return _AdjustmentDate ?? (_AdjustmentDate = new DTM { Parent = Segment, Field = 14 }); } }

        private XON _ResponsibleOrganization;

        public XON ResponsibleOrganization_15 { get { return _ResponsibleOrganization ?? (_ResponsibleOrganization = new XON { Parent = Segment, Field = 15 }); } }

        #endregion
    }
}
