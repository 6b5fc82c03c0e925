/*
 * Models a six-component node that combines an MO price, an ID price type, two NM bounds, a CWE
 * units node and an ID range type. Each getter builds its child on first read, with this node as
 * parent, and caches it. A nested read such as RangeUnits_05.Identifier_01 creates the CWE and
 * then its ST.
 */
namespace Alrora.Core.HL7
{
    public partial class CP : HL7Node
    {
        private MO Price_1;
        private ID PriceType_2;
        private NM FromValue_3;
        private NM ToValue_4;
        private CWE RangeUnits_5;
        private ID RangeType_6;

        #region Elements

        public MO Price_01
        {
            get
            {
                return this.Price_1 = this.Price_1 ?? new MO { parent = this, index = 1 };
            }
        }

        public ID PriceType_02
        {
            get
            {
                return this.PriceType_2 = this.PriceType_2 ?? new ID { parent = this, index = 2 };
            }
        }

        public NM FromValue_03
        {
            get
            {
                // NM children expose Get and Set for decimal values, and Get reports false when
                // the stored text is not a decimal.
                return this.FromValue_3 = this.FromValue_3 ?? new NM { parent = this, index = 3 };
            }
        }

        public NM ToValue_04
        {
            get
            {
                return this.ToValue_4 = this.ToValue_4 ?? new NM { parent = this, index = 4 };
            }
        }

        public CWE RangeUnits_05
        {
            get
            {
                return this.RangeUnits_5 = this.RangeUnits_5 ?? new CWE { parent = this, index = 5 };
            }
        }

        public ID RangeType_06
        {
            get
            {
                return this.RangeType_6 = this.RangeType_6 ?? new ID { parent = this, index = 6 };
            }
        }

        #endregion
    }
}
