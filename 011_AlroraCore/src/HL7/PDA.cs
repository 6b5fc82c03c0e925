/*
 * Exposes the fields of an HL7 PDA segment as typed accessors that are created only when first
 * read. The constructor hands the identifier "PDA" to BaseSegment. Each property binds an accessor
 * to this.Segment and to the field number in its region header. PDA-1 comes back as a
 * FieldNodeList built from that pair, and the other fields come back as single objects set up
 * through Segment and Position.
 */
namespace Alrora.Core.HL7
{
    using System.Collections.Concurrent;
    
    public class PDA : BaseSegment
    {
        /// <summary>
        /// The identifier "PDA" goes to BaseSegment; none of the accessors below set it themselves.
        /// </summary>
        public PDA() : 
                base("PDA")
        {
        }
        
        #region PDA-1: Death Cause Code (CWE) 
        private FieldNodeList<CWE> deathCauseCode;
        /// <summary>
        /// The ?? pattern builds the list once, on the first read, passing position 1 as the
        /// constructor's second argument. Later reads return the same cached list, still holding
        /// the Segment value read at that first access.
        /// </summary>
        public FieldNodeList<CWE> DeathCauseCode_01 { get { return this.deathCauseCode ?? (this.deathCauseCode = new FieldNodeList<CWE>(this.Segment, 1)); } }
        #endregion

        #region PDA-2: Death Location (PL) 
        private PL deathLocation;
        /// <summary>
        /// The Position value equals the HL7 field position in the region header (PDA-2). Changing one
        /// without the other reads or writes the wrong field.
        /// </summary>
        public PL DeathLocation_02 { get { return this.deathLocation ?? (this.deathLocation = new PL { Segment = this.Segment, Position = 2 }); } }
        #endregion

        #region PDA-3: Death Certified Indicator (ID) 
        private ID deathCertifiedIndicator;
        /// <summary>
        /// Same lazy pattern as the field above. The first read of this property builds an ID with
        /// Position = 3 and stores it, and every later read returns that stored object.
        /// </summary>
        public ID DeathCertifiedIndicator_03 { get { return this.deathCertifiedIndicator ?? (this.deathCertifiedIndicator = new ID { Segment = this.Segment, Position = 3 }); } }
        #endregion

        #region PDA-4: Death Certificate Signed Date/Time (DTM) 
        private DTM deathCertificateSignedDateTime;
        public DTM DeathCertificateSignedDateTime_04 { get { return this.deathCertificateSignedDateTime ?? (this.deathCertificateSignedDateTime = new DTM { Segment = this.Segment, Position = 4 }); } }
        #endregion

        #region PDA-5: Death Certified By (XCN) 
        private XCN deathCertifiedBy;
        public XCN DeathCertifiedBy_05 { get { return this.deathCertifiedBy ?? (this.deathCertifiedBy = new XCN { Segment = this.Segment, Position = 5 }); } }
        #endregion

        #region PDA-6: Autopsy Indicator (ID) 
        private ID autopsyIndicator;
        public ID AutopsyIndicator_06 { get { return this.autopsyIndicator ?? (this.autopsyIndicator = new ID { Segment = this.Segment, Position = 6 }); } }
        #endregion

        #region PDA-7: Autopsy Start and End Date/Time (DR) 
        private DR autopsyStartAndEndDateTime;
        /// <summary>
        /// Created like the other single fields, at Position 7. The property suffix _07 carries the
        /// same number, so the field can be found from either.
        /// </summary>
        public DR AutopsyStartAndEndDateTime_07 { get { return this.autopsyStartAndEndDateTime ?? (this.autopsyStartAndEndDateTime = new DR { Segment = this.Segment, Position = 7 }); } }
        #endregion

        #region PDA-8: Autopsy Performed By (XCN) 
        private XCN autopsyPerformedBy;
        public XCN AutopsyPerformedBy_08 { get { return this.autopsyPerformedBy ?? (this.autopsyPerformedBy = new XCN { Segment = this.Segment, Position = 8 }); } }
        #endregion

        #region PDA-9: Coroner Indicator (ID) 
        private ID coronerIndicator;
        public ID CoronerIndicator_09 { get { return this.coronerIndicator ?? (this.coronerIndicator = new ID { Segment = this.Segment, Position = 9 }); } }
        #endregion
    }
}
