/*
 * Exposes the fourteen fields of an ABS segment as typed wrapper properties numbered 1 through 14.
 * Each property creates its wrapper on first read, binds it to the Segment inherited from
 * BaseSegment with Parent and the matching Field number, and caches it in a private backing field,
 * so later reads return the same object. The numeric suffix on each property name is the Field
 * number it passes.
 */
namespace Alrora.Core.HL7
{
    public class ABS : BaseSegment
    {
        /// <summary>
        /// Passes the segment code "ABS" to the BaseSegment constructor; no wrappers are built
        /// here, only on first property access.
        /// </summary>
        public ABS() : base("ABS")
        {
        }

        #region Properties

        /// <summary>
        /// Backing fields stay null until their property is read; the ?? in each getter fills them
        /// once per ABS instance.
        /// </summary>
        private XCN _DischargeCareProvider;

        public XCN DischargeCareProvider_01 { get { return _DischargeCareProvider ?? (_DischargeCareProvider = new XCN { Parent = Segment, Field = 1 }); } }

        private CWE _TransferMedicalServiceCode;

        public CWE TransferMedicalServiceCode_02 { get { return _TransferMedicalServiceCode ?? (_TransferMedicalServiceCode = new CWE { Parent = Segment, Field = 2 }); } }

        private CWE _SeverityOfIllnessCode;

        public CWE SeverityOfIllnessCode_03 { get { return _SeverityOfIllnessCode ?? (_SeverityOfIllnessCode = new CWE { Parent = Segment, Field = 3 }); } }

        private DTM _DateTimeOfAttestation;

        public DTM DateTimeOfAttestation_04 { get { return _DateTimeOfAttestation ?? (_DateTimeOfAttestation = new DTM { Parent = Segment, Field = 4 }); } }

        private XCN _AttestedBy;

        public XCN AttestedBy_05 { get { return _AttestedBy ?? (_AttestedBy = new XCN { Parent = Segment, Field = 5 }); } }

        private CWE _TriageCode;

        public CWE TriageCode_06 { get { return _TriageCode ?? (_TriageCode = new CWE { Parent = Segment, Field = 6 }); } }

        private DTM _AbstractCompletionDateTime;

        public DTM AbstractCompletionDateTime_07 { get { return _AbstractCompletionDateTime ?? (_AbstractCompletionDateTime = new DTM { Parent = Segment, Field = 7 }); } }

        private XCN _AbstractedBy;

        public XCN AbstractedBy_08 { get { return _AbstractedBy ?? (_AbstractedBy = new XCN { Parent = Segment, Field = 8 }); } }

        private CWE _CaseCategoryCode;

        public CWE CaseCategoryCode_09 { get { return _CaseCategoryCode ?? (_CaseCategoryCode = new CWE { Parent = Segment, Field = 9 }); } }

        private ID _CaesarianSectionIndicator;

        /// <summary>
        /// The ID-typed indicator fields (10 and 14) use the same lazy pattern as the coded CWE
        /// fields; only the wrapper type differs.
        /// </summary>
        public ID CaesarianSectionIndicator_10 { get { return _CaesarianSectionIndicator ?? (_CaesarianSectionIndicator = new ID { Parent = Segment, Field = 10 }); } }

        private CWE _GestationCategoryCode;

        public CWE GestationCategoryCode_11 { get { return _GestationCategoryCode ?? (_GestationCategoryCode = new CWE { Parent = Segment, Field = 11 }); } }

        private NM _GestationPeriod_Weeks;

        public NM GestationPeriod_Weeks_12 { get { return _GestationPeriod_Weeks ?? (_GestationPeriod_Weeks = new NM { Parent = Segment, Field = 12 }); } }

        private CWE _NewbornCode;

        public CWE NewbornCode_13 { get { return _NewbornCode ?? (_NewbornCode = new CWE { Parent = Segment, Field = 13 }); } }

        private ID _StillbornIndicator;

        public ID StillbornIndicator_14 { get { return _StillbornIndicator ?? (_StillbornIndicator = new ID { Parent = Segment, Field = 14 }); } }

        #endregion
    }
}
