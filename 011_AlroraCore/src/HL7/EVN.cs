/*
 * Maps the seven EVN fields to properties that build their field object on first read and cache
 * it. Every position uses the Position/Segment initializer except 5, which is a list. DTM is used
 * at 2, 3 and 6, each with its own backing field.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  EVN message segment
	/// </summary>
	public class EVN : BaseSegment
	{
        private ID eventTypeCode;
        public ID EventTypeCode_01 => eventTypeCode ?? (eventTypeCode = new ID { Position = 1, Segment = Segment });
        private DTM recordedDateTime;
        public DTM RecordedDateTime_02 => recordedDateTime ?? (recordedDateTime = new DTM { Position = 2, Segment = Segment });
        private DTM dateTimePlannedEvent;
        public DTM DateTimePlannedEvent_03 => dateTimePlannedEvent ?? (dateTimePlannedEvent = new DTM { Position = 3, Segment = Segment });
        private IS eventReasonCode;
        public IS EventReasonCode_04 => eventReasonCode ?? (eventReasonCode = new IS { Position = 4, Segment = Segment });
        private FieldNodeList<XCN> operatorId;
        /// <summary>
        /// OperatorID at 5 is the only list in this segment. It is constructed from Segment and 5,
        /// not through Position.
        /// </summary>
        public FieldNodeList<XCN> OperatorID_05 => operatorId ?? (operatorId = new FieldNodeList<XCN>(Segment, 5));
        private DTM eventOccurred;
        public DTM EventOccurred_06 => eventOccurred ?? (eventOccurred = new DTM { Position = 6, Segment = Segment });
        private HD eventFacility;
        public HD EventFacility_07 => eventFacility ?? (eventFacility = new HD { Position = 7, Segment = Segment });

	    public EVN() : base("EVN")
	    {
	    }


	}

}
