/*
 * Handles clicks on a device row. Any press inside the control selects the device in its channel
 * and makes that channel the selected one in the current tab or the group's search tab. When that
 * channel changes, the tab is flagged that a device click caused it. A right press also opens the
 * context menu, and a double left click on the name runs the rename command.
 */
namespace Alrora.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Alrora.Core;

    /// <summary>
    /// Interaction logic for DeviceControl.xaml
    /// </summary>
    public partial class DeviceControl
    {
        private DeviceVm m_Vm;

        public DeviceControl()
        {
            InitializeComponent();
            DataContextChanged += (o, e) =>
                {
                    m_Vm = DataContext as DeviceVm;
                };
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsMouseOver)
                return;
            
            //Select this control for right clicking
            m_Vm.Channel.SelectedDevice = m_Vm;

            var tabVm = m_Vm.Channel.Tab.Group.Server.SelectedGroup.SelectedTab.IsSearchTab
                            ? m_Vm.Channel.Tab.Group.Server.SelectedGroup.SearchTab
                            : m_Vm.Channel.Tab;
            // The channel and the flag are set only when the channel actually changes, so a click
            // inside the selected channel sets no flag.
            if (tabVm.SelectedChannel != m_Vm.Channel)
            {
                tabVm.SelectionChangedByDeviceClick = true;
                tabVm.SelectedChannel = m_Vm.Channel;
            }

            // Non-right presses stop here and leave the event unhandled.
            if (e.RightButton != MouseButtonState.Pressed)
                return;

            this.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        private void DeviceName_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                m_Vm.EditDeviceNameCommand.Execute(null);
            }
        }
    }
    
}
