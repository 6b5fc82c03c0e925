/*
 * Maps the three ECR fields to lazily built, cached properties. Positions 1 and 2 are single
 * fields, and 3 is a list.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  ECR message segment
	/// </summary>
	public class ECR : BaseSegment
	{
        private CWE commandResponse;
        public CWE CommandResponse_01 => commandResponse ?? (commandResponse = new CWE { Position = 1, Segment = Segment });
        private DTM dateTimeCompleted;
        public DTM DateTimeCompleted_02 => dateTimeCompleted ?? (dateTimeCompleted = new DTM { Position = 2, Segment = Segment });
        private FieldNodeList<TX> commandResponseParameters;
        /// <summary>
        /// The list is built from Segment and 3 once, on first read, and the same FieldNodeList is
        /// returned from then on.
        /// </summary>
        public FieldNodeList<TX> CommandResponseParameters_03 => commandResponseParameters ?? (commandResponseParameters = new FieldNodeList<TX>(Segment, 3));

	    public ECR() : base("ECR")
	    {
	    }


	}

}
