namespace Alrora.Core.HL7
{

	/// <summary>
	///  EQP message segment
	/// </summary>
	public class EQP : BaseSegment
	{
        /// <summary>
        /// Start (3) and end (4) are both DTM. Nothing here checks that end follows start.
        /// </summary>
        private CWE eventType;
        public CWE EventType_01 => eventType ?? (eventType = new CWE { fyk = 1, fym = Segment });
        private ST fileName;
        public ST FileName_02 => fileName ?? (fileName = new ST { fyk = 2, fym = Segment });
        private DTM startDateTime;
        public DTM StartDateTime_03 => startDateTime ?? (startDateTime = new DTM { fyk = 3, fym = Segment });
        private DTM endDateTime;
        public DTM EndDateTime_04 => endDateTime ?? (endDateTime = new DTM { fyk = 4, fym = Segment });
        /// <summary>
        /// Transaction data is FT at position 5, the last field this class exposes.
        /// </summary>
        private FT transactionData;
        public FT TransactionData_05 => transactionData ?? (transactionData = new FT { fyk = 5, fym = Segment });

	    public EQP() : base("EQP")
	    {
	    }


	}

}
