/*
 * Code-behind for a device tile: pressing the left button on it selects its device within its
 * channel and makes that channel the main window's selected channel, and a double press also opens
 * the device configuration window.
 */
#region Using

using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace Alrora.Integrator.ManagementUi
{
    public partial class DeviceControl : UserControl
    {
        public DeviceControl()
        {
            InitializeComponent();
        }

        private void DeviceControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeviceVm deviceVm = DataContext as DeviceVm;
            if (deviceVm == null) { return; }

            // Check if we need to show config window
            deviceVm.Channel.SelectedDevice = deviceVm;
            deviceVm.Channel.RemoteAgentVm.MainWindowVm.SelectedChannel = deviceVm.Channel;
            // ClickCount is 2 or more on a double press, and the selection above has already been
            // set when ShowDeviceConfigWindow is called.
            if (e.ClickCount >= 2)
            {
              deviceVm.Channel.RemoteAgentVm.MainWindowVm.ShowDeviceConfigWindow();
            }
        }
    }
}
