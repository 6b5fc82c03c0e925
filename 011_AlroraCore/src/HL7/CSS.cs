using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 7 - Observation Reporting
    /// Section: 7 - CSS - clinical study schedule - study time point definition General
    /// </summary>
    public class CSS : BaseSegment
    {
        #region 1 - StudyScheduledTimePoint - CWE - O0001

        /// <summary>
        /// The lazy getters use ?? without locking, so two threads reading the same property at
        /// once may each build a wrapper and only one is kept.
        /// </summary>
        private CWE _studyScheduledTimePoint01;

        /// <summary>
        /// Study Scheduled Time Point.
        /// </summary>
        public CWE StudyScheduledTimePoint_01
        {
            get => _studyScheduledTimePoint01 ?? (_studyScheduledTimePoint01 = new CWE { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - StudyScheduledPatientTimePoint - DTM - O0002

        private DTM _studyScheduledPatientTimePoint02;

        /// <summary>
        /// Study Scheduled Patient Time Point. The time at which the patient actually was apprised of his or her appointment to attend the scheduled study event, according to the clock time of the study unit. 
        /// </summary>
        public DTM StudyScheduledPatientTimePoint_02
        {
            get => _studyScheduledPatientTimePoint02 ?? (_studyScheduledPatientTimePoint02 = new DTM { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - StudyQualityControlCodes - CWE - O0003

        private FieldNodeList<CWE> _studyQualityControlCodes03;

        /// <summary>
        /// Study Quality Control Codes. Results of quality checking by/for the sponsor of data transmitted through the underlying event (used by the managers of the underlying study).
        /// </summary>
        public FieldNodeList<CWE> StudyQualityControlCodes_03
        {
            // CSS-3 repeats, so it is a list keyed by field number 3 on the same segment.
            get => _studyQualityControlCodes03 ?? (_studyQualityControlCodes03 = new FieldNodeList<CWE>(Segment, 3));
        }

        #endregion

        /// <summary>
        /// "CSS" is the segment ID handed to the base class.
        /// </summary>
        public CSS() : base("CSS")
        {
            
        }
    }
}
