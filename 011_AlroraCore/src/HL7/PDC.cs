/*
 * Maps the HL7 PDC segment onto typed field accessors, and the constructor passes the identifier
 * "PDC" to BaseSegment. Every property follows one pattern. On the first read it builds an
 * accessor bound to this.Segment and to the field number from its region header, then stores it in
 * a private backing field and returns that same object afterwards. Fields 1, 6 and 8 come back as
 * FieldNodeList instances built from (Segment, position). The rest are single accessors set up
 * through Segment and Position.
 */
namespace Alrora.Core.HL7
{
    using System.Collections.Concurrent;
    
    public class PDC : BaseSegment
    {
        public PDC() : 
                base("PDC")
        {
        }

        #region PDC-1: Manufacturer/Distributor (XON) 
        private FieldNodeList<XON> manufacturerDistributor;
        /// <summary>
        /// The getter only creates and caches the list for position 1. Reading and writing the
        /// field's content is left to FieldNodeList and the segment.
        /// </summary>
        public FieldNodeList<XON> ManufacturerDistributor_01 { get { return this.manufacturerDistributor ?? (this.manufacturerDistributor = new FieldNodeList<XON>(this.Segment, 1)); } }
        #endregion

        #region PDC-2: Country (CWE) 
        private CWE country;
        public CWE Country_02 { get { return this.country ?? (this.country = new CWE { Segment = this.Segment, Position = 2 }); } }
        #endregion

        #region PDC-3: Brand Name (ST) 
        private ST brandName;
        public ST BrandName_03 { get { return this.brandName ?? (this.brandName = new ST { Segment = this.Segment, Position = 3 }); } }
        #endregion

        #region PDC-4: Device Family Name (ST) 
        private ST deviceFamilyName;
        public ST DeviceFamilyName_04 { get { return this.deviceFamilyName ?? (this.deviceFamilyName = new ST { Segment = this.Segment, Position = 4 }); } }
        #endregion

        #region PDC-5: Generic Name (CWE) 
        private CWE genericName;
        public CWE GenericName_05 { get { return this.genericName ?? (this.genericName = new CWE { Segment = this.Segment, Position = 5 }); } }
        #endregion

        #region PDC-6: Model Identifier (ST) 
        private FieldNodeList<ST> modelIdentifier;
        /// <summary>
        /// Model Identifier is exposed as a list, even though its data type matches the
        /// single-valued BrandName_03. Switching a field between the two shapes changes the public
        /// property type that callers see.
        /// </summary>
        public FieldNodeList<ST> ModelIdentifier_06 { get { return this.modelIdentifier ?? (this.modelIdentifier = new FieldNodeList<ST>(this.Segment, 6)); } }
        #endregion

        #region PDC-7: Catalogue Identifier (ST) 
        private ST catalogueIdentifier;
        public ST CatalogueIdentifier_07 { get { return this.catalogueIdentifier ?? (this.catalogueIdentifier = new ST { Segment = this.Segment, Position = 7 }); } }
        #endregion

        #region PDC-8: Other Identifier (ST) 
        private FieldNodeList<ST> otherIdentifier;
        /// <summary>
        /// Position 8 goes to the FieldNodeList constructor rather than through a Position
        /// initializer, so renumbering this field means editing the constructor argument.
        /// </summary>
        public FieldNodeList<ST> OtherIdentifier_08 { get { return this.otherIdentifier ?? (this.otherIdentifier = new FieldNodeList<ST>(this.Segment, 8)); } }
        #endregion

        #region PDC-9: Product Code (CWE) 
        private CWE productCode;
        public CWE ProductCode_09 { get { return this.productCode ?? (this.productCode = new CWE { Segment = this.Segment, Position = 9 }); } }
        #endregion

        #region PDC-10: Marketing Basis (ID) 
        private ID marketingBasis;
        public ID MarketingBasis_10 { get { return this.marketingBasis ?? (this.marketingBasis = new ID { Segment = this.Segment, Position = 10 }); } }
        #endregion

        #region PDC-11: Marketing Approval ID (ST) 
        private ST marketingApprovalId;
        /// <summary>
        /// The property spells ID in capitals while the backing field is marketingApprovalId; both
        /// refer to field 11.
        /// </summary>
        public ST MarketingApprovalID_11 { get { return this.marketingApprovalId ?? (this.marketingApprovalId = new ST { Segment = this.Segment, Position = 11 }); } }
        #endregion

        #region PDC-12: Labeled Shelf Life (CQ) 
        private CQ labeledShelfLife;
        /// <summary>
        /// Both shelf-life fields use the same data type at adjacent positions, 12 and 13. Swapping
        /// the numbers would exchange labeled and expected values with no type error.
        /// </summary>
        public CQ LabeledShelfLife_12 { get { return this.labeledShelfLife ?? (this.labeledShelfLife = new CQ { Segment = this.Segment, Position = 12 }); } }
        #endregion

        #region PDC-13: Expected Shelf Life (CQ) 
        private CQ expectedShelfLife;
        public CQ ExpectedShelfLife_13 { get { return this.expectedShelfLife ?? (this.expectedShelfLife = new CQ { Segment = this.Segment, Position = 13 }); } }
        #endregion

        #region PDC-14: Date First Marketed (DTM) 
        private DTM dateFirstMarketed;
        public DTM DateFirstMarketed_14 { get { return this.dateFirstMarketed ?? (this.dateFirstMarketed = new DTM { Segment = this.Segment, Position = 14 }); } }
        #endregion

        #region PDC-15: Date Last Marketed (DTM) 
        private DTM dateLastMarketed;
        /// <summary>
        /// Date Last Marketed, at position 15, is the last field this class exposes; fields past 15
        /// have no accessor here.
        /// </summary>
        public DTM DateLastMarketed_15 { get { return this.dateLastMarketed ?? (this.dateLastMarketed = new DTM { Segment = this.Segment, Position = 15 }); } }
        #endregion
    }
}
