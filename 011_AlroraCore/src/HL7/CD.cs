/*
 * Models a six-component node that nests other composite nodes: WVI, WVS, CSU and CCP at indexes 1
 * to 4, then an NM and an NR. Each getter creates its child lazily and links it to this node with
 * its 1-based index. Reading a path such as ChannelSensitivityAndUnits_03.ChannelSensitivity_01
 * therefore builds both levels on the way down.
 */
namespace Alrora.Core.HL7
{
    public class CD : HL7Node
    {
        private WVI ChannelIdentifier_1;
        private WVS WaveformSource_2;
        private CSU ChannelSensitivityAndUnits_3;
        private CCP ChannelCalibrationParameters_4;
        private NM ChannelSamplingFrequency_5;
        private NR MinimumAndMaximumDataValues_6;

        #region Elements

        public WVI ChannelIdentifier_01
        {
            get
            {
                return this.ChannelIdentifier_1 = this.ChannelIdentifier_1 ?? new WVI { parent = this, index = 1 };
            }
        }

        public WVS WaveformSource_02
        {
            get
            {
                return this.WaveformSource_2 = this.WaveformSource_2 ?? new WVS { parent = this, index = 2 };
            }
        }

        public CSU ChannelSensitivityAndUnits_03
        {
            get
            {
                // The CSU made here becomes the parent of any components read from it, so parent
                // links run from the NM inside the CSU back up to this node.
                return this.ChannelSensitivityAndUnits_3 = this.ChannelSensitivityAndUnits_3 ?? new CSU { parent = this, index = 3 };
            }
        }

        public CCP ChannelCalibrationParameters_04
        {
            get
            {
                return this.ChannelCalibrationParameters_4 = this.ChannelCalibrationParameters_4 ?? new CCP { parent = this, index = 4 };
            }
        }

        public NM ChannelSamplingFrequency_05
        {
            get
            {
                return this.ChannelSamplingFrequency_5 = this.ChannelSamplingFrequency_5 ?? new NM { parent = this, index = 5 };
            }
        }

        public NR MinimumAndMaximumDataValues_06
        {
            get
            {
                return this.MinimumAndMaximumDataValues_6 = this.MinimumAndMaximumDataValues_6 ?? new NR { parent = this, index = 6 };
            }
        }

        #endregion
    }
}
