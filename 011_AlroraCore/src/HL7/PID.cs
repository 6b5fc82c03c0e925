/*
 * Exposes each field of a PID segment as a typed property, so callers reach a field by name
 * instead of by position. A single-value property builds its field object on first read, sets
 * StaticPosition to its one-based field number and ParentSegment to the inherited Segment, then
 * caches it in a private backing field. A repeating field instead gets a FieldNodeList built from
 * the same Segment and its field number. GetAllPatientIdentifiers combines field 2 and the
 * repetitions of field 3 into one sequence. Each accessor reads this.Segment only at first access,
 * so reassigning Segment later does not rebind objects that are already cached.
 */
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Fields 1 to 39 each map to one property, and the numeric suffix of every property name
    /// matches the StaticPosition or list field number it passes.
    /// </summary>
    public class PID : BaseSegment
    {
        /// <summary>
        /// Passes the segment identifier "PID" to BaseSegment; no field object is created here,
        /// only on the first read of its property.
        /// </summary>
        public PID()
            : base("PID") {}

        /// <summary>
        /// Returns the same SI instance on every read, because the null-coalescing assignment
        /// builds it only while setId is null; edits made through one reference are seen by later
        /// reads.
        /// </summary>
        public SI SetID_PID_01
        {
            get
            {
                return this.setId ?? (this.setId = new SI
                {
                    StaticPosition = 1,
                    ParentSegment = this.Segment
                });
            }
        }
        /// <summary>
        /// Stays null until SetID_PID_01 is first read, which is how the getter tells whether to
        /// build the node.
        /// </summary>
        private SI setId;

        /// <summary>
        /// A single CX at position 2, kept apart from the repeating CX list at position 3;
        /// GetAllPatientIdentifiers reads both.
        /// </summary>
        public CX PatientID_02
        {
            get
            {
                return this.patientId ?? (this.patientId = new CX
                {
                    StaticPosition = 2,
                    ParentSegment = this.Segment
                });
            }
        }
        private CX patientId;

        /// <summary>
        /// Yields identifiers in field order: field 2 first, then each repetition of field 3 in
        /// list order. With removeEmpty false every entry is returned, including ones with no ID
        /// number; with true an entry is dropped when its IDNumber_01.Value is null or empty.
        /// Example: field 2 with an empty ID number and field 3 holding repetitions "123" and ""
        /// gives three items for false and only the "123" repetition for true. Because the body is
        /// an iterator, none of it runs, and no lazy field is created, until the caller starts
        /// enumerating.
        /// </summary>
        public IEnumerable<CX> GetAllPatientIdentifiers(bool removeEmpty)
        {
            // Short-circuits: when removeEmpty is false the ID number is never read, and when it
            // is true a null Value counts as empty just like an empty string.
            if (!removeEmpty || !string.IsNullOrEmpty(this.PatientID_02.IDNumber_01.Value))
            {
                yield return this.PatientID_02;
            }

            // Reading PatientIdentifierList_03 here creates the field 3 list on first use; if the
            // list enumerates no items, only field 2 can be yielded.
            foreach (var extra in this.PatientIdentifierList_03)
            {
                // Skips just this repetition and keeps looping, so one empty entry does not hide
                // the entries after it.
                if (removeEmpty && string.IsNullOrEmpty(extra.IDNumber_01.Value))
                    continue;

                yield return extra;
            }
        }

        /// <summary>
        /// Repeating field: the FieldNodeList takes the segment and field number 3 directly rather
        /// than a StaticPosition, and is cached the same way as the single fields.
        /// </summary>
        public FieldNodeList<CX> PatientIdentifierList_03
        {
            get
            {
                return this.patientIdentifierList ?? (this.patientIdentifierList = new FieldNodeList<CX>(this.Segment, 3));
            }
        }
        private FieldNodeList<CX> patientIdentifierList;

        /// <summary>
        /// Field 4 uses the same CX element type as fields 2 and 3, but GetAllPatientIdentifiers
        /// does not include it.
        /// </summary>
        public FieldNodeList<CX> AlternatePatientID_PID_04
        {
            get
            {
                return this.alternatePatientId ?? (this.alternatePatientId = new FieldNodeList<CX>(this.Segment, 4));
            }
        }
        private FieldNodeList<CX> alternatePatientId;

        /// <summary>
        /// Field 5 is exposed as a list of XPN, so callers pick a repetition themselves; nothing in
        /// this class selects one of them.
        /// </summary>
        public FieldNodeList<XPN> PatientName_05
        {
            get
            {
                return this.patientName ?? (this.patientName = new FieldNodeList<XPN>(this.Segment, 5));
            }
        }
        private FieldNodeList<XPN> patientName;

        public FieldNodeList<XPN> MotherSMaidenName_06
        {
            get
            {
                return this.mothersMaidenName ?? (this.mothersMaidenName = new FieldNodeList<XPN>(this.Segment, 6));
            }
        }
        private FieldNodeList<XPN> mothersMaidenName;

        /// <summary>
        /// DTM at position 7; the same DTM type also serves fields 29 and 33, and each of those has
        /// its own cached instance.
        /// </summary>
        public DTM DateTimeOfBirth_07
        {
            get
            {
                return this.dateTimeOfBirth ?? (this.dateTimeOfBirth = new DTM
                {
                    StaticPosition = 7,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM dateTimeOfBirth;

        /// <summary>
        /// Fields 8 and 12 are both IS but are separate cached objects, each with its own
        /// StaticPosition.
        /// </summary>
        public IS AdministrativeSex_08
        {
            get
            {
                return this.administrativeSex ?? (this.administrativeSex = new IS
                {
                    StaticPosition = 8,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS administrativeSex;

        public FieldNodeList<XPN> PatientAlias_09
        {
            get
            {
                return this.patientAlias ?? (this.patientAlias = new FieldNodeList<XPN>(this.Segment, 9));
            }
        }
        private FieldNodeList<XPN> patientAlias;

        public FieldNodeList<CWE> Race_10
        {
            get
            {
                return this.race ?? (this.race = new FieldNodeList<CWE>(this.Segment, 10));
            }
        }
        private FieldNodeList<CWE> race;

        public FieldNodeList<XAD> PatientAddress_11
        {
            get
            {
                return this.patientAddress ?? (this.patientAddress = new FieldNodeList<XAD>(this.Segment, 11));
            }
        }
        private FieldNodeList<XAD> patientAddress;

        public IS CountyCode_12
        {
            get
            {
                return this.countyCode ?? (this.countyCode = new IS
                {
                    StaticPosition = 12,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS countyCode;

        /// <summary>
        /// Fields 13 and 14 both hold XTN lists, each bound to its own field number, 13 or 14.
        /// </summary>
        public FieldNodeList<XTN> PhoneNumber_Home_13
        {
            get
            {
                return this.phoneNumberHome ?? (this.phoneNumberHome = new FieldNodeList<XTN>(this.Segment, 13));
            }
        }
        private FieldNodeList<XTN> phoneNumberHome;

        public FieldNodeList<XTN> PhoneNumber_Business_14
        {
            get
            {
                return this.phoneNumberBusiness ?? (this.phoneNumberBusiness = new FieldNodeList<XTN>(this.Segment, 14));
            }
        }
        private FieldNodeList<XTN> phoneNumberBusiness;

        public CWE PrimaryLanguage_15
        {
            get
            {
                return this.primaryLanguage ?? (this.primaryLanguage = new CWE
                {
                    StaticPosition = 15,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE primaryLanguage;

        public CWE MaritalStatus_16
        {
            get
            {
                return this.maritalStatus ?? (this.maritalStatus = new CWE
                {
                    StaticPosition = 16,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE maritalStatus;

        public CWE Religion_17
        {
            get
            {
                return this.religion ?? (this.religion = new CWE
                {
                    StaticPosition = 17,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE religion;

        /// <summary>
        /// Position 18 is a single CX, unlike the repeating CX lists at 3, 4 and 21, and
        /// GetAllPatientIdentifiers does not return it.
        /// </summary>
        public CX PatientAccountNumber_18
        {
            get
            {
                return this.patientAccountNumber ?? (this.patientAccountNumber = new CX
                {
                    StaticPosition = 18,
                    ParentSegment = this.Segment
                });
            }
        }
        private CX patientAccountNumber;

        /// <summary>
        /// A plain ST node at position 19; the accessor only binds the node and does not check the
        /// format of the value.
        /// </summary>
        public ST SSNNumber_Patient_19
        {
            get
            {
                return this.ssnNumber ?? (this.ssnNumber = new ST
                {
                    StaticPosition = 19,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST ssnNumber;

        public DLN DriverSLicenseNumber_Patient_20
        {
            get
            {
                return this.driversLicenseNumber ?? (this.driversLicenseNumber = new DLN
                {
                    StaticPosition = 20,
                    ParentSegment = this.Segment
                });
            }
        }
        private DLN driversLicenseNumber;

        /// <summary>
        /// Repeating CX list at field 21, separate from the identifiers in fields 2 to 4.
        /// </summary>
        public FieldNodeList<CX> MotherSIdentifier_21
        {
            get
            {
                return this.mothersIdentifier ?? (this.mothersIdentifier = new FieldNodeList<CX>(this.Segment, 21));
            }
        }
        private FieldNodeList<CX> mothersIdentifier;

        public FieldNodeList<CWE> EthnicGroup_22
        {
            get
            {
                return this.ethnicGroup ?? (this.ethnicGroup = new FieldNodeList<CWE>(this.Segment, 22));
            }
        }
        private FieldNodeList<CWE> ethnicGroup;

        public ST BirthPlace_23
        {
            get
            {
                return this.birthPlace ?? (this.birthPlace = new ST
                {
                    StaticPosition = 23,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST birthPlace;

        public ID MultipleBirthIndicator_24
        {
            get
            {
                return this.multipleBirthIndicator ?? (this.multipleBirthIndicator = new ID
                {
                    StaticPosition = 24,
                    ParentSegment = this.Segment
                });
            }
        }
        private ID multipleBirthIndicator;

        public NM BirthOrder_25
        {
            get
            {
                return this.birthOrder ?? (this.birthOrder = new NM
                {
                    StaticPosition = 25,
                    ParentSegment = this.Segment
                });
            }
        }
        private NM birthOrder;

        public FieldNodeList<CWE> Citizenship_26
        {
            get
            {
                return this.citizenship ?? (this.citizenship = new FieldNodeList<CWE>(this.Segment, 26));
            }
        }
        private FieldNodeList<CWE> citizenship;

        public CWE VeteransMilitaryStatus_27
        {
            get
            {
                return this.veteransMilitaryStatus ?? (this.veteransMilitaryStatus = new CWE
                {
                    StaticPosition = 27,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE veteransMilitaryStatus;

        public CWE Nationality_28
        {
            get
            {
                return this.nationality ?? (this.nationality = new CWE
                {
                    StaticPosition = 28,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE nationality;

        /// <summary>
        /// Field 29 holds a DTM and field 30 an ID; the two are read and written independently of
        /// each other.
        /// </summary>
        public DTM PatientDeathDateAndTime_29
        {
            get
            {
                return this.patientDeathDateAndTime ?? (this.patientDeathDateAndTime = new DTM
                {
                    StaticPosition = 29,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM patientDeathDateAndTime;

        public ID PatientDeathIndicator_30
        {
            get
            {
                return this.patientDeathIndicator ?? (this.patientDeathIndicator = new ID
                {
                    StaticPosition = 30,
                    ParentSegment = this.Segment
                });
            }
        }
        private ID patientDeathIndicator;

        public ID IdentityUnknownIndicator_31
        {
            get
            {
                return this.identityUnknownIndicator ?? (this.identityUnknownIndicator = new ID
                {
                    StaticPosition = 31,
                    ParentSegment = this.Segment
                });
            }
        }
        private ID identityUnknownIndicator;

        /// <summary>
        /// The only repeating IS field in the segment; the other IS fields, 8 and 12, are single
        /// objects.
        /// </summary>
        public FieldNodeList<IS> IdentityReliabilityCode_32
        {
            get
            {
                return this.identityReliabilityCode ?? (this.identityReliabilityCode = new FieldNodeList<IS>(this.Segment, 32));
            }
        }
        private FieldNodeList<IS> identityReliabilityCode;

        public DTM LastUpdateDateTime_33
        {
            get
            {
                return this.lastUpdateDateTime ?? (this.lastUpdateDateTime = new DTM
                {
                    StaticPosition = 33,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM lastUpdateDateTime;

        /// <summary>
        /// Field 34 is the only HD in PID; it is bound and cached in lastUpdateFacility like the
        /// other single fields.
        /// </summary>
        public HD LastUpdateFacility_34
        {
            get
            {
                return this.lastUpdateFacility ?? (this.lastUpdateFacility = new HD
                {
                    StaticPosition = 34,
                    ParentSegment = this.Segment
                });
            }
        }
        private HD lastUpdateFacility;

        public CWE SpeciesCode_35
        {
            get
            {
                return this.speciesCode ?? (this.speciesCode = new CWE
                {
                    StaticPosition = 35,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE speciesCode;

        public CWE BreedCode_36
        {
            get
            {
                return this.breedCode ?? (this.breedCode = new CWE
                {
                    StaticPosition = 36,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE breedCode;

        public ST Strain_37
        {
            get
            {
                return this.strain ?? (this.strain = new ST
                {
                    StaticPosition = 37,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST strain;

        public FieldNodeList<CWE> ProductionClassCode_38
        {
            get
            {
                return this.productionClassCode ?? (this.productionClassCode = new FieldNodeList<CWE>(this.Segment, 38));
            }
        }
        private FieldNodeList<CWE> productionClassCode;

        /// <summary>
        /// Field 39 is the highest position mapped here, so no property of this class reaches a
        /// field beyond it.
        /// </summary>
        public FieldNodeList<CWE> TribalCitizenship_39
        {
            get
            {
                return this.tribalCitizenship ?? (this.tribalCitizenship = new FieldNodeList<CWE>(this.Segment, 39));
            }
        }
        private FieldNodeList<CWE> tribalCitizenship;
    }
}
