/*
 * Maps the twenty-five CON fields onto typed properties that are built lazily over the inherited
 * Segment member and cached, so each wrapper exists only after its first read and is reused after
 * that. Positions 5 to 9 are repeating free-text fields, and 24 and 25 are repeating name and
 * coded fields; all of these are FieldNodeList instances constructed as (Segment, position). The
 * rest are single values constructed as (position, Segment). Underscores inside names such as
 * Subject_SpecificConsentText_06 are part of the identifiers, and each trailing number equals the
 * wrapped position.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CON 
    // Description : Consent Segment 
    // *************************************************************
    public class CON : BaseSegment
    {
        /// <summary>
        /// Only the segment code is set at construction; none of the twenty-five wrappers is
        /// allocated yet.
        /// </summary>
        public CON() : base("CON") { }

        private SI fieldcon_01;
        public SI SetID_CON_01 { get { return fieldcon_01 != null ? fieldcon_01 : fieldcon_01 = new SI(1, Segment); } }

        private CWE fieldcon_02;
        public CWE ConsentType_02 { get { return fieldcon_02 != null ? fieldcon_02 : fieldcon_02 = new CWE(2, Segment); } }

        private ST fieldcon_03;
        public ST ConsentFormIDAndVersion_03 { get { return fieldcon_03 != null ? fieldcon_03 : fieldcon_03 = new ST(3, Segment); } }

        private EI fieldcon_04;
        public EI ConsentFormNumber_04 { get { return fieldcon_04 != null ? fieldcon_04 : fieldcon_04 = new EI(4, Segment); } }

        private FieldNodeList<FT> fieldcon_05;
        /// <summary>
        /// This starts five consecutive repeating FT fields, positions 5 to 9, and each gets its
        /// own list bound to its own position.
        /// </summary>
        public FieldNodeList<FT> ConsentText_05 { get { if (fieldcon_05 == null) fieldcon_05 = new FieldNodeList<FT>(Segment, 5); return fieldcon_05; } }

        private FieldNodeList<FT> fieldcon_06;
        public FieldNodeList<FT> Subject_SpecificConsentText_06 { get { if (fieldcon_06 == null) fieldcon_06 = new FieldNodeList<FT>(Segment, 6); return fieldcon_06; } }

        private FieldNodeList<FT> fieldcon_07;
        public FieldNodeList<FT> ConsentBackgroundInformation_07 { get { if (fieldcon_07 == null) fieldcon_07 = new FieldNodeList<FT>(Segment, 7); return fieldcon_07; } }

        private FieldNodeList<FT> fieldcon_08;
        public FieldNodeList<FT> Subject_SpecificConsentBackgroundText_08 { get { if (fieldcon_08 == null) fieldcon_08 = new FieldNodeList<FT>(Segment, 8); return fieldcon_08; } }

        private FieldNodeList<FT> fieldcon_09;
        /// <summary>
        /// This ends the FT run; from field 10 onward the properties return to single-value
        /// wrappers.
        /// </summary>
        public FieldNodeList<FT> Consenter_ImposedLimitations_09 { get { if (fieldcon_09 == null) fieldcon_09 = new FieldNodeList<FT>(Segment, 9); return fieldcon_09; } }

        private CNE fieldcon_10;
        /// <summary>
        /// Fields 10 and 11 use CNE, while the other coded single fields in this segment use CWE.
        /// </summary>
        public CNE ConsentMode_10 { get { return fieldcon_10 != null ? fieldcon_10 : fieldcon_10 = new CNE(10, Segment); } }

        private CNE fieldcon_11;
        public CNE ConsentStatus_11 { get { return fieldcon_11 != null ? fieldcon_11 : fieldcon_11 = new CNE(11, Segment); } }

        private DTM fieldcon_12;
        /// <summary>
        /// The four DTM fields, 12 to 15, are each cached separately, so reading one date does not
        /// create the others.
        /// </summary>
        public DTM ConsentDiscussionDateTime_12 { get { return fieldcon_12 != null ? fieldcon_12 : fieldcon_12 = new DTM(12, Segment); } }

        private DTM fieldcon_13;
        public DTM ConsentDecisionDateTime_13 { get { return fieldcon_13 != null ? fieldcon_13 : fieldcon_13 = new DTM(13, Segment); } }

        private DTM fieldcon_14;
        public DTM ConsentEffectiveDateTime_14 { get { return fieldcon_14 != null ? fieldcon_14 : fieldcon_14 = new DTM(14, Segment); } }

        private DTM fieldcon_15;
        public DTM ConsentEndDateTime_15 { get { return fieldcon_15 != null ? fieldcon_15 : fieldcon_15 = new DTM(15, Segment); } }

        private ID fieldcon_16;
        /// <summary>
        /// Positions 16, 17, 19 and 21 are ID values placed between CWE fields; keep each getter's
        /// type and position paired when editing.
        /// </summary>
        public ID SubjectCompetenceIndicator_16 { get { return fieldcon_16 != null ? fieldcon_16 : fieldcon_16 = new ID(16, Segment); } }

        private ID fieldcon_17;
        public ID TranslatorAssistanceIndicator_17 { get { return fieldcon_17 != null ? fieldcon_17 : fieldcon_17 = new ID(17, Segment); } }

        private CWE fieldcon_18;
        public CWE LanguageTranslatedTo_18 { get { return fieldcon_18 != null ? fieldcon_18 : fieldcon_18 = new CWE(18, Segment); } }

        private ID fieldcon_19;
        public ID InformationalMaterialSuppliedIndicator_19 { get { return fieldcon_19 != null ? fieldcon_19 : fieldcon_19 = new ID(19, Segment); } }

        private CWE fieldcon_20;
        public CWE ConsentBypassReason_20 { get { return fieldcon_20 != null ? fieldcon_20 : fieldcon_20 = new CWE(20, Segment); } }

        private ID fieldcon_21;
        public ID ConsentDisclosureLevel_21 { get { return fieldcon_21 != null ? fieldcon_21 : fieldcon_21 = new ID(21, Segment); } }

        private CWE fieldcon_22;
        public CWE ConsentNon_DisclosureReason_22 { get { return fieldcon_22 != null ? fieldcon_22 : fieldcon_22 = new CWE(22, Segment); } }

        private CWE fieldcon_23;
        public CWE Non_SubjectConsenterReason_23 { get { return fieldcon_23 != null ? fieldcon_23 : fieldcon_23 = new CWE(23, Segment); } }

        private FieldNodeList<XPN> fieldcon_24;
        /// <summary>
        /// This repeating field holds XPN values; the segment goes first and position 24 second.
        /// </summary>
        public FieldNodeList<XPN> ConsenterID_24 { get { if (fieldcon_24 == null) fieldcon_24 = new FieldNodeList<XPN>(Segment, 24); return fieldcon_24; } }

        private FieldNodeList<IS> fieldcon_25;
        /// <summary>
        /// This final field is a FieldNodeList of IS at position 25; a new field would take
        /// position 26 and its own backing field.
        /// </summary>
        public FieldNodeList<IS> RelationshipToSubject_25 { get { if (fieldcon_25 == null) fieldcon_25 = new FieldNodeList<IS>(Segment, 25); return fieldcon_25; } }
    }
}
