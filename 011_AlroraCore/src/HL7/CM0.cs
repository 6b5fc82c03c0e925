/*
 * Gives typed, lazily created access to the eleven CM0 fields over the segment held by
 * BaseSegment. Each getter builds its wrapper with the field position on first read and returns
 * the cached object after that. Positions 3, 5, 9 and 11 are repeating fields wrapped in
 * FieldNodeList, whose constructor takes the segment before the position.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CM0 
    // Description : Clinical Study Master 
    // *************************************************************
    public class CM0 : BaseSegment
    {
        public CM0() : base("CM0") { }

        private SI fieldcm0_01;
        public SI SetID_CM0_01 { get { return fieldcm0_01 != null ? fieldcm0_01 : fieldcm0_01 = new SI(1, Segment); } }

        private EI fieldcm0_02;
        public EI SponsorStudyID_02 { get { return fieldcm0_02 != null ? fieldcm0_02 : fieldcm0_02 = new EI(2, Segment); } }

        private FieldNodeList<EI> fieldcm0_03;
        /// <summary>
        /// Several EI values can sit at position 3, while position 2 holds a single EI.
        /// </summary>
        public FieldNodeList<EI> AlternateStudyID_03 { get { if (fieldcm0_03 == null) fieldcm0_03 = new FieldNodeList<EI>(Segment, 3); return fieldcm0_03; } }

        private ST fieldcm0_04;
        public ST TitleOfStudy_04 { get { return fieldcm0_04 != null ? fieldcm0_04 : fieldcm0_04 = new ST(4, Segment); } }

        private FieldNodeList<XCN> fieldcm0_05;
        public FieldNodeList<XCN> ChairmanOfStudy_05 { get { if (fieldcm0_05 == null) fieldcm0_05 = new FieldNodeList<XCN>(Segment, 5); return fieldcm0_05; } }

        private DT fieldcm0_06;
        /// <summary>
        /// Fields 6 and 8 use DT, not the DTM type that other segments here use for their date
        /// fields.
        /// </summary>
        public DT LastIRBApprovalDate_06 { get { return fieldcm0_06 != null ? fieldcm0_06 : fieldcm0_06 = new DT(6, Segment); } }

        private NM fieldcm0_07;
        public NM TotalAccrualToDate_07 { get { return fieldcm0_07 != null ? fieldcm0_07 : fieldcm0_07 = new NM(7, Segment); } }

        private DT fieldcm0_08;
        public DT LastAccrualDate_08 { get { return fieldcm0_08 != null ? fieldcm0_08 : fieldcm0_08 = new DT(8, Segment); } }

        private FieldNodeList<XCN> fieldcm0_09;
        public FieldNodeList<XCN> ContactForStudy_09 { get { if (fieldcm0_09 == null) fieldcm0_09 = new FieldNodeList<XCN>(Segment, 9); return fieldcm0_09; } }

        private XTN fieldcm0_10;
        public XTN ContactSTelephoneNumber_10 { get { return fieldcm0_10 != null ? fieldcm0_10 : fieldcm0_10 = new XTN(10, Segment); } }

        private FieldNodeList<XAD> fieldcm0_11;
        /// <summary>
        /// This is the last field; position 11 repeats, unlike the single XTN at position 10.
        /// </summary>
        public FieldNodeList<XAD> ContactSAddress_11 { get { if (fieldcm0_11 == null) fieldcm0_11 = new FieldNodeList<XAD>(Segment, 11); return fieldcm0_11; } }
    }
}
