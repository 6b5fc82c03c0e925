/*
 * Maps the twelve ERR fields to properties that create their object on first read and then return
 * the cached one. Seven positions (1, 2, 6, 9, 11, 12) are FieldNodeList values built with the
 * constructor from Segment and the position number. The remaining five are single objects set up
 * with Position and Segment. Lists and single fields are interleaved, so each property's kind has
 * to be read from its own line.
 */
namespace Alrora.Core.HL7
{

	/// <summary>
	///  ERR message segment
	/// </summary>
	public class ERR : BaseSegment
	{
        /// <summary>
        /// Positions 1 and 2 are lists of ELD and ERL elements, constructed with (Segment, n). The
        /// single-valued CWE at 3 uses the Position/Segment initializer.
        /// </summary>
        private FieldNodeList<ELD> errorCodeAndLocation;
        public FieldNodeList<ELD> ErrorCodeAndLocation_01 => errorCodeAndLocation ?? (errorCodeAndLocation = new FieldNodeList<ELD>(Segment, 1));
        private FieldNodeList<ERL> errorLocation;
        public FieldNodeList<ERL> ErrorLocation_02 => errorLocation ?? (errorLocation = new FieldNodeList<ERL>(Segment, 2));
        private CWE hl7ErrorCode;
        public CWE HL7ErrorCode_03 => hl7ErrorCode ?? (hl7ErrorCode = new CWE { Position = 3, Segment = Segment });
        private ID severity;
        public ID Severity_04 => severity ?? (severity = new ID { Position = 4, Segment = Segment });
        private CWE applicationErrorCode;
        public CWE ApplicationErrorCode_05 => applicationErrorCode ?? (applicationErrorCode = new CWE { Position = 5, Segment = Segment });
        private FieldNodeList<ST> applicationErrorParameter;
        /// <summary>
        /// The parameter list at 6 holds ST items. The fields on either side, 5 and 7, are single
        /// objects, not lists.
        /// </summary>
        public FieldNodeList<ST> ApplicationErrorParameter_06 => applicationErrorParameter ?? (applicationErrorParameter = new FieldNodeList<ST>(Segment, 6));
        private TX diagnosticInformation;
        public TX DiagnosticInformation_07 => diagnosticInformation ?? (diagnosticInformation = new TX { Position = 7, Segment = Segment });
        private TX userMessage;
        public TX UserMessage_08 => userMessage ?? (userMessage = new TX { Position = 8, Segment = Segment });
        private FieldNodeList<IS> informPersonIndicator;
        /// <summary>
        /// Position 9 is a list of IS. The single CWE at 10 sits between the lists at 9 and 11.
        /// </summary>
        public FieldNodeList<IS> InformPersonIndicator_09 => informPersonIndicator ?? (informPersonIndicator = new FieldNodeList<IS>(Segment, 9));
        private CWE overrideType;
        public CWE OverrideType_10 => overrideType ?? (overrideType = new CWE { Position = 10, Segment = Segment });
        private FieldNodeList<CWE> overrideReasonCode;
        public FieldNodeList<CWE> OverrideReasonCode_11 => overrideReasonCode ?? (overrideReasonCode = new FieldNodeList<CWE>(Segment, 11));
        private FieldNodeList<XTN> helpDeskContactPoint;
        public FieldNodeList<XTN> HelpDeskContactPoint_12 => helpDeskContactPoint ?? (helpDeskContactPoint = new FieldNodeList<XTN>(Segment, 12));

	    /// <summary>
	    /// Passes "ERR" to BaseSegment. The lists, like the single fields, are not created here but
	    /// on first read.
	    /// </summary>
	    public ERR() : base("ERR")
	    {
	    }


	}

}
