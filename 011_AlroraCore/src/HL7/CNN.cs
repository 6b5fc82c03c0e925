/*
 * Models an eleven-component node: an ST ID number, five ST name parts, three IS coded parts, and
 * an ST and an ID at indexes 10 and 11. Each getter creates its child lazily, with this node as
 * parent and the suffix position as index, and returns the same instance on later reads.
 */
namespace Alrora.Core.HL7
{
    public class CNN : HL7Node
    {
        private ST IDNumber_1;
        private ST FamilyName_2;
        private ST GivenName_3;
        private ST SecondAndFurtherGivenNamesOrInitialsThereof_4;
        private ST Suffix_5;
        private ST Prefix_6;
        private IS DegreeEGMD_7;
        private IS SourceTable_8;
        private IS AssigningAuthority_NamespaceID_9;
        /// <summary>
        /// Fields 10 and 11 carry a trailing underscore because without it their names would equal
        /// the property names AssigningAuthority_UniversalID_10 and
        /// AssigningAuthority_UniversalIDType_11, which C# rejects within one class. Fields 1 to 9
        /// avoid the clash because their one-digit suffix differs from the two-digit property
        /// suffix.
        /// </summary>
        private ST AssigningAuthority_UniversalID_10_;
        private ID AssigningAuthority_UniversalIDType_11_;

        #region Elements

        public ST IDNumber_01
        {
            get
            {
                return this.IDNumber_1 = this.IDNumber_1 ?? new ST { parent = this, index = 1 };
            }
        }

        public ST FamilyName_02
        {
            get
            {
                return this.FamilyName_2 = this.FamilyName_2 ?? new ST { parent = this, index = 2 };
            }
        }

        public ST GivenName_03
        {
            get
            {
                return this.GivenName_3 = this.GivenName_3 ?? new ST { parent = this, index = 3 };
            }
        }

        public ST SecondAndFurtherGivenNamesOrInitialsThereof_04
        {
            get
            {
                return this.SecondAndFurtherGivenNamesOrInitialsThereof_4 = this.SecondAndFurtherGivenNamesOrInitialsThereof_4 ?? new ST { parent = this, index = 4 };
            }
        }

        public ST Suffix_05
        {
            get
            {
                return this.Suffix_5 = this.Suffix_5 ?? new ST { parent = this, index = 5 };
            }
        }

        public ST Prefix_06
        {
            get
            {
                return this.Prefix_6 = this.Prefix_6 ?? new ST { parent = this, index = 6 };
            }
        }

        public IS DegreeEGMD_07
        {
            get
            {
                // The IS children here can be read as integers through IS.Get, which returns false
                // when the text does not parse.
                return this.DegreeEGMD_7 = this.DegreeEGMD_7 ?? new IS { parent = this, index = 7 };
            }
        }

        public IS SourceTable_08
        {
            get
            {
                return this.SourceTable_8 = this.SourceTable_8 ?? new IS { parent = this, index = 8 };
            }
        }

        public IS AssigningAuthority_NamespaceID_09
        {
            get
            {
                return this.AssigningAuthority_NamespaceID_9 = this.AssigningAuthority_NamespaceID_9 ?? new IS { parent = this, index = 9 };
            }
        }

        public ST AssigningAuthority_UniversalID_10
        {
            get
            {
                // The two-digit suffixes line up with the index: this property ends in 10 and its
                // child gets index 10.
                return this.AssigningAuthority_UniversalID_10_ = this.AssigningAuthority_UniversalID_10_ ?? new ST { parent = this, index = 10 };
            }
        }

        public ID AssigningAuthority_UniversalIDType_11
        {
            get
            {
                return this.AssigningAuthority_UniversalIDType_11_ = this.AssigningAuthority_UniversalIDType_11_ ?? new ID { parent = this, index = 11 };
            }
        }

        #endregion
    }
}
