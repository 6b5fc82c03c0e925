/*
 * Maps the thirty-one fields of a CER segment onto typed properties, using the same lazy pattern
 * as the other segment classes: each getter builds a wrapper for its field number over the
 * inherited Segment member on first access and keeps it in a backing field. Single-valued fields
 * use data-type classes such as XON, ED or DTM, constructed as (position, Segment). Fields 14, 18
 * and 22 repeat and use FieldNodeList, constructed as (Segment, position). Because wrappers are
 * cached, a caller that holds a property's result sees the same instance on later reads.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CER 
    // Description : Certificate Detail 
    // *************************************************************
    public class CER : BaseSegment
    {
        /// <summary>
        /// The base constructor receives the identifier string; every field wrapper stays null
        /// until it is first read.
        /// </summary>
        public CER() : base("CER") { }

        private SI fieldcer_01;
        /// <summary>
        /// Unlike most properties, this name carries the segment code; the wrapped position is
        /// still 1.
        /// </summary>
        public SI SetID_CER_01 { get { return fieldcer_01 != null ? fieldcer_01 : fieldcer_01 = new SI(1, Segment); } }

        private ST fieldcer_02;
        public ST SerialNumber_02 { get { return fieldcer_02 != null ? fieldcer_02 : fieldcer_02 = new ST(2, Segment); } }

        private ST fieldcer_03;
        public ST Version_03 { get { return fieldcer_03 != null ? fieldcer_03 : fieldcer_03 = new ST(3, Segment); } }

        private XON fieldcer_04;
        public XON GrantingAuthority_04 { get { return fieldcer_04 != null ? fieldcer_04 : fieldcer_04 = new XON(4, Segment); } }

        private XCN fieldcer_05;
        public XCN IssuingAuthority_05 { get { return fieldcer_05 != null ? fieldcer_05 : fieldcer_05 = new XCN(5, Segment); } }

        private ED fieldcer_06;
        /// <summary>
        /// Field 6 is wrapped as ED; like the others, the getter only binds the position and does
        /// no reading or checking of its own.
        /// </summary>
        public ED SignatureOfIssuingAuthority_06 { get { return fieldcer_06 != null ? fieldcer_06 : fieldcer_06 = new ED(6, Segment); } }

        private ID fieldcer_07;
        public ID GrantingCountry_07 { get { return fieldcer_07 != null ? fieldcer_07 : fieldcer_07 = new ID(7, Segment); } }

        private CWE fieldcer_08;
        public CWE GrantingStateProvince_08 { get { return fieldcer_08 != null ? fieldcer_08 : fieldcer_08 = new CWE(8, Segment); } }

        private CWE fieldcer_09;
        public CWE GrantingCountyParish_09 { get { return fieldcer_09 != null ? fieldcer_09 : fieldcer_09 = new CWE(9, Segment); } }

        private CWE fieldcer_10;
        public CWE CertificateType_10 { get { return fieldcer_10 != null ? fieldcer_10 : fieldcer_10 = new CWE(10, Segment); } }

        private CWE fieldcer_11;
        public CWE CertificateDomain_11 { get { return fieldcer_11 != null ? fieldcer_11 : fieldcer_11 = new CWE(11, Segment); } }

        private ID fieldcer_12;
        public ID SubjectID_12 { get { return fieldcer_12 != null ? fieldcer_12 : fieldcer_12 = new ID(12, Segment); } }

        private ST fieldcer_13;
        public ST SubjectName_13 { get { return fieldcer_13 != null ? fieldcer_13 : fieldcer_13 = new ST(13, Segment); } }

        private FieldNodeList<CWE> fieldcer_14;
        /// <summary>
        /// This is the first repeating field in the segment; note the argument order, segment then
        /// position 14, which is reversed from the single-value constructors above.
        /// </summary>
        public FieldNodeList<CWE> SubjectDirectoryAttributeExtension_14 { get { if (fieldcer_14 == null) fieldcer_14 = new FieldNodeList<CWE>(Segment, 14); return fieldcer_14; } }

        private CWE fieldcer_15;
        public CWE SubjectPublicKeyInfo_15 { get { return fieldcer_15 != null ? fieldcer_15 : fieldcer_15 = new CWE(15, Segment); } }

        private CWE fieldcer_16;
        public CWE AuthorityKeyIdentifier_16 { get { return fieldcer_16 != null ? fieldcer_16 : fieldcer_16 = new CWE(16, Segment); } }

        private ID fieldcer_17;
        public ID BasicConstraint_17 { get { return fieldcer_17 != null ? fieldcer_17 : fieldcer_17 = new ID(17, Segment); } }

        private FieldNodeList<CWE> fieldcer_18;
        /// <summary>
        /// Field 18 also repeats, so it is a FieldNodeList of CWE rather than a single CWE like
        /// fields 15 and 16.
        /// </summary>
        public FieldNodeList<CWE> CRLDistributionPoint_18 { get { if (fieldcer_18 == null) fieldcer_18 = new FieldNodeList<CWE>(Segment, 18); return fieldcer_18; } }

        private ID fieldcer_19;
        public ID JurisdictionCountry_19 { get { return fieldcer_19 != null ? fieldcer_19 : fieldcer_19 = new ID(19, Segment); } }

        private CWE fieldcer_20;
        public CWE JurisdictionStateProvince_20 { get { return fieldcer_20 != null ? fieldcer_20 : fieldcer_20 = new CWE(20, Segment); } }

        private CWE fieldcer_21;
        public CWE JurisdictionCountyParish_21 { get { return fieldcer_21 != null ? fieldcer_21 : fieldcer_21 = new CWE(21, Segment); } }

        private FieldNodeList<CWE> fieldcer_22;
        /// <summary>
        /// Field 22 is the last repeating field here; fields 23 to 29 that follow are all single
        /// DTM values.
        /// </summary>
        public FieldNodeList<CWE> JurisdictionBreadth_22 { get { if (fieldcer_22 == null) fieldcer_22 = new FieldNodeList<CWE>(Segment, 22); return fieldcer_22; } }

        private DTM fieldcer_23;
        /// <summary>
        /// Each of the seven DTM properties has its own backing field, so reading GrantingDate_23
        /// does not create wrappers for the other dates.
        /// </summary>
        public DTM GrantingDate_23 { get { return fieldcer_23 != null ? fieldcer_23 : fieldcer_23 = new DTM(23, Segment); } }

        private DTM fieldcer_24;
        public DTM IssuingDate_24 { get { return fieldcer_24 != null ? fieldcer_24 : fieldcer_24 = new DTM(24, Segment); } }

        private DTM fieldcer_25;
        public DTM ActivationDate_25 { get { return fieldcer_25 != null ? fieldcer_25 : fieldcer_25 = new DTM(25, Segment); } }

        private DTM fieldcer_26;
        public DTM InactivationDate_26 { get { return fieldcer_26 != null ? fieldcer_26 : fieldcer_26 = new DTM(26, Segment); } }

        private DTM fieldcer_27;
        public DTM ExpirationDate_27 { get { return fieldcer_27 != null ? fieldcer_27 : fieldcer_27 = new DTM(27, Segment); } }

        private DTM fieldcer_28;
        public DTM RenewalDate_28 { get { return fieldcer_28 != null ? fieldcer_28 : fieldcer_28 = new DTM(28, Segment); } }

        private DTM fieldcer_29;
        public DTM RevocationDate_29 { get { return fieldcer_29 != null ? fieldcer_29 : fieldcer_29 = new DTM(29, Segment); } }

        private CWE fieldcer_30;
        public CWE RevocationReasonCode_30 { get { return fieldcer_30 != null ? fieldcer_30 : fieldcer_30 = new CWE(30, Segment); } }

        private CWE fieldcer_31;
        /// <summary>
        /// Position 31 is the highest wrapped here; adding a field means a new backing field plus a
        /// getter with the next position.
        /// </summary>
        public CWE CertificateStatusCode_31 { get { return fieldcer_31 != null ? fieldcer_31 : fieldcer_31 = new CWE(31, Segment); } }
    }
}
