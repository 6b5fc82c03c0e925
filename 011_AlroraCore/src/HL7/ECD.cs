/*
 * Maps the five ECD fields to properties that build their field object on first read and then
 * return the cached one. Positions 1 to 4 use the Position/Segment initializer, and 5 uses a list.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  ECD message segment
	/// </summary>
	public class ECD : BaseSegment
	{
        private NM referenceCommandNumber;
        public NM ReferenceCommandNumber_01 => referenceCommandNumber ?? (referenceCommandNumber = new NM { Position = 1, Segment = Segment });
        private CWE remoteControlCommand;
        public CWE RemoteControlCommand_02 => remoteControlCommand ?? (remoteControlCommand = new CWE { Position = 2, Segment = Segment });
        private ID responseRequired;
        public ID ResponseRequired_03 => responseRequired ?? (responseRequired = new ID { Position = 3, Segment = Segment });
        private TQ requestedCompletionTime;
        public TQ RequestedCompletionTime_04 => requestedCompletionTime ?? (requestedCompletionTime = new TQ { Position = 4, Segment = Segment });
        private FieldNodeList<TX> parameters;
        /// <summary>
        /// Parameters is the only list here. It is built from Segment and position 5 through the
        /// FieldNodeList constructor, not an initializer.
        /// </summary>
        public FieldNodeList<TX> Parameters_05 => parameters ?? (parameters = new FieldNodeList<TX>(Segment, 5));

	    public ECD() : base("ECD")
	    {
	    }


	}

}
