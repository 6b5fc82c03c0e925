/*
 * Wraps the PR1 segment so that each of its 22 fields is read and written through a typed property
 * instead of by position. Single fields are built on first access, with StaticPosition set to the
 * field number and ParentSegment set to the inherited Segment. The five repeating fields, 8, 11,
 * 12, 16 and 18, are FieldNodeList instances built from the Segment and the field number. Either
 * way the object is cached in a private field, and the same instance is returned on later reads.
 */
namespace Alrora.Core.HL7
{
    public class PR1 : BaseSegment
    {
        /// <summary>
        /// Hands "PR1" to BaseSegment as the segment identifier.
        /// </summary>
        public PR1()
            : base("PR1") {}

        /// <summary>
        /// Field 1 is an SI built with StaticPosition 1 on first read.
        /// </summary>
        public SI SetID_PR1_01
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
        private SI setId;

        /// <summary>
        /// Field 2 is IS; five more IS fields sit at 6, 9, 17, 21 and 22, each a separate cached
        /// instance.
        /// </summary>
        public IS ProcedureCodingMethod_02
        {
            get
            {
                return this.procedureCodingMethod ?? (this.procedureCodingMethod = new IS
                {
                    StaticPosition = 2,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS procedureCodingMethod;

        /// <summary>
        /// The procedure code is a single CNE at position 3, while the modifiers at position 16
        /// form a repeating CNE list.
        /// </summary>
        public CNE ProcedureCode_03
        {
            get
            {
                return this.procedureCode ?? (this.procedureCode = new CNE
                {
                    StaticPosition = 3,
                    ParentSegment = this.Segment
                });
            }
        }
        private CNE procedureCode;

        public ST ProcedureDescription_04
        {
            get
            {
                return this.procedureDescription ?? (this.procedureDescription = new ST
                {
                    StaticPosition = 4,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST procedureDescription;

        public DTM ProcedureDateTime_05
        {
            get
            {
                return this.procedureDateTime ?? (this.procedureDateTime = new DTM
                {
                    StaticPosition = 5,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM procedureDateTime;

        public IS ProcedureFunctionalType_06
        {
            get
            {
                return this.procedureFunctionalType ?? (this.procedureFunctionalType = new IS
                {
                    StaticPosition = 6,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS procedureFunctionalType;

        /// <summary>
        /// Fields 7 and 10 are both NM and are bound separately by their position.
        /// </summary>
        public NM ProcedureMinutes_07
        {
            get
            {
                return this.procedureMinutes ?? (this.procedureMinutes = new NM
                {
                    StaticPosition = 7,
                    ParentSegment = this.Segment
                });
            }
        }
        private NM procedureMinutes;

        /// <summary>
        /// Repeating XCN list at field 8; the same list type is used for fields 11 and 12, each
        /// tied to its own field number.
        /// </summary>
        public FieldNodeList<XCN> Anesthesiologist_08
        {
            get
            {
                return this.anesthesiologist ?? (this.anesthesiologist = new FieldNodeList<XCN>(this.Segment, 8));
            }
        }
        private FieldNodeList<XCN> anesthesiologist;

        public IS AnesthesiaCode_09
        {
            get
            {
                return this.anesthesiaCode ?? (this.anesthesiaCode = new IS
                {
                    StaticPosition = 9,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS anesthesiaCode;

        public NM AnesthesiaMinutes_10
        {
            get
            {
                return this.anesthesiaMinutes ?? (this.anesthesiaMinutes = new NM
                {
                    StaticPosition = 10,
                    ParentSegment = this.Segment
                });
            }
        }
        private NM anesthesiaMinutes;

        public FieldNodeList<XCN> Surgeon_11
        {
            get
            {
                return this.surgeon ?? (this.surgeon = new FieldNodeList<XCN>(this.Segment, 11));
            }
        }
        private FieldNodeList<XCN> surgeon;

        public FieldNodeList<XCN> ProcedurePractitioner_12
        {
            get
            {
                return this.procedurePractitioner ?? (this.procedurePractitioner = new FieldNodeList<XCN>(this.Segment, 12));
            }
        }
        private FieldNodeList<XCN> procedurePractitioner;

        /// <summary>
        /// Field 13 is a single CWE bound at StaticPosition 13.
        /// </summary>
        public CWE ConsentCode_13
        {
            get
            {
                return this.consentCode ?? (this.consentCode = new CWE
                {
                    StaticPosition = 13,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE consentCode;

        /// <summary>
        /// Fields 14 and 20 are the only ID-typed fields in this segment.
        /// </summary>
        public ID ProcedurePriority_14
        {
            get
            {
                return this.procedurePriority ?? (this.procedurePriority = new ID
                {
                    StaticPosition = 14,
                    ParentSegment = this.Segment
                });
            }
        }
        private ID procedurePriority;

        /// <summary>
        /// Field 15 is a single CWE, even though field 18 holds CWE values as a list.
        /// </summary>
        public CWE AssociatedDiagnosisCode_15
        {
            get
            {
                return this.associatedDiagnosisCode ?? (this.associatedDiagnosisCode = new CWE
                {
                    StaticPosition = 15,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE associatedDiagnosisCode;

        /// <summary>
        /// A repeating CNE list bound to field number 16, separate from the single CNE at position
        /// 3.
        /// </summary>
        public FieldNodeList<CNE> ProcedureCodeModifier_16
        {
            get
            {
                return this.procedureCodeModifier ?? (this.procedureCodeModifier = new FieldNodeList<CNE>(this.Segment, 16));
            }
        }
        private FieldNodeList<CNE> procedureCodeModifier;

        public IS ProcedureDRGType_17
        {
            get
            {
                return this.procedureDrgType ?? (this.procedureDrgType = new IS
                {
                    StaticPosition = 17,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS procedureDrgType;

        /// <summary>
        /// Field 18 is the only repeating CWE field in PR1.
        /// </summary>
        public FieldNodeList<CWE> TissueTypeCode_18
        {
            get
            {
                return this.tissueTypeCode ?? (this.tissueTypeCode = new FieldNodeList<CWE>(this.Segment, 18));
            }
        }
        private FieldNodeList<CWE> tissueTypeCode;

        /// <summary>
        /// EI at position 19, the only EI in this segment.
        /// </summary>
        public EI ProcedureIdentifier_19
        {
            get
            {
                return this.procedureIdentifier ?? (this.procedureIdentifier = new EI
                {
                    StaticPosition = 19,
                    ParentSegment = this.Segment
                });
            }
        }
        private EI procedureIdentifier;

        public ID ProcedureActionCode_20
        {
            get
            {
                return this.procedureActionCode ?? (this.procedureActionCode = new ID
                {
                    StaticPosition = 20,
                    ParentSegment = this.Segment
                });
            }
        }
        private ID procedureActionCode;

        /// <summary>
        /// Fields 21 and 22 are the last two IS fields and are cached independently.
        /// </summary>
        public IS DRGProcedureDeterminationStatus_21
        {
            get
            {
                return this.drgProcedureDeterminationStatus ?? (this.drgProcedureDeterminationStatus = new IS
                {
                    StaticPosition = 21,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS drgProcedureDeterminationStatus;

        /// <summary>
        /// Field 22 is the highest position PR1 maps, so no property of this class reaches a field
        /// beyond it.
        /// </summary>
        public IS DRGProcedureRelevance_22
        {
            get
            {
                return this.drgProcedureRelevance ?? (this.drgProcedureRelevance = new IS
                {
                    StaticPosition = 22,
                    ParentSegment = this.Segment
                });
            }
        }
        private IS drgProcedureRelevance;
    }
}
