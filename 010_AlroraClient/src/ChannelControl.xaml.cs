/*
 * Handles mouse input on a channel bar. A right press makes the channel the tab's selected channel
 * for the context menu. A left press outside the button panels, the warning pane and, on a search
 * tab, the name border records a start point. The matching release then selects the channel in the
 * group's search tab or in its own tab. It also opens a flag image's context menu below the image
 * and forwards wheel events.
 */
namespace Alrora.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;
    using Alrora.Core;

    /// <summary>
    /// Interaction logic for ChannelControl.xaml
    /// </summary>
    public partial class ChannelControl
    {
        /// <summary>
        /// Follows DataContext and is null whenever DataContext is not a ChannelVm.
        /// </summary>
        private ChannelVm m_Vm;

        private Point m_StartPoint;

        public ChannelControl()
        {
            InitializeComponent();
            DataContextChanged += (o, e) =>
            {
                m_Vm = DataContext as ChannelVm;
            };
        }

        private void ChannelBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // (0,0) acts as the no-press marker that MouseUp checks, so a press that returns early
            // never selects on release.
            m_StartPoint = new Point(0, 0);
            if (e.RightButton == MouseButtonState.Pressed)
            {
                //Select this control for right clicking
                m_Vm.Tab.SelectedChannel = m_Vm;
            }
            if (ChannelNameBorder.IsMouseOver && m_Vm.Tab.Group.Server.SelectedGroup.SelectedTab.IsSearchTab)
            {
                //This is the SearchChannelName control
                return;
            }
            if (ButtonPanel.IsMouseOver || RightButtonPanel.IsMouseOver || WarningPane.IsMouseOver)
            {
                return;
            }

            m_StartPoint = e.ChangedButton == MouseButton.Left ? e.GetPosition(null) : new Point(0, 0);
            e.Handled = true;
        }

        private void ChannelBar_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
                return;
            
            // Skipped when the last press was not a left press on the bar itself, or when it
            // landed exactly at window point (0,0).
            if (m_StartPoint.X == 0 && m_StartPoint.Y == 0)
                return;

            // On a search tab the selection goes to the group's search tab instead of the
            // channel's own tab.
            var tabVm = m_Vm.Tab.Group.Server.SelectedGroup.SelectedTab.IsSearchTab
                            ? m_Vm.Tab.Group.Server.SelectedGroup.SearchTab
                            : m_Vm.Tab;

            tabVm.SelectedChannel = m_Vm;

            e.Handled = true;
        }

        private void ShowFlags(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;

            if (image == null)
                return;

            image.ContextMenu.PlacementTarget = image;
            image.ContextMenu.Placement = PlacementMode.Bottom;
            image.ContextMenu.IsOpen = true;

            e.Handled = true;
        }

        private void DeviceList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Hands the wheel event to the helper together with this control.
            WPFHelpers.PropogateMouseWheel(sender, e, this);
        }
    }
}
