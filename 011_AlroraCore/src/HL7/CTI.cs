using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 7 - Observation Reporting
    /// Section: 7 - CTI - clinical trial identification
    /// </summary>
    public class CTI : BaseSegment
    {
        #region 1 - SponsorStudyID - EI - R0001

        /// <summary>
        /// CTI-1 holds the same kind of sponsor study ID as CSR-1, but each segment keeps its own
        /// wrapper bound to its own data.
        /// </summary>
        private EI _sponsorStudyID01;

        /// <summary>
        /// Sponsor Study ID. For a multisite study, the SCP identifier of the affected site (applicability of this field on a per result basis is controlled by table 0330). A unique study ID assigned by the sponsor, identifies the study in which the patient is participating.  A portion of the event protocol code (CSP-1) defined by the sponsor.
        /// </summary>
        public EI SponsorStudyID_01
        {
            get => _sponsorStudyID01 ?? (_sponsorStudyID01 = new EI { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - StudyPhaseIdentifier - CWE - R0002

        private CWE _studyPhaseIdentifier02;

        /// <summary>
        /// Study Phase Identifier. Study Phase Identifier: A portion of the Event Protocol Code (CSP-1) corresponding to the phase of the study.  Can be null if there are no phases (as in experimental animal studies).
        /// </summary>
        public CWE StudyPhaseIdentifier_02
        {
            // CTI-2 is marked required, yet the text allows it to be empty when a study has no
            // phases, so readers should allow an empty value.
            get => _studyPhaseIdentifier02 ?? (_studyPhaseIdentifier02 = new CWE { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - StudyScheduledTimePoint - CWE - O0003

        private CWE _studyScheduledTimePoint03;

        /// <summary>
        /// Study Scheduled Time Point. Study Scheduled Time Point: Amount of time since beginning of the phase. Can be null if there are no time points in the phase. A portion of the Event Protocol Code (CSP-1) defining the time within a phase at which observations are taken. 
        /// </summary>
        public CWE StudyScheduledTimePoint_03
        {
            // CTI-3 may be empty when a phase has no time points.
            get => _studyScheduledTimePoint03 ?? (_studyScheduledTimePoint03 = new CWE { Position = 3, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// "CTI" is the segment ID passed to the base.
        /// </summary>
        public CTI() : base("CTI")
        {
            
        }
    }
}
