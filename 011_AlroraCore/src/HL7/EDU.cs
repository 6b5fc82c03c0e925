/*
 * Maps the nine EDU fields to properties that create their field object on first read and keep it
 * in a backing field. Positions 1 to 8 are single values set up with Position and Segment, and 9
 * is a list built from the same two values. DR is used twice, at 3 and 4, with separate caches.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  EDU message segment
	/// </summary>
	public class EDU : BaseSegment
	{
        private SI setId;
        /// <summary>
        /// The property name carries the segment name, SetID_EDU_01, but the backing field is plain
        /// setId and the position is still 1. The _01 suffix and Position still agree.
        /// </summary>
        public SI SetID_EDU_01 => setId ?? (setId = new SI { Position = 1, Segment = Segment });
        private IS academicDegree;
        public IS AcademicDegree_02 => academicDegree ?? (academicDegree = new IS { Position = 2, Segment = Segment });
        private DR academicDegreeProgramDateRange;
        public DR AcademicDegreeProgramDateRange_03 => academicDegreeProgramDateRange ?? (academicDegreeProgramDateRange = new DR { Position = 3, Segment = Segment });
        private DR academicDegreeProgramParticipationDateRange;
        public DR AcademicDegreeProgramParticipationDateRange_04 => academicDegreeProgramParticipationDateRange ?? (academicDegreeProgramParticipationDateRange = new DR { Position = 4, Segment = Segment });
        private DT academicDegreeGrantedDate;
        public DT AcademicDegreeGrantedDate_05 => academicDegreeGrantedDate ?? (academicDegreeGrantedDate = new DT { Position = 5, Segment = Segment });
        private XON school;
        public XON School_06 => school ?? (school = new XON { Position = 6, Segment = Segment });
        private CWE schoolTypeCode;
        public CWE SchoolTypeCode_07 => schoolTypeCode ?? (schoolTypeCode = new CWE { Position = 7, Segment = Segment });
        private XAD schoolAddress;
        public XAD SchoolAddress_08 => schoolAddress ?? (schoolAddress = new XAD { Position = 8, Segment = Segment });
        /// <summary>
        /// The major field of study is the only list in this segment. It is built from Segment and
        /// position 9, not with the Position/Segment initializer.
        /// </summary>
        private FieldNodeList<CWE> majorFieldOfStudy;
        public FieldNodeList<CWE> MajorFieldOfStudy_09 => majorFieldOfStudy ?? (majorFieldOfStudy = new FieldNodeList<CWE>(Segment, 9));

	    /// <summary>
	    /// Passes "EDU" to BaseSegment and does nothing else. No field object exists until a
	    /// property is read.
	    /// </summary>
	    public EDU() : base("EDU")
	    {
	    }


	}

}
