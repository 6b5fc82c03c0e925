/*
 * Exposes the thirteen fields of a CDM segment as typed properties, each bound by its field
 * position to the Segment member from the base class. Every getter creates its wrapper on first
 * read, passing the field number and Segment, and stores it in a private backing field so later
 * reads return that same object. Fields that can repeat are wrapped in a FieldNodeList instead of
 * a single data-type object.
 */
namespace Alrora.Core.HL7
{
    // *************************************************************
    // HL7 Segment CDM 
    // Description : Charge Description Master 
    // *************************************************************
    public class CDM : BaseSegment
    {
        /// <summary>
        /// Hands the segment identifier to BaseSegment; no field wrappers are built here, since
        /// each property creates its own on first access.
        /// </summary>
        public CDM() : base("CDM") { }

        private CWE fieldcdm_01;
        /// <summary>
        /// The assignment inside the conditional yields the new CWE, so the first read both stores
        /// and returns it; position 1 matches the _01 suffix.
        /// </summary>
        public CWE PrimaryKeyValue_CDM_01 { get { return fieldcdm_01 != null ? fieldcdm_01 : fieldcdm_01 = new CWE(1, Segment); } }

        private FieldNodeList<CWE> fieldcdm_02;
        /// <summary>
        /// List fields take the segment first and the field number second, the reverse of the
        /// single-value constructors, so position 2 goes in the second argument here.
        /// </summary>
        public FieldNodeList<CWE> ChargeCodeAlias_02 { get { if (fieldcdm_02 == null) fieldcdm_02 = new FieldNodeList<CWE>(Segment, 2); return fieldcdm_02; } }

        private ST fieldcdm_03;
        public ST ChargeDescriptionShort_03 { get { return fieldcdm_03 != null ? fieldcdm_03 : fieldcdm_03 = new ST(3, Segment); } }

        private ST fieldcdm_04;
        public ST ChargeDescriptionLong_04 { get { return fieldcdm_04 != null ? fieldcdm_04 : fieldcdm_04 = new ST(4, Segment); } }

        private IS fieldcdm_05;
        public IS DescriptionOverrideIndicator_05 { get { return fieldcdm_05 != null ? fieldcdm_05 : fieldcdm_05 = new IS(5, Segment); } }

        private FieldNodeList<CWE> fieldcdm_06;
        public FieldNodeList<CWE> ExplodingCharges_06 { get { if (fieldcdm_06 == null) fieldcdm_06 = new FieldNodeList<CWE>(Segment, 6); return fieldcdm_06; } }

        private FieldNodeList<CNE> fieldcdm_07;
        public FieldNodeList<CNE> ProcedureCode_07 { get { if (fieldcdm_07 == null) fieldcdm_07 = new FieldNodeList<CNE>(Segment, 7); return fieldcdm_07; } }

        private ID fieldcdm_08;
        public ID ActiveInactiveFlag_08 { get { return fieldcdm_08 != null ? fieldcdm_08 : fieldcdm_08 = new ID(8, Segment); } }

        private FieldNodeList<CWE> fieldcdm_09;
        public FieldNodeList<CWE> InventoryNumber_09 { get { if (fieldcdm_09 == null) fieldcdm_09 = new FieldNodeList<CWE>(Segment, 9); return fieldcdm_09; } }

        private NM fieldcdm_10;
        /// <summary>
        /// Same lazy pattern for the numeric field at position 10; a field that is never read never
        /// gets a wrapper.
        /// </summary>
        public NM ResourceLoad_10 { get { return fieldcdm_10 != null ? fieldcdm_10 : fieldcdm_10 = new NM(10, Segment); } }

        private FieldNodeList<CX> fieldcdm_11;
        public FieldNodeList<CX> ContractNumber_11 { get { if (fieldcdm_11 == null) fieldcdm_11 = new FieldNodeList<CX>(Segment, 11); return fieldcdm_11; } }

        private FieldNodeList<XON> fieldcdm_12;
        public FieldNodeList<XON> ContractOrganization_12 { get { if (fieldcdm_12 == null) fieldcdm_12 = new FieldNodeList<XON>(Segment, 12); return fieldcdm_12; } }

        private ID fieldcdm_13;
        /// <summary>
        /// Highest position wrapped by this class is 13; a new field would need its own backing
        /// field and a getter passing position 14.
        /// </summary>
        public ID RoomFeeIndicator_13 { get { return fieldcdm_13 != null ? fieldcdm_13 : fieldcdm_13 = new ID(13, Segment); } }
    }
}
