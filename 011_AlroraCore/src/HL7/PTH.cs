/*
 * Provides typed accessors for the seven fields of an HL7 PTH (pathway) segment, using the same
 * lazy pattern as the other segment classes. A property's first read creates its field object with
 * the field's 1-based number and the current Segment and stores it. Later reads reuse that stored
 * object.
 */
namespace Alrora.Core.HL7
{
    public class PTH : BaseSegment
    {
        private ID actionCode;
        private CWE pathwayId;
        private EI pathwayInstanceId;
        private DTM pathwayEstablishedDateTime;
        private CWE pathwayLifeCycleStatus;
        private DTM changePathwayLifeCycleStatusDateTime;
        private CNE moodCode;

        public PTH() : base("PTH") { }

        public ID ActionCode_01 { get { return actionCode ?? (actionCode = new ID { Item = 1, Segment = Segment }); } }
        public CWE PathwayID_02 { get { return pathwayId ?? (pathwayId = new CWE { Item = 2, Segment = Segment }); } }
        public EI PathwayInstanceID_03 { get { return pathwayInstanceId ?? (pathwayInstanceId = new EI { Item = 3, Segment = Segment }); } }
        public DTM PathwayEstablishedDateTime_04 { get { return pathwayEstablishedDateTime ?? (pathwayEstablishedDateTime = new DTM { Item = 4, Segment = Segment }); } }
        public CWE PathwayLifeCycleStatus_05 { get { return pathwayLifeCycleStatus ?? (pathwayLifeCycleStatus = new CWE { Item = 5, Segment = Segment }); } }
        public DTM ChangePathwayLifeCycleStatusDateTime_06 { get { return changePathwayLifeCycleStatusDateTime ?? (changePathwayLifeCycleStatusDateTime = new DTM { Item = 6, Segment = Segment }); } }
        /// <summary>
        /// Position 7 ends this segment. The Item numbers 1 to 7 must keep matching the suffixes in
        /// the property names, because two properties given the same Item would both be built with
        /// that number.
        /// </summary>
        public CNE MoodCode_07 { get { return moodCode ?? (moodCode = new CNE { Item = 7, Segment = Segment }); } }
    }
}
