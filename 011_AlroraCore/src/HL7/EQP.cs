/*
 * Maps the five EQP fields to properties that build their field object on first read and cache it.
 * The two DTM fields at 3 and 4 are separate instances.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  EQP message segment
	/// </summary>
	public class EQP : BaseSegment
	{
        private CWE eventType;
        public CWE EventType_01 => eventType ?? (eventType = new CWE { Position = 1, Segment = Segment });
        private ST fileName;
        public ST FileName_02 => fileName ?? (fileName = new ST { Position = 2, Segment = Segment });
        private DTM startDateTime;
        public DTM StartDateTime_03 => startDateTime ?? (startDateTime = new DTM { Position = 3, Segment = Segment });
        private DTM endDateTime;
        public DTM EndDateTime_04 => endDateTime ?? (endDateTime = new DTM { Position = 4, Segment = Segment });
        private FT transactionData;
        /// <summary>
        /// TransactionData at 5 is the last field. It is an FT built like the others, with Position
        /// 5 and this segment's Segment.
        /// </summary>
        public FT TransactionData_05 => transactionData ?? (transactionData = new FT { Position = 5, Segment = Segment });

	    public EQP() : base("EQP")
	    {
	    }


	}

}
