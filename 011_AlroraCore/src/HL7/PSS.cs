/*
 * Provides typed accessors for the five fields of an HL7 PSS (product/service section) segment. On
 * its first read, each property builds its field object with the matching 1-based Item and the
 * inherited Segment, caches it, and returns that same object on later reads.
 */
namespace Alrora.Core.HL7
{
    public class PSS : BaseSegment
    {
        private EI providerProductServiceSectionNumber;
        private EI payerProductServiceSectionNumber;
        private SI productServiceSectionSequenceNumber;
        private CP billedAmount;
        private ST sectionDescriptionOrHeading;

        /// <summary>
        /// The "PSS" identifier passed here is the only thing the constructor sets up. Accessors
        /// are created only when their property is read.
        /// </summary>
        public PSS() : base("PSS") { }

        public EI ProviderProductServiceSectionNumber_01 { get { return providerProductServiceSectionNumber ?? (providerProductServiceSectionNumber = new EI { Item = 1, Segment = Segment }); } }
        public EI PayerProductServiceSectionNumber_02 { get { return payerProductServiceSectionNumber ?? (payerProductServiceSectionNumber = new EI { Item = 2, Segment = Segment }); } }
        public SI ProductServiceSectionSequenceNumber_03 { get { return productServiceSectionSequenceNumber ?? (productServiceSectionSequenceNumber = new SI { Item = 3, Segment = Segment }); } }
        public CP BilledAmount_04 { get { return billedAmount ?? (billedAmount = new CP { Item = 4, Segment = Segment }); } }
        public ST SectionDescriptionOrHeading_05 { get { return sectionDescriptionOrHeading ?? (sectionDescriptionOrHeading = new ST { Item = 5, Segment = Segment }); } }
    }
}
