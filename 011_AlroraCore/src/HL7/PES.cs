/*
 * Gives typed access to fields 1 through 13 of an HL7 PES segment; the constructor passes the
 * identifier "PES" to BaseSegment. Each property creates its accessor on the first read, binding
 * it to this.Segment and to the field number from the region header, and caches it in a private
 * field for later reads. Fields 1 to 4, 7, 11 and 13 are FieldNodeList instances built from
 * (Segment, position). Fields 5, 6, 8, 9, 10 and 12 are single accessors set through Segment and
 * Position.
 */
namespace Alrora.Core.HL7
{
    using System;
    using System.Collections.Concurrent;
    
    public class PES : BaseSegment
    {
        public PES() : 
                base("PES")
        {
        }
        
        #region PES-1: Sender Organization Name (XON) 
        private FieldNodeList<XON> senderOrganizationName;
        /// <summary>
        /// Sender fields 1 to 4 form a group of organization, individual, address and telephone,
        /// each a list built with its own position.
        /// </summary>
        public FieldNodeList<XON> SenderOrganizationName_01 { get { return this.senderOrganizationName ?? (this.senderOrganizationName = new FieldNodeList<XON>(this.Segment, 1)); } }
        #endregion

        #region PES-2: Sender Individual Name (XCN) 
        private FieldNodeList<XCN> senderIndividualName;
        public FieldNodeList<XCN> SenderIndividualName_02 { get { return this.senderIndividualName ?? (this.senderIndividualName = new FieldNodeList<XCN>(this.Segment, 2)); } }
        #endregion

        #region PES-3: Sender Address (XAD) 
        private FieldNodeList<XAD> senderAddress;
        public FieldNodeList<XAD> SenderAddress_03 { get { return this.senderAddress ?? (this.senderAddress = new FieldNodeList<XAD>(this.Segment, 3)); } }
        #endregion

        #region PES-4: Sender Telephone (XTN) 
        private FieldNodeList<XTN> senderTelephone;
        public FieldNodeList<XTN> SenderTelephone_04 { get { return this.senderTelephone ?? (this.senderTelephone = new FieldNodeList<XTN>(this.Segment, 4)); } }
        #endregion

        #region PES-5: Sender Event Identifier (EI) 
        private EI senderEventIdentifier;
        public EI SenderEventIdentifier_05 { get { return this.senderEventIdentifier ?? (this.senderEventIdentifier = new EI { Segment = this.Segment, Position = 5 }); } }
        #endregion

        #region PES-6: Sender Sequence Number (NM) 
        private NM senderSequenceNumber;
        /// <summary>
        /// Sender Sequence Number is a single NM at position 6. The first read stores it, so
        /// repeated reads return one object.
        /// </summary>
        public NM SenderSequenceNumber_06 { get { return this.senderSequenceNumber ?? (this.senderSequenceNumber = new NM { Segment = this.Segment, Position = 6 }); } }
        #endregion

        #region PES-7: Sender Event Description (FT) 
        private FieldNodeList<FT> senderEventDescription;
        /// <summary>
        /// Field 7 is a list of FT values, while field 8, the comment, is a single FT. The return
        /// type differs even though the data type is the same.
        /// </summary>
        public FieldNodeList<FT> SenderEventDescription_07 { get { return this.senderEventDescription ?? (this.senderEventDescription = new FieldNodeList<FT>(this.Segment, 7)); } }
        #endregion

        #region PES-8: Sender Comment (FT) 
        private FT senderComment;
        public FT SenderComment_08 { get { return this.senderComment ?? (this.senderComment = new FT { Segment = this.Segment, Position = 8 }); } }
        #endregion

        #region PES-9: Sender Aware Date/Time (DTM) 
        private DTM senderAwareDateTime;
        public DTM SenderAwareDateTime_09 { get { return this.senderAwareDateTime ?? (this.senderAwareDateTime = new DTM { Segment = this.Segment, Position = 9 }); } }
        #endregion

        #region PES-10: Event Report Date (DTM) 
        private DTM eventReportDate;
        /// <summary>
        /// Event Report Date uses DTM at position 10, next to Sender Aware Date/Time at 9. Swapping
        /// the two numbers would exchange those dates without any error.
        /// </summary>
        public DTM EventReportDate_10 { get { return this.eventReportDate ?? (this.eventReportDate = new DTM { Segment = this.Segment, Position = 10 }); } }
        #endregion

        #region PES-11: Event Report Timing/Type (ID) 
        private FieldNodeList<ID> eventReportTimingType;
        public FieldNodeList<ID> EventReportTimingType_11 { get { return this.eventReportTimingType ?? (this.eventReportTimingType = new FieldNodeList<ID>(this.Segment, 11)); } }
        #endregion

        #region PES-12: Event Report Source (ID) 
        private ID eventReportSource;
        public ID EventReportSource_12 { get { return this.eventReportSource ?? (this.eventReportSource = new ID { Segment = this.Segment, Position = 12 }); } }
        #endregion

        #region PES-13: Event Reported To (ID) 
        private FieldNodeList<ID> eventReportedTo;
        /// <summary>
        /// Position 13 is the last PES field exposed here, and like field 11 it is returned as a
        /// list.
        /// </summary>
        public FieldNodeList<ID> EventReportedTo_13 { get { return this.eventReportedTo ?? (this.eventReportedTo = new FieldNodeList<ID>(this.Segment, 13)); } }
        #endregion
    }
}
