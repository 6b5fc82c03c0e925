/*
 * Models a two-component node: an NM quantity at index 1 and a CWE at index 2, each created once
 * on first read and linked back to this node as its parent.
 */
namespace Alrora.Core.HL7
{
    public class CQ : HL7Node
    {
        private NM Quantity_1;
        private CWE Units_2;

        #region Elements

        public NM Quantity_01
        {
            get
            {
                return this.Quantity_1 = this.Quantity_1 ?? new NM { parent = this, index = 1 };
            }
        }

        public CWE Units_02
        {
            get
            {
                return this.Units_2 = this.Units_2 ?? new CWE { parent = this, index = 2 };
            }
        }

        #endregion
    }
}
