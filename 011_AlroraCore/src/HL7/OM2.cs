using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of OM2, which holds numeric attributes: units, precision, ranges and delta
    /// checks. Fields are created lazily and bound by position, as in OM1. Field 1 must equal the
    /// sequence number of the matching OM1.
    /// </summary>
    public class OM2 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM2 Segment
        /// </summary>
        public OM2() : base("OM2") { }

        #endregion

		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM2)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		private CWE unitsOfMeasure;
		/// <summary>
		/// Returns Units of Measure (Field #02 OM2)
		/// </summary>
		public CWE UnitsOfMeasure_02 { get => unitsOfMeasure ?? (unitsOfMeasure = new CWE() { Position = 2, Segment = Segment }); }

		/// <summary>
		/// The decimal precision may repeat, so it is a list of NM values. An empty list means no
		/// precision is given.
		/// </summary>
		private FieldNodeList<NM> decimalPrecisionRange;
		/// <summary>
		/// Returns Range of Decimal Precision (Field #03 OM2)
		/// </summary>
		public FieldNodeList<NM> RangeOfDecimalPrecision_03 { get => decimalPrecisionRange ?? (decimalPrecisionRange = new FieldNodeList<NM>(Segment, 3)); }

		private CWE siUnitsOfMeasure;
		/// <summary>
		/// Returns Corresponding SI Units of Measure (Field #04 OM2)
		/// </summary>
		public CWE CorrespondingSIUnitsOfMeasure_04 { get => siUnitsOfMeasure ?? (siUnitsOfMeasure = new CWE() { Position = 4, Segment = Segment }); }

		/// <summary>
		/// The conversion factor is TX text, not NM, so a caller must parse it before multiplying.
		/// It may hold a formula rather than a number.
		/// </summary>
		private TX siConversionFactor;
		/// <summary>
		/// Returns SI Conversion Factor (Field #05 OM2)
		/// </summary>
		public TX SIConversionFactor_05 { get => siConversionFactor ?? (siConversionFactor = new TX() { Position = 5, Segment = Segment }); }

		/// <summary>
		/// Reference and critical ranges may repeat, for example one per age or sex group, so they
		/// are lists. The absolute range in field 8 is a single RFR.
		/// </summary>
		private FieldNodeList<RFR> referenceRanges;
		/// <summary>
		/// Returns Reference Range for Ordinal and Continuous Observations (Field #06 OM2)
		/// </summary>
		public FieldNodeList<RFR> ReferenceRangeForOrdinalAndContinuousObservations_06 { get => referenceRanges ?? (referenceRanges = new FieldNodeList<RFR>(Segment, 6)); }

		private FieldNodeList<RFR> criticalRanges;
		/// <summary>
		/// Returns Critical Range for Ordinal and Continuous Observations (Field #07 OM2)
		/// </summary>
		public FieldNodeList<RFR> CriticalRangeForOrdinalAndContinuousObservations_07 { get => criticalRanges ?? (criticalRanges = new FieldNodeList<RFR>(Segment, 7)); }

		private RFR absoluteRange;
		/// <summary>
		/// Returns Absolute Range for Ordinal and Continuous Observations (Field #08 OM2)
		/// </summary>
		public RFR AbsoluteRangeForOrdinalAndContinuousObservations_08 { get => absoluteRange ?? (absoluteRange = new RFR() { Position = 8, Segment = Segment }); }

		private FieldNodeList<DLT> deltaCheckCriteria;
		/// <summary>
		/// Returns Delta Check Criteria (Field #09 OM2)
		/// </summary>
		public FieldNodeList<DLT> DeltaCheckCriteria_09 { get => deltaCheckCriteria ?? (deltaCheckCriteria = new FieldNodeList<DLT>(Segment, 9)); }

		private NM minimumMeaningfulIncrements;
		/// <summary>
		/// Returns Minimum Meaningful Increments (Field #10 OM2)
		/// </summary>
		public NM MinimumMeaningfulIncrements_10 { get => minimumMeaningfulIncrements ?? (minimumMeaningfulIncrements = new NM() { Position = 10, Segment = Segment }); }
    }
}
