/*
 * Models an eight-component address node whose components are mostly ST string nodes, with ID
 * nodes at positions 6 and 7. Each getter creates its child on first read, links it back to this
 * node through parent and a 1-based index that matches the suffix, and caches it, so repeated
 * reads return the same instance.
 */
namespace Alrora.Core.HL7
{
    public class AD : HL7Node
    {
        /// <summary>
        /// Backing fields stay null until the matching getter runs. The field suffix has one digit
        /// and the property suffix has two, which keeps the names distinct.
        /// </summary>
        private ST StreetAddress_1;
        private ST OtherDesignation_2;
        private ST City_3;
        private ST StateOrProvince_4;
        private ST ZipOrPostalCode_5;
        private ID Country_6;
        private ID AddressType_7;
        private ST OtherGeographicDesignation_8;

        #region Elements

        public ST StreetAddress_01
        {
            get
            {
                // The null-coalescing assignment builds the child only once: a second read of
                // StreetAddress_01 returns the node made on the first read, still with index 1.
                return this.StreetAddress_1 = this.StreetAddress_1 ?? new ST { parent = this, index = 1 };
            }
        }

        public ST OtherDesignation_02
        {
            get
            {
                return this.OtherDesignation_2 = this.OtherDesignation_2 ?? new ST { parent = this, index = 2 };
            }
        }

        public ST City_03
        {
            get
            {
                return this.City_3 = this.City_3 ?? new ST { parent = this, index = 3 };
            }
        }

        public ST StateOrProvince_04
        {
            get
            {
                return this.StateOrProvince_4 = this.StateOrProvince_4 ?? new ST { parent = this, index = 4 };
            }
        }

        public ST ZipOrPostalCode_05
        {
            get
            {
                return this.ZipOrPostalCode_5 = this.ZipOrPostalCode_5 ?? new ST { parent = this, index = 5 };
            }
        }

        public ID Country_06
        {
            get
            {
                return this.Country_6 = this.Country_6 ?? new ID { parent = this, index = 6 };
            }
        }

        public ID AddressType_07
        {
            get
            {
                return this.AddressType_7 = this.AddressType_7 ?? new ID { parent = this, index = 7 };
            }
        }

        public ST OtherGeographicDesignation_08
        {
            get
            {
                return this.OtherGeographicDesignation_8 = this.OtherGeographicDesignation_8 ?? new ST { parent = this, index = 8 };
            }
        }

        #endregion
    }
}
