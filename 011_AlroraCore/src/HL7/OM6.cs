namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of OM6, which holds the derivation rule for a calculated observation. Field 1
    /// links it to OM1.
    /// </summary>
    public class OM6 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM6 Segment
        /// </summary>
        public OM6() : base("OM6") { }

        #endregion

		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM6)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		/// <summary>
		/// The rule is free text. It is read as a string and never evaluated here.
		/// </summary>
		private TX derivationRule;
		/// <summary>
		/// Returns Derivation Rule (Field #02 OM6)
		/// </summary>
		public TX DerivationRule_02 { get => derivationRule ?? (derivationRule = new TX() { Position = 2, Segment = Segment }); }
    }
}
