using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 7 - Observation Reporting
    /// Section: 7 - CSP - clinical study phase
    /// </summary>
    public class CSP : BaseSegment
    {
        #region 1 - StudyPhaseIdentifier - CWE - R0001

        /// <summary>
        /// Field wrappers are created on first access, so an untouched field costs nothing; the
        /// wrapper points at the owning segment's data rather than holding a copy.
        /// </summary>
        private CWE _studyPhaseIdentifier01;

        /// <summary>
        /// Study Phase Identifier. A portion of the Event Protocol Code  (CSP-1) corresponding according to a local matrix table defined by the organization.
        /// </summary>
        public CWE StudyPhaseIdentifier_01
        {
            // Position must equal the HL7 field number, here CSP-1; a wrong value reads or writes
            // a different field of the same segment.
            get => _studyPhaseIdentifier01 ?? (_studyPhaseIdentifier01 = new CWE { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - DateTimeStudyPhaseBegan - DTM - O0002

        private DTM _dateTimeStudyPhaseBegan02;

        /// <summary>
        /// Date/Time Study Phase Began. The time at which this step of the study began in the general clock time within a stratum of time (e.g. 23 Mar 2002 09:43). 
        /// </summary>
        public DTM DateTimeStudyPhaseBegan_02
        {
            get => _dateTimeStudyPhaseBegan02 ?? (_dateTimeStudyPhaseBegan02 = new DTM { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - DateTimeStudyPhaseEnded - DTM - O0003

        private DTM _dateTimeStudyPhaseEnded03;

        /// <summary>
        /// Date/Time Study Phase Ended. The time at which this step of the study ended.  May imply the transition to the next step in the sequence of steps in the study.  
        /// </summary>
        public DTM DateTimeStudyPhaseEnded_03
        {
            get => _dateTimeStudyPhaseEnded03 ?? (_dateTimeStudyPhaseEnded03 = new DTM { Position = 3, Segment = Segment });
        }

        #endregion

        #region 4 - StudyPhaseEvaluability - CWE - O0004

        private CWE _studyPhaseEvaluability04;

        /// <summary>
        /// Study Phase Evaluability. A code indicates whether a patient who has completed the study phase is considered evaluable for response or outcome at phase level for the purpose of analyzing this study.
        /// </summary>
        public CWE StudyPhaseEvaluability_04
        {
            get => _studyPhaseEvaluability04 ?? (_studyPhaseEvaluability04 = new CWE { Position = 4, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// The "CSP" string passed to the base class names the segment; it must match the segment
        /// ID that appears in the message.
        /// </summary>
        public CSP() : base("CSP")
        {
            
        }
    }
}
