/*
 * Provides typed accessors, built on first use, for fields 1 through 25 of an HL7 PEO segment; the
 * constructor hands the identifier "PEO" to BaseSegment. Each property checks its private backing
 * field. On the first read it creates an accessor tied to this.Segment and to the field number in
 * its region header, then returns that cached object on every later read. Most fields here are
 * FieldNodeList instances constructed from (Segment, position), and the rest are single accessors
 * set up through Segment and Position. No property depends on another, so they may be read in any
 * order.
 */
namespace Alrora.Core.HL7
{
    using System.Collections.Concurrent;
    
    public class PEO : BaseSegment
    {
        public PEO() : 
                base("PEO")
        {
        }
        
        #region PEO-1: Event Identifiers Used (CWE) 
        private FieldNodeList<CWE> eventIdentifiersUsed;
        /// <summary>
        /// Event Identifiers Used, at position 1, is a list. The first read calls new
        /// FieldNodeList&lt;CWE&gt;(this.Segment, 1), and that result is reused from then on.
        /// </summary>
        public FieldNodeList<CWE> EventIdentifiersUsed_01 { get { return this.eventIdentifiersUsed ?? (this.eventIdentifiersUsed = new FieldNodeList<CWE>(this.Segment, 1)); } }
        #endregion

        #region PEO-2: Event Symptom/Diagnosis Code (CWE) 
        private FieldNodeList<CWE> eventSymptomDiagnosisCode;
        public FieldNodeList<CWE> EventSymptomDiagnosisCode_02 { get { return this.eventSymptomDiagnosisCode ?? (this.eventSymptomDiagnosisCode = new FieldNodeList<CWE>(this.Segment, 2)); } }
        #endregion

        #region PEO-3: Event Onset Date/Time (DTM) 
        private DTM eventOnsetDateTime;
        /// <summary>
        /// Fields 3 to 6 are four DTM accessors in sequence, each reading its own position. For
        /// example, an onset time lives at 3 and an ended time at 6.
        /// </summary>
        public DTM EventOnsetDateTime_03 { get { return this.eventOnsetDateTime ?? (this.eventOnsetDateTime = new DTM { Segment = this.Segment, Position = 3 }); } }
        #endregion

        #region PEO-4: Event Exacerbation Date/Time (DTM) 
        private DTM eventExacerbationDateTime;
        public DTM EventExacerbationDateTime_04 { get { return this.eventExacerbationDateTime ?? (this.eventExacerbationDateTime = new DTM { Segment = this.Segment, Position = 4 }); } }
        #endregion

        #region PEO-5: Event Improved Date/Time (DTM) 
        private DTM eventImprovedDateTime;
        public DTM EventImprovedDateTime_05 { get { return this.eventImprovedDateTime ?? (this.eventImprovedDateTime = new DTM { Segment = this.Segment, Position = 5 }); } }
        #endregion

        #region PEO-6: Event Ended/Date Time (DTM) 
        private DTM eventEndedDateTime;
        /// <summary>
        /// The property is spelled EventEndedDataTime_06 while the backing field is
        /// eventEndedDateTime, so callers must use the property name exactly as spelled.
        /// </summary>
        public DTM EventEndedDataTime_06 { get { return this.eventEndedDateTime ?? (this.eventEndedDateTime = new DTM { Segment = this.Segment, Position = 6 }); } }
        #endregion

        #region PEO-7: Event Location Occurred Address (XAD) 
        private FieldNodeList<XAD> eventLocationOccurredAddress;
        public FieldNodeList<XAD> EventLocationOccurredAddress_07 { get { return this.eventLocationOccurredAddress ?? (this.eventLocationOccurredAddress = new FieldNodeList<XAD>(this.Segment, 7)); } }
        #endregion

        #region PEO-8: Event Qualification (ID) 
        private FieldNodeList<ID> eventQualification;
        /// <summary>
        /// Event Qualification is a list of ID values at position 8. Event Serious and Event
        /// Expected below are single ID accessors at 9 and 10.
        /// </summary>
        public FieldNodeList<ID> EventQualification_08 { get { return this.eventQualification ?? (this.eventQualification = new FieldNodeList<ID>(this.Segment, 8)); } }
        #endregion

        #region PEO-9: Event Serious (ID) 
        private ID eventSerious;
        public ID EventSerious_09 { get { return this.eventSerious ?? (this.eventSerious = new ID { Segment = this.Segment, Position = 9 }); } }
        #endregion

        #region PEO-10: Event Expected (ID) 
        private ID eventExpected;
        public ID EventExpected_10 { get { return this.eventExpected ?? (this.eventExpected = new ID { Segment = this.Segment, Position = 10 }); } }
        #endregion

        #region PEO-11: Event Outcome (ID) 
        private FieldNodeList<ID> eventOutcome;
        /// <summary>
        /// Event Outcome (11) is a list, but Patient Outcome (12) is a single accessor. The two
        /// share a data type, so only the return type tells them apart.
        /// </summary>
        public FieldNodeList<ID> EventOutcome_11 { get { return this.eventOutcome ?? (this.eventOutcome = new FieldNodeList<ID>(this.Segment, 11)); } }
        #endregion

        #region PEO-12: Patient Outcome (ID) 
        private ID patientOutcome;
        public ID PatientOutcome_12 { get { return this.patientOutcome ?? (this.patientOutcome = new ID { Segment = this.Segment, Position = 12 }); } }
        #endregion

        #region PEO-13: Event Description from Others (FT) 
        private FieldNodeList<FT> eventDescriptionFromOthers;
        /// <summary>
        /// Fields 13 through 17 are five FT lists, one per description source. Only their position
        /// argument differs: 13, 14, 15, 16 and 17, in order.
        /// </summary>
        public FieldNodeList<FT> EventDescriptionFromOthers_13 { get { return this.eventDescriptionFromOthers ?? (this.eventDescriptionFromOthers = new FieldNodeList<FT>(this.Segment, 13)); } }
        #endregion

        #region PEO-14: Event Description from Original Reporter (FT) 
        private FieldNodeList<FT> eventDescriptionFromOriginalReporter;
        public FieldNodeList<FT> EventDescriptionFromOriginalReporter_14 { get { return this.eventDescriptionFromOriginalReporter ?? (this.eventDescriptionFromOriginalReporter = new FieldNodeList<FT>(this.Segment, 14)); } }
        #endregion

        #region PEO-15: Event Description from Patient (FT) 
        private FieldNodeList<FT> eventDescriptionFromPatient;
        public FieldNodeList<FT> EventDescriptionFromPatient_15 { get { return this.eventDescriptionFromPatient ?? (this.eventDescriptionFromPatient = new FieldNodeList<FT>(this.Segment, 15)); } }
        #endregion

        #region PEO-16: Event Description from Practitioner (FT) 
        private FieldNodeList<FT> eventDescriptionFromPractitioner;
        public FieldNodeList<FT> EventDescriptionFromPractitioner_16 { get { return this.eventDescriptionFromPractitioner ?? (this.eventDescriptionFromPractitioner = new FieldNodeList<FT>(this.Segment, 16)); } }
        #endregion

        #region PEO-17: Event Description from Autopsy (FT) 
        private FieldNodeList<FT> eventDescriptionFromAutopsy;
        public FieldNodeList<FT> EventDescriptionFromAutopsy_17 { get { return this.eventDescriptionFromAutopsy ?? (this.eventDescriptionFromAutopsy = new FieldNodeList<FT>(this.Segment, 17)); } }
        #endregion

        #region PEO-18: Cause of Death (CWE) 
        private FieldNodeList<CWE> causeOfDeath;
        /// <summary>
        /// Cause of Death uses the same list pattern as PEO-1 and PEO-2, with position 18.
        /// </summary>
        public FieldNodeList<CWE> CauseOfDeath_18 { get { return this.causeOfDeath ?? (this.causeOfDeath = new FieldNodeList<CWE>(this.Segment, 18)); } }
        #endregion

        #region PEO-19: Primary Observer Name (XPN) 
        private FieldNodeList<XPN> primaryObserverName;
        /// <summary>
        /// Fields 19, 20 and 21 describe the primary observer as name, address and telephone lists.
        /// </summary>
        public FieldNodeList<XPN> PrimaryObserverName_19 { get { return this.primaryObserverName ?? (this.primaryObserverName = new FieldNodeList<XPN>(this.Segment, 19)); } }
        #endregion

        #region PEO-20: Primary Observer Address (XAD) 
        private FieldNodeList<XAD> primaryObserverAddress;
        public FieldNodeList<XAD> PrimaryObserverAddress_20 { get { return this.primaryObserverAddress ?? (this.primaryObserverAddress = new FieldNodeList<XAD>(this.Segment, 20)); } }
        #endregion

        #region PEO-21: Primary Observer Telephone (XTN) 
        private FieldNodeList<XTN> primaryObserverTelephone;
        public FieldNodeList<XTN> PrimaryObserverTelephone_21 { get { return this.primaryObserverTelephone ?? (this.primaryObserverTelephone = new FieldNodeList<XTN>(this.Segment, 21)); } }
        #endregion

        #region PEO-22: Primary Observer’s Qualification (ID) 
        private ID primaryObserverQualification;
        /// <summary>
        /// The property name puts an S where the region title has an apostrophe; it is the
        /// Position, 22, that selects the field.
        /// </summary>
        public ID PrimaryObserverSQualification_22 { get { return this.primaryObserverQualification ?? (this.primaryObserverQualification = new ID { Segment = this.Segment, Position = 22 }); } }
        #endregion

        #region PEO-23: Confirmation Provided By (ID) 
        private ID confirmationProvidedBy;
        public ID ConfirmationProvidedBy_23 { get { return this.confirmationProvidedBy ?? (this.confirmationProvidedBy = new ID { Segment = this.Segment, Position = 23 }); } }
        #endregion

        #region PEO-24: Primary Observer Aware Date/Time (DTM) 
        private DTM primaryObserverAwareDateTime;
        public DTM PrimaryObserverAwareDateTime_24 { get { return this.primaryObserverAwareDateTime ?? (this.primaryObserverAwareDateTime = new DTM { Segment = this.Segment, Position = 24 }); } }
        #endregion

        #region PEO-25: Primary Observer’s Identity May be Divulged (ID) 
        private ID primaryObserverIdentityMayBeDivulged;
        /// <summary>
        /// Named the same way as field 22, with an S for the apostrophe. Position 25 is the last
        /// field this class maps.
        /// </summary>
        public ID PrimaryObserverSIdentityMayBeDivulged_25 { get { return this.primaryObserverIdentityMayBeDivulged ?? (this.primaryObserverIdentityMayBeDivulged = new ID { Segment = this.Segment, Position = 25 }); } }
        #endregion
    }
}
