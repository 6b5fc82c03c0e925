/*
 * Wraps the three CM1 fields as properties that create and cache their data-type objects on first
 * access, each bound by position to the base segment.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CM1 
    // Description : Clinical Study Phases and Scheduled Time Points 
    // *************************************************************
    public class CM1 : BaseSegment
    {
        /// <summary>
        /// Only the identifier is passed on; the three wrappers stay null until they are read.
        /// </summary>
        public CM1() : base("CM1") { }

        private SI fieldcm1_01;
        public SI SetID_CM1_01 { get { return fieldcm1_01 != null ? fieldcm1_01 : fieldcm1_01 = new SI(1, Segment); } }

        private CWE fieldcm1_02;
        public CWE StudyPhaseIdentifier_02 { get { return fieldcm1_02 != null ? fieldcm1_02 : fieldcm1_02 = new CWE(2, Segment); } }

        private ST fieldcm1_03;
        public ST DescriptionOfStudyPhase_03 { get { return fieldcm1_03 != null ? fieldcm1_03 : fieldcm1_03 = new ST(3, Segment); } }
    }
}
