/*
 * Maps the seven fields of a PKG segment to typed properties, each built on first read with its
 * field number as StaticPosition and the inherited Segment as ParentSegment, then cached. None of
 * these fields repeats, so every property returns a single field object rather than a
 * FieldNodeList.
 */
namespace Alrora.Core.HL7
{
    public class PKG : BaseSegment
    {
        /// <summary>
        /// Gives BaseSegment the identifier "PKG"; no field is created until its property is read.
        /// </summary>
        public PKG()
            : base("PKG") {}

        public SI SetId_PKG_01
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

        public CWE PackagingUnits_02
        {
            get
            {
                return this.packagingUnits ?? (this.packagingUnits = new CWE
                {
                    StaticPosition = 2,
                    ParentSegment = this.Segment
                });
            }
        }
        private CWE packagingUnits;

        /// <summary>
        /// Field 3 is typed CNE, unlike the CWE at field 2, and its StaticPosition of 3 matches the
        /// name suffix.
        /// </summary>
        public CNE DefaultOrderUnitOfMeasureIndicator_03
        {
            get
            {
                return this.defaultOrderUnitOfMeasureIndicator ?? (this.defaultOrderUnitOfMeasureIndicator = new CNE
                {
                    StaticPosition = 3,
                    ParentSegment = this.Segment
                });
            }
        }
        private CNE defaultOrderUnitOfMeasureIndicator;

        public NM PackageQuantity_04
        {
            get
            {
                return this.packageQuantity ?? (this.packageQuantity = new NM
                {
                    StaticPosition = 4,
                    ParentSegment = this.Segment
                });
            }
        }
        private NM packageQuantity;

        public CP Price_05
        {
            get
            {
                return this.price ?? (this.price = new CP
                {
                    StaticPosition = 5,
                    ParentSegment = this.Segment
                });
            }
        }
        private CP price;

        /// <summary>
        /// Shares the CP type with Price_05 but caches a separate instance at position 6, so the
        /// two prices are never the same object.
        /// </summary>
        public CP FutureItemPrice_06
        {
            get
            {
                return this.futureItemPrice ?? (this.futureItemPrice = new CP
                {
                    StaticPosition = 6,
                    ParentSegment = this.Segment
                });
            }
        }
        private CP futureItemPrice;

        /// <summary>
        /// Field 7 is a DTM and the highest position this class maps.
        /// </summary>
        public DTM FutureItemPriceEffectiveDate_07
        {
            get
            {
                return this.futureItemPriceEffectiveDate ?? (this.futureItemPriceEffectiveDate = new DTM
                {
                    StaticPosition = 7,
                    ParentSegment = this.Segment
                });
            }
        }
        private DTM futureItemPriceEffectiveDate;
    }
}
