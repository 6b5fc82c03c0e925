/*
 * Maps the eleven fields of an ACC segment onto typed wrapper properties, each created on first
 * read with Parent set to the inherited Segment and Field set to its position, then cached for
 * reuse.
 */
namespace Alrora.Core.HL7
{
    public class ACC : BaseSegment
    {
        /// <summary>
        /// Hands "ACC" to BaseSegment; the property wrappers are built lazily, not here.
        /// </summary>
        public ACC() : base("ACC")
        {
        }

        #region Properties

        private DTM _AccidentDateTime;

        /// <summary>
        /// The getter's ?? assigns the backing field only when it is null, so a second read of
        /// AccidentDateTime_01 returns the same DTM instance bound to field 1.
        /// </summary>
        public DTM AccidentDateTime_01 { get { return _AccidentDateTime ?? (_AccidentDateTime = new DTM { Parent = Segment, Field = 1 }); } }

        private CWE _AccidentCode;

        public CWE AccidentCode_02 { get { return _AccidentCode ?? (_AccidentCode = new CWE { Parent = Segment, Field = 2 }); } }

        private ST _AccidentLocation;

        public ST AccidentLocation_03 { get { return _AccidentLocation ?? (_AccidentLocation = new ST { Parent = Segment, Field = 3 }); } }

        private CWE _AutoAccidentState;

        public CWE AutoAccidentState_04 { get { return _AutoAccidentState ?? (_AutoAccidentState = new CWE { Parent = Segment, Field = 4 }); } }

        private ID _AccidentJobRelatedIndicator;

        public ID AccidentJobRelatedIndicator_05 { get { return _AccidentJobRelatedIndicator ?? (_AccidentJobRelatedIndicator = new ID { Parent = Segment, Field = 5 }); } }

        private ID _AccidentDeathIndicator;

        public ID AccidentDeathIndicator_06 { get { return _AccidentDeathIndicator ?? (_AccidentDeathIndicator = new ID { Parent = Segment, Field = 6 }); } }

        private XCN _EnteredBy;

        public XCN EnteredBy_07 { get { return _EnteredBy ?? (_EnteredBy = new XCN { Parent = Segment, Field = 7 }); } }

        private ST _AccidentDescription;

        public ST AccidentDescription_08 { get { return _AccidentDescription ?? (_AccidentDescription = new ST { Parent = Segment, Field = 8 }); } }

        private ST _BroughtInBy;

        public ST BroughtInBy_09 { get { return _BroughtInBy ?? (_BroughtInBy = new ST { Parent = Segment, Field = 9 }); } }

        private ID _PoliceNotifiedIndicator;

        public ID PoliceNotifiedIndicator_10 { get { return _PoliceNotifiedIndicator ?? (_PoliceNotifiedIndicator = new ID { Parent = Segment, Field = 10 }); } }

        private XAD _AccidentAddress;

        /// <summary>
        /// Field 11 is a single XAD wrapper, not a FieldNodeList, so this class gives no per-repeat
        /// access to it; changing the Field number here would rebind the wrapper to a different
        /// field.
        /// </summary>
        public XAD AccidentAddress_11 { get { return _AccidentAddress ?? (_AccidentAddress = new XAD { Parent = Segment, Field = 11 }); } }

        #endregion
    }
}
