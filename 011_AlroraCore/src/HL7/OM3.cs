using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Typed view of OM3, which holds the coded answers for categorical tests. Field 1 links it to
    /// OM1, and fields bind lazily by number.
    /// </summary>
    public class OM3 : BaseSegment
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new OM3 Segment
        /// </summary>
        public OM3() : base("OM3") { }

        #endregion

		private NM sequenceNumber;
		/// <summary>
		/// Returns Sequence Number - Test / Observation Master File (Field #01 OM3)
		/// </summary>
		public NM SequenceNumber_TestObservationMasterFile_01 { get => sequenceNumber ?? (sequenceNumber = new NM() { Position = 1, Segment = Segment }); }

		private CWE preferredCodingSystem;
		/// <summary>
		/// Returns Preferred Coding System (Field #02 OM3)
		/// </summary>
		public CWE PreferredCodingSystem_02 { get => preferredCodingSystem ?? (preferredCodingSystem = new CWE() { Position = 2, Segment = Segment }); }

		/// <summary>
		/// The normal, abnormal and critical code lists in fields 4 to 6 are expected to be drawn
		/// from the valid answers in field 3. These accessors do not enforce that.
		/// </summary>
		private FieldNodeList<CWE> validCodedAnswers;
		/// <summary>
		/// Returns Valid Coded Answers (Field #03 OM3)
		/// </summary>
		public FieldNodeList<CWE> ValidCodedAnswers_03 { get => validCodedAnswers ?? (validCodedAnswers = new FieldNodeList<CWE>(Segment, 3)); }

		private FieldNodeList<CWE> normalTextCodes;
		/// <summary>
		/// Returns Normal Text Codes for Categorical Observations (Field #04 OM3)
		/// </summary>
		public FieldNodeList<CWE> NormalTextCodesForCategoricalObservations_04 { get => normalTextCodes ?? (normalTextCodes = new FieldNodeList<CWE>(Segment, 4)); }

		private FieldNodeList<CWE> abnormalTextCodes;
		/// <summary>
		/// Returns Abnormal Text Codes for Categorical Observations (Field #05 OM3)
		/// </summary>
		public FieldNodeList<CWE> AbnormalTextCodesForCategoricalObservations_05 { get => abnormalTextCodes ?? (abnormalTextCodes = new FieldNodeList<CWE>(Segment, 5)); }

		private FieldNodeList<CWE> criticalTextCodes;
		/// <summary>
		/// Returns Critical Text Codes for Categorical Observations (Field #06 OM3)
		/// </summary>
		public FieldNodeList<CWE> CriticalTextCodesForCategoricalObservations_06 { get => criticalTextCodes ?? (criticalTextCodes = new FieldNodeList<CWE>(Segment, 6)); }

		private ID valueType;
		/// <summary>
		/// Returns Value Type (Field #07 OM3)
		/// </summary>
		public ID ValueType_07 { get => valueType ?? (valueType = new ID() { Position = 7, Segment = Segment }); }
    }
}
