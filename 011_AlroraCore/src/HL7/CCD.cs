/*
 * Models a two-component node that pairs an ID at index 1 with a DTM at index 2. Each getter
 * creates its child once, sets parent and index, and caches it.
 */
namespace Alrora.Core.HL7
{
    public class CCD : HL7Node
    {
        private ID InvocationEvent_1;
        private DTM DateTime_2;

        #region Elements

        public ID InvocationEvent_01
        {
            get
            {
                return this.InvocationEvent_1 = this.InvocationEvent_1 ?? new ID { parent = this, index = 1 };
            }
        }

        public DTM DateTime_02
        {
            get
            {
                return this.DateTime_2 = this.DateTime_2 ?? new DTM { parent = this, index = 2 };
            }
        }

        #endregion
    }
}
