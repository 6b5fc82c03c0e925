using Alrora.Core;

namespace Alrora.Client
{
    /// <summary>
    /// The configuration differences of a channel's devices against the channel it is compared
    /// with (DeviceVm.Diffs, filled by the channel's comparison).
    /// </summary>
    public partial class ChannelDiffDialog : WindowBase
    {
        public ChannelDiffDialog(ChannelVm channelVm)
        {
            InitializeComponent();
            DataContext = channelVm;
        }
    }
}
