/*
 * Maps the five JALRENOR fields to properties that each build their field object on first read,
 * bound to this segment and a position from 1 to 5, and return the cached one after that.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  JALRENOR message segment
	/// </summary>
	public class JALRENOR : BaseSegment
	{
        private SI setId;
        public SI SetID_JALRENOR_01 => setId ?? (setId = new SI { Position = 1, Segment = Segment });
        private SI displayLevel;
        /// <summary>
        /// DisplayLevel shares the SI type with the set ID at 1 but has its own backing field and
        /// position 2.
        /// </summary>
        public SI DisplayLevel_02 => displayLevel ?? (displayLevel = new SI { Position = 2, Segment = Segment });
        private TX dataLine;
        public TX DataLine_03 => dataLine ?? (dataLine = new TX { Position = 3, Segment = Segment });
        private ST logicalBreakPoint;
        public ST LogicalBreakPoint_04 => logicalBreakPoint ?? (logicalBreakPoint = new ST { Position = 4, Segment = Segment });
        private TX resultId;
        public TX ResultID_05 => resultId ?? (resultId = new TX { Position = 5, Segment = Segment });

	    public JALRENOR() : base("JALRENOR")
	    {
	    }


	}

}
