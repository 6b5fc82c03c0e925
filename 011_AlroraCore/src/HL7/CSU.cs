/*
 * Models a seven-component node. An NM comes at index 1, then a unit described by an ST
 * identifier, an ST description and an ID coding system, then the same three types again at
 * indexes 5 to 7 as an alternate. Each getter creates its child on first read, sets parent to this
 * node and index to its position, and reuses the child afterwards.
 */
namespace Alrora.Core.HL7
{
    public class CSU : HL7Node
    {
        private NM ChannelSensitivity_1;
        private ST UnitOfMeasureIdentifier_2;
        private ST UnitOfMeasureDescription_3;
        private ID UnitOfMeasureCodingSystem_4;
        private ST AlternateUnitOfMeasureIdentifier_5;
        private ST AlternateUnitOfMeasureDescription_6;
        private ID AlternateUnitOfMeasureCodingSystem_7;

        #region Elements

        public NM ChannelSensitivity_01
        {
            get
            {
                // This is the only numeric component. Its NM can be written with Set(decimal) and
                // read back with Get, which returns false instead of throwing when the text does
                // not parse.
                return this.ChannelSensitivity_1 = this.ChannelSensitivity_1 ?? new NM { parent = this, index = 1 };
            }
        }

        public ST UnitOfMeasureIdentifier_02
        {
            get
            {
                return this.UnitOfMeasureIdentifier_2 = this.UnitOfMeasureIdentifier_2 ?? new ST { parent = this, index = 2 };
            }
        }

        public ST UnitOfMeasureDescription_03
        {
            get
            {
                return this.UnitOfMeasureDescription_3 = this.UnitOfMeasureDescription_3 ?? new ST { parent = this, index = 3 };
            }
        }

        public ID UnitOfMeasureCodingSystem_04
        {
            get
            {
                return this.UnitOfMeasureCodingSystem_4 = this.UnitOfMeasureCodingSystem_4 ?? new ID { parent = this, index = 4 };
            }
        }

        public ST AlternateUnitOfMeasureIdentifier_05
        {
            get
            {
                // Indexes 5 to 7 repeat the ST, ST, ID order of indexes 2 to 4.
                return this.AlternateUnitOfMeasureIdentifier_5 = this.AlternateUnitOfMeasureIdentifier_5 ?? new ST { parent = this, index = 5 };
            }
        }

        public ST AlternateUnitOfMeasureDescription_06
        {
            get
            {
                return this.AlternateUnitOfMeasureDescription_6 = this.AlternateUnitOfMeasureDescription_6 ?? new ST { parent = this, index = 6 };
            }
        }

        public ID AlternateUnitOfMeasureCodingSystem_07
        {
            get
            {
                return this.AlternateUnitOfMeasureCodingSystem_7 = this.AlternateUnitOfMeasureCodingSystem_7 ?? new ID { parent = this, index = 7 };
            }
        }

        #endregion
    }
}
