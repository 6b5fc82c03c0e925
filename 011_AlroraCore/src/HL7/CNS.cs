/*
 * Maps the six CNS fields onto single-value wrappers that are created on first read and cached in
 * backing fields. The fields pair up as starting and ending values for a reference number, a
 * date-time and a code. No field here uses FieldNodeList.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CNS 
    // Description : Clear Notification 
    // *************************************************************
    public class CNS : BaseSegment
    {
        public CNS() : base("CNS") { }

        private NM fieldcns_01;
        /// <summary>
        /// Positions 1 and 2 are both NM, so only the property name tells the starting and ending
        /// values apart; the position argument must match the name.
        /// </summary>
        public NM StartingNotificationReferenceNumber_01 { get { return fieldcns_01 != null ? fieldcns_01 : fieldcns_01 = new NM(1, Segment); } }

        private NM fieldcns_02;
        public NM EndingNotificationReferenceNumber_02 { get { return fieldcns_02 != null ? fieldcns_02 : fieldcns_02 = new NM(2, Segment); } }

        private DTM fieldcns_03;
        public DTM StartingNotificationDateTime_03 { get { return fieldcns_03 != null ? fieldcns_03 : fieldcns_03 = new DTM(3, Segment); } }

        private DTM fieldcns_04;
        public DTM EndingNotificationDateTime_04 { get { return fieldcns_04 != null ? fieldcns_04 : fieldcns_04 = new DTM(4, Segment); } }

        private CWE fieldcns_05;
        /// <summary>
        /// The codes at 5 and 6 follow the same starting and ending pairing as the numbers and
        /// date-times above.
        /// </summary>
        public CWE StartingNotificationCode_05 { get { return fieldcns_05 != null ? fieldcns_05 : fieldcns_05 = new CWE(5, Segment); } }

        private CWE fieldcns_06;
        public CWE EndingNotificationCode_06 { get { return fieldcns_06 != null ? fieldcns_06 : fieldcns_06 = new CWE(6, Segment); } }
    }
}
