/*
 * Models a three-component node: an ST at index 1, a DT at index 2 and an ST at index 3. Each
 * child is created lazily on first read, linked to this node as its parent and cached in its
 * backing field.
 */
namespace Alrora.Core.HL7
{
    public class AUI : HL7Node
    {
        private ST AuthorizationNumber_1;
        private DT Date_2;
        private ST Source_3;

        #region Elements

        public ST AuthorizationNumber_01
        {
            get
            {
                return this.AuthorizationNumber_1 = this.AuthorizationNumber_1 ?? new ST { parent = this, index = 1 };
            }
        }

        public DT Date_02
        {
            get
            {
                return this.Date_2 = this.Date_2 ?? new DT { parent = this, index = 2 };
            }
        }

        public ST Source_03
        {
            get
            {
                return this.Source_3 = this.Source_3 ?? new ST { parent = this, index = 3 };
            }
        }

        #endregion
    }
}
