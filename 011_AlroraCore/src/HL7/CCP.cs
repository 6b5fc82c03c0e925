/*
 * Models a node of three NM numeric components at indexes 1 to 3. Each getter makes its NM on
 * first read with this node as parent, stores it, and returns that stored instance afterwards.
 */
namespace Alrora.Core.HL7
{
    public class CCP : HL7Node
    {
        private NM ChannelCalibrationSensitivityCorrectionFactor_1;
        private NM ChannelCalibrationBaseline_2;
        private NM ChannelCalibrationTimeSkew_3;

        #region Elements

        public NM ChannelCalibrationSensitivityCorrectionFactor_01
        {
            get
            {
                // Reading this property is enough to create the child, so even a read-only check
                // leaves a node with index 1 in place.
                return this.ChannelCalibrationSensitivityCorrectionFactor_1 = this.ChannelCalibrationSensitivityCorrectionFactor_1 ?? new NM { parent = this, index = 1 };
            }
        }

        public NM ChannelCalibrationBaseline_02
        {
            get
            {
                return this.ChannelCalibrationBaseline_2 = this.ChannelCalibrationBaseline_2 ?? new NM { parent = this, index = 2 };
            }
        }

        public NM ChannelCalibrationTimeSkew_03
        {
            get
            {
                return this.ChannelCalibrationTimeSkew_3 = this.ChannelCalibrationTimeSkew_3 ?? new NM { parent = this, index = 3 };
            }
        }

        #endregion
    }
}
