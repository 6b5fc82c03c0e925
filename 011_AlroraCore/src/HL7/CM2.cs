/*
 * Exposes the four CM2 fields through lazily built, cached wrappers: fields 1 to 3 are single
 * values and field 4 is a repeating FieldNodeList.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CM2 
    // Description : Clinical Study Scheduled Time Points 
    // *************************************************************
    public class CM2 : BaseSegment
    {
        public CM2() : base("CM2") { }

        private SI fieldcm2_01;
        public SI SetID_CM2_01 { get { return fieldcm2_01 != null ? fieldcm2_01 : fieldcm2_01 = new SI(1, Segment); } }

        private CWE fieldcm2_02;
        public CWE ScheduledTimePoint_02 { get { return fieldcm2_02 != null ? fieldcm2_02 : fieldcm2_02 = new CWE(2, Segment); } }

        private ST fieldcm2_03;
        public ST DescriptionOfTimePoint_03 { get { return fieldcm2_03 != null ? fieldcm2_03 : fieldcm2_03 = new ST(3, Segment); } }

        private FieldNodeList<CWE> fieldcm2_04;
        /// <summary>
        /// This field repeats, so the FieldNodeList constructor takes the segment first and
        /// position 4 second.
        /// </summary>
        public FieldNodeList<CWE> EventsScheduledThisTimePoint_04 { get { if (fieldcm2_04 == null) fieldcm2_04 = new FieldNodeList<CWE>(Segment, 4); return fieldcm2_04; } }
    }
}
