namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of OM5, which lists the tests inside an ordered battery. Field 1 links it to OM1.
    /// </summary>
    public class OM5 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM5 Segment
        /// </summary>
        public OM5() : base("OM5") { }

        #endregion

		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM5)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		/// <summary>
		/// One entry per component test. An empty list means the battery names no components here.
		/// </summary>
		private FieldNodeList<CWE> includedTestObservations;
		/// <summary>
		/// Returns Test/Observations Included Within an Ordered Test Battery (Field #02 OM5)
		/// </summary>
        public FieldNodeList<CWE> TestObservationsIncludedWithinAnOrderedTestBattery_02 { get => includedTestObservations ?? (includedTestObservations = new FieldNodeList<CWE>(Segment, 2)); }

		private ST observationIdSuffixes;
		/// <summary>
		/// Returns Observation ID Suffixes (Field #03 OM5)
		/// </summary>
        public ST ObservationIDSuffixes_03 { get => observationIdSuffixes ?? (observationIdSuffixes = new ST() { Position = 3, Segment = Segment }); }
    }
}
