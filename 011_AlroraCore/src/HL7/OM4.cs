namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of OM4, which holds specimen and container requirements. Field 1 links it to OM1.
    /// Each field is built once on first read.
    /// </summary>
    public class OM4 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM4 Segment
        /// </summary>
        public OM4() : base("OM4") { }

        #endregion

		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM4)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		private ID derivedSpecimen;
		/// <summary>
		/// Returns Derived Specimen (Field #02 OM4)
		/// </summary>
		public ID DerivedSpecimen_02 { get => derivedSpecimen ?? (derivedSpecimen = new ID() { Position = 2, Segment = Segment }); }

		private TX containerDescription;
		/// <summary>
		/// Returns Container Description (Field #03 OM4)
		/// </summary>
		public TX ContainerDescription_03 { get => containerDescription ?? (containerDescription = new TX() { Position = 3, Segment = Segment }); }

		/// <summary>
		/// The container volume is a bare NM number, and its unit is held separately in field 5.
		/// Reading one without the other gives a number with no unit.
		/// </summary>
		private NM containerVolume;
		/// <summary>
		/// Returns Container Volume (Field #04 OM4)
		/// </summary>
		public NM ContainerVolume_04 { get => containerVolume ?? (containerVolume = new NM() { Position = 4, Segment = Segment }); }

		private CWE containerUnits;
		/// <summary>
		/// Returns Container Units (Field #05 OM4)
		/// </summary>
		public CWE ContainerUnits_05 { get => containerUnits ?? (containerUnits = new CWE() { Position = 5, Segment = Segment }); }

		private CWE specimen;
		/// <summary>
		/// Returns Specimen (Field #06 OM4)
		/// </summary>
		public CWE Specimen_06 { get => specimen ?? (specimen = new CWE() { Position = 6, Segment = Segment }); }

		private CWE additive;
		/// <summary>
		/// Returns Additive (Field #07 OM4)
		/// </summary>
		public CWE Additive_07 { get => additive ?? (additive = new CWE() { Position = 7, Segment = Segment }); }

		private TX preparation;
		/// <summary>
		/// Returns Preparation (Field #08 OM4)
		/// </summary>
		public TX Preparation_08 { get => preparation ?? (preparation = new TX() { Position = 8, Segment = Segment }); }

		private TX specialHandlingRequirements;
		/// <summary>
		/// Returns Special Handling Requirements (Field #09 OM4)
		/// </summary>
		public TX SpecialHandlingRequirements_09 { get => specialHandlingRequirements ?? (specialHandlingRequirements = new TX() { Position = 9, Segment = Segment }); }

		/// <summary>
		/// Collection volumes and retention time use CQ, a quantity with its own units. This
		/// differs from the container volume, which splits number and unit across fields 4 and 5.
		/// </summary>
		private CQ normalCollectionVolume;
		/// <summary>
		/// Returns Normal Collection Volume (Field #10 OM4)
		/// </summary>
		public CQ NormalCollectionVolume_10 { get => normalCollectionVolume ?? (normalCollectionVolume = new CQ() { Position = 10, Segment = Segment }); }

		private CQ minimumCollectionVolume;
		/// <summary>
		/// Returns Minimum Collection Volume (Field #11 OM4)
		/// </summary>
		public CQ MinimumCollectionVolume_11 { get => minimumCollectionVolume ?? (minimumCollectionVolume = new CQ() { Position = 11, Segment = Segment }); }

		private TX specimenRequirements;
		/// <summary>
		/// Returns Specimen Requirements (Field #12 OM4)
		/// </summary>
		public TX SpecimenRequirements_12 { get => specimenRequirements ?? (specimenRequirements = new TX() { Position = 12, Segment = Segment }); }

		/// <summary>
		/// Specimen priorities may repeat, so they are a list. An empty list means none are stated.
		/// </summary>
		private FieldNodeList<ID> specimenPriorities;
		/// <summary>
		/// Returns Specimen Priorities (Field #13 OM4)
		/// </summary>
		public FieldNodeList<ID> SpecimenPriorities_13 { get => specimenPriorities ?? (specimenPriorities = new FieldNodeList<ID>(Segment, 13)); }

		private CQ specimenRetentionTime;
		/// <summary>
		/// Returns Specimen Retention Time (Field #14 OM4)
		/// </summary>
		public CQ SpecimenRetentionTime_14 { get => specimenRetentionTime ?? (specimenRetentionTime = new CQ() { Position = 14, Segment = Segment }); }
    }
}
