/*
 * Presents the twelve fields of a PMT segment as cached properties, one for each position from 1
 * to 12, none of them repeating. Each getter creates its typed field object the first time it is
 * read and sets StaticPosition to the field number and ParentSegment to the inherited Segment. On
 * later reads it returns that same object. The three DTM fields, the two EI fields and the two XON
 * fields are separate instances that differ only by position.
 */
namespace Alrora.Core.HL7
{
    public class PMT : BaseSegment
    {
        /// <summary>
        /// Supplies "PMT" as the segment identifier to BaseSegment; the fields themselves are built
        /// later by their getters.
        /// </summary>
        public PMT()
            : base("PMT") {}

        /// <summary>
        /// Fields 1 and 7 both use EI; reading one does not create the other, since each has its
        /// own backing field.
        /// </summary>
        public EI PaymentRemittanceAdviceNumber_01
        {
            get
            {
                return this.paymentRemittanceAdviceNumber ?? (this.paymentRemittanceAdviceNumber = new EI
                {
                    StaticPosition = 1,
                    ParentSegment = this.Segment
                });
            }
        }
        private EI paymentRemittanceAdviceNumber;

        /// <summary>
        /// Positions 2 and 3 are consecutive DTM fields of the same type, so only the
        /// StaticPosition value decides which of the two a property reads.
        /// </summary>
        public DTM PaymentRemittanceEffectiveDateTime_02
        {
            get
            {
                return this.paymentRemittanceEffectiveDateTime ?? (this.paymentRemittanceEffectiveDateTime = new DTM
                {
                    StaticPosition = 2,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM paymentRemittanceEffectiveDateTime;

        public DTM PaymentRemittanceExpirationDateTime_03
        {
            get
            {
                return this.paymentRemittanceExpirationDateTime ?? (this.paymentRemittanceExpirationDateTime = new DTM
                {
                    StaticPosition = 3,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM paymentRemittanceExpirationDateTime;

        public CWE PaymentMethod_04
        {
            get
            {
                return this.paymentMethod ?? (this.paymentMethod = new CWE
                {
                    StaticPosition = 4,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE paymentMethod;

        /// <summary>
        /// Field 5 is another DTM, placed after PaymentMethod_04, so the three DTM positions are 2,
        /// 3 and 5.
        /// </summary>
        public DTM PaymentRemittanceDateTime_05
        {
            get
            {
                return this.paymentRemittanceDateTime ?? (this.paymentRemittanceDateTime = new DTM
                {
                    StaticPosition = 5,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM paymentRemittanceDateTime;

        /// <summary>
        /// The only CP field in this segment, at position 6.
        /// </summary>
        public CP PaymentRemittanceAmount_06
        {
            get
            {
                return this.paymentRemittanceAmount ?? (this.paymentRemittanceAmount = new CP
                {
                    StaticPosition = 6,
                    ParentSegment = this.Segment
                });
            }
        }
        private CP paymentRemittanceAmount;

        public EI CheckNumber_07
        {
            get
            {
                return this.checkNumber ?? (this.checkNumber = new EI
                {
                    StaticPosition = 7,
                    ParentSegment = this.Segment
                });
            }
        }
        private EI checkNumber;

        /// <summary>
        /// First of the two XON fields; the other sits at position 11 and is cached separately.
        /// </summary>
        public XON PayeeBankIdentification_08
        {
            get
            {
                return this.payeeBankIdentification ?? (this.payeeBankIdentification = new XON
                {
                    StaticPosition = 8,
                    ParentSegment = this.Segment
                });
            }
        }
        private XON payeeBankIdentification;

        public ST PayeeTransitNumber_09
        {
            get
            {
                return this.payeeTransitNumber ?? (this.payeeTransitNumber = new ST
                {
                    StaticPosition = 9,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST payeeTransitNumber;

        /// <summary>
        /// Position 10 is exposed as a single CX rather than as a FieldNodeList.
        /// </summary>
        public CX PayeeBankAccountID_10
        {
            get
            {
                return this.payeeBankAccountId ?? (this.payeeBankAccountId = new CX
                {
                    StaticPosition = 10,
                    ParentSegment = this.Segment
                });
            }
        }
        private CX payeeBankAccountId;

        /// <summary>
        /// Second XON field, at position 11, independent of the one at position 8.
        /// </summary>
        public XON PaymentOrganization_11
        {
            get
            {
                return this.paymentOrganization ?? (this.paymentOrganization = new XON
                {
                    StaticPosition = 11,
                    ParentSegment = this.Segment
                });
            }
        }
        private XON paymentOrganization;

        /// <summary>
        /// Field 12 is plain ST and the highest position this class maps.
        /// </summary>
        public ST ESR_Code_Line_12
        {
            get
            {
                return this.esrCodeLine ?? (this.esrCodeLine = new ST
                {
                    StaticPosition = 12,
                    ParentSegment = this.Segment
                });
            }
        }
        private ST esrCodeLine;
    }
}
