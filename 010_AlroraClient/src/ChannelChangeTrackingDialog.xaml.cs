/*
 * Shows change history for one channel: the constructor builds a ChangeHistoryUiVm from the
 * channel's tab, group and server, with that group and channel preselected, and the
 * ChangeHistoryUi control is created on first access with that view model as its DataContext.
 */
namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ChannelChangeTrackingDialog.xaml
    /// </summary>
    public partial class ChannelChangeTrackingDialog 
    {
        private readonly ChangeHistoryUiVm m_Vm;
        private ChangeHistoryUi m_ChangeHistoryUi;

        public ChannelChangeTrackingDialog(ChannelVm channelVm)
        {
            InitializeComponent();
            m_Vm = new ChangeHistoryUiVm(channelVm.Tab.Group.Server.MainWindowVm, channelVm.Tab.Group, channelVm) {SelectedGroup = channelVm.Tab.Group, SelectedChannel = channelVm};
            DataContext = this;
        }

        public ChangeHistoryUi ChangeHistoryUi
        {
            get
            {
                return m_ChangeHistoryUi ?? (m_ChangeHistoryUi = new ChangeHistoryUi {DataContext = m_Vm});
            }
        }
    }
}
