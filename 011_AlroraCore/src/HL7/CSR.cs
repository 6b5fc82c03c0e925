using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 7 - Observation Reporting
    /// Section: 7 - CSR - clinical study registration
    /// </summary>
    public class CSR : BaseSegment
    {
        #region 1 - SponsorStudyID - EI - R0001

        /// <summary>
        /// Each property caches one wrapper per instance, so repeated gets return the same object
        /// and any state it holds stays with it.
        /// </summary>
        private EI _sponsorStudyID01;

        /// <summary>
        /// Sponsor Study ID. A unique study ID assigned by the sponsor; identifies the study in which the patient is participating. 
        /// </summary>
        public EI SponsorStudyID_01
        {
            // Position 1 ties this wrapper to CSR-1; renumbering these regions without changing
            // Position would misplace every value.
            get => _sponsorStudyID01 ?? (_sponsorStudyID01 = new EI { Position = 1, Segment = Segment });
        }

        #endregion

        #region 2 - AlternateStudyID - EI - O0002

        private EI _alternateStudyID02;

        /// <summary>
        /// Alternate Study ID.
        /// </summary>
        public EI AlternateStudyID_02
        {
            get => _alternateStudyID02 ?? (_alternateStudyID02 = new EI { Position = 2, Segment = Segment });
        }

        #endregion

        #region 3 - InstitutionRegisteringThePatient - CWE - O0003

        private CWE _institutionRegisteringThePatient03;

        /// <summary>
        /// Institution Registering the Patient. This site corresponds to the facility taking part in the ongoing study.
        /// </summary>
        public CWE InstitutionRegisteringThePatient_03
        {
            get => _institutionRegisteringThePatient03 ?? (_institutionRegisteringThePatient03 = new CWE { Position = 3, Segment = Segment });
        }

        #endregion

        #region 4 - SponsorPatientID - CX - O0004

        private CX _sponsorPatientID04;

        /// <summary>
        /// Sponsor Patient ID. An identifier that is returned by an EDC system to sites once the investigator has registered his or her patient.
        /// </summary>
        public CX SponsorPatientID_04
        {
            get => _sponsorPatientID04 ?? (_sponsorPatientID04 = new CX { Position = 4, Segment = Segment });
        }

        #endregion

        #region 5 - AlternatePatientID_CSR - CX - O0005

        private CX _alternatePatientID_CSR05;

        /// <summary>
        /// Alternate Patient ID - CSR.
        /// </summary>
        public CX AlternatePatientID_CSR_05
        {
            get => _alternatePatientID_CSR05 ?? (_alternatePatientID_CSR05 = new CX { Position = 5, Segment = Segment });
        }

        #endregion

        #region 6 - DateTimeOfPatientStudyRegistration - DTM - R0006

        private DTM _dateTimeOfPatientStudyRegistration06;

        /// <summary>
        /// Date/Time of Patient Study Registration. The  time when the patient actually registers into the study with informed consent.  
        /// </summary>
        public DTM DateTimeOfPatientStudyRegistration_06
        {
            get => _dateTimeOfPatientStudyRegistration06 ?? (_dateTimeOfPatientStudyRegistration06 = new DTM { Position = 6, Segment = Segment });
        }

        #endregion

        #region 7 - PersonPerformingStudyRegistration - XCN - O0007

        /// <summary>
        /// Repeating fields use FieldNodeList instead of a single wrapper, so callers see every
        /// repetition of CSR-7 instead of only the first.
        /// </summary>
        private FieldNodeList<XCN> _personPerformingStudyRegistration07;

        /// <summary>
        /// Person Performing Study Registration. The healthcare professional facilitating the identification of the patient as a candidate for a study and/or making the formal introduction to the proposed study. 
        /// </summary>
        public FieldNodeList<XCN> PersonPerformingStudyRegistration_07
        {
            // The list takes the segment and field number in its constructor rather than as
            // initializers; 7 here must match CSR-7 just as Position does for single fields.
            get => _personPerformingStudyRegistration07 ?? (_personPerformingStudyRegistration07 = new FieldNodeList<XCN>(Segment, 7));
        }

        #endregion

        #region 8 - StudyAuthorizingProvider - XCN - O0008

        private FieldNodeList<XCN> _studyAuthorizingProvider08;

        /// <summary>
        /// Study Authorizing Provider. The healthcare provider responsible for the patients care with respect to this ongoing study. 
        /// </summary>
        public FieldNodeList<XCN> StudyAuthorizingProvider_08
        {
            get => _studyAuthorizingProvider08 ?? (_studyAuthorizingProvider08 = new FieldNodeList<XCN>(Segment, 8));
        }

        #endregion

        #region 9 - DateTimePatientStudyConsentSigned - DTM - O0009

        private DTM _dateTimePatientStudyConsentSigned09;

        /// <summary>
        /// Date/Time Patient Study Consent Signed. The time at which the patients study consent has been signed. 
        /// </summary>
        public DTM DateTimePatientStudyConsentSigned_09
        {
            get => _dateTimePatientStudyConsentSigned09 ?? (_dateTimePatientStudyConsentSigned09 = new DTM { Position = 9, Segment = Segment });
        }

        #endregion

        #region 10 - PatientStudyEligibilityStatus - CWE - R0010

        private CWE _patientStudyEligibilityStatus10;

        /// <summary>
        /// Patient Study Eligibility Status.
        /// </summary>
        public CWE PatientStudyEligibilityStatus_10
        {
            get => _patientStudyEligibilityStatus10 ?? (_patientStudyEligibilityStatus10 = new CWE { Position = 10, Segment = Segment });
        }

        #endregion

        #region 11 - StudyRandomizationDateTime - DTM - O0011

        /// <summary>
        /// CSR-11 repeats because one patient may be randomized more than once in a study; each
        /// repetition is one randomization time.
        /// </summary>
        private FieldNodeList<DTM> _studyRandomizationDateTime11;

        /// <summary>
        /// Study Randomization Date/Time. Allows for one patient to be registered in more than one randomization perform in a study.
        /// </summary>
        public FieldNodeList<DTM> StudyRandomizationDateTime_11
        {
            // Pairing repetitions of CSR-11, CSR-12 and CSR-13 by index is left to the caller;
            // these lists are independent and nothing keeps their counts equal.
            get => _studyRandomizationDateTime11 ?? (_studyRandomizationDateTime11 = new FieldNodeList<DTM>(Segment, 11));
        }

        #endregion

        #region 12 - RandomizedStudyArm - CWE - O0012

        private FieldNodeList<CWE> _randomizedStudyArm12;

        /// <summary>
        /// Randomized Study Arm. The allocated  element discussed in section 7.7.5.
        /// </summary>
        public FieldNodeList<CWE> RandomizedStudyArm_12
        {
            get => _randomizedStudyArm12 ?? (_randomizedStudyArm12 = new FieldNodeList<CWE>(Segment, 12));
        }

        #endregion

        #region 13 - StratumForStudyRandomization - CWE - O0013

        private FieldNodeList<CWE> _stratumForStudyRandomization13;

        /// <summary>
        /// Stratum for Study Randomization. The allocated stratum discussed in section 7.7.5.
        /// </summary>
        public FieldNodeList<CWE> StratumForStudyRandomization_13
        {
            get => _stratumForStudyRandomization13 ?? (_stratumForStudyRandomization13 = new FieldNodeList<CWE>(Segment, 13));
        }

        #endregion

        #region 14 - PatientEvaluabilityStatus - CWE - O0014

        private CWE _patientEvaluabilityStatus14;

        /// <summary>
        /// Patient Evaluability Status. A code indicates whether a patient who has  completed this ongoing study is considered evaluable for response or outcome at the conclusion of the study. 
        /// </summary>
        public CWE PatientEvaluabilityStatus_14
        {
            get => _patientEvaluabilityStatus14 ?? (_patientEvaluabilityStatus14 = new CWE { Position = 14, Segment = Segment });
        }

        #endregion

        #region 15 - DateTimeEndedStudy - DTM - O0015

        private DTM _dateTimeEndedStudy15;

        /// <summary>
        /// Date/Time Ended Study. The time at which the study ended. Typically this will coincide with the end time of the last phase of an ongoing study, but may be a specific event which terminates the study.
        /// </summary>
        public DTM DateTimeEndedStudy_15
        {
            get => _dateTimeEndedStudy15 ?? (_dateTimeEndedStudy15 = new DTM { Position = 15, Segment = Segment });
        }

        #endregion

        #region 16 - ReasonEndedStudy - CWE - O0016

        private CWE _reasonEndedStudy16;

        /// <summary>
        /// Reason Ended Study. The reason why the patient left the study.
        /// </summary>
        public CWE ReasonEndedStudy_16
        {
            get => _reasonEndedStudy16 ?? (_reasonEndedStudy16 = new CWE { Position = 16, Segment = Segment });
        }

        #endregion

        /// <summary>
        /// The "CSR" ID given to the base must match the segment name in the message.
        /// </summary>
        public CSR() : base("CSR")
        {
            
        }
    }
}
