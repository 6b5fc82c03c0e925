/*
 * Runs an import dialog for a device configuration whose state lives in an ImportDialogVm, which
 * is shared as DataContext with a companion preview window. Clicking a device list selects that
 * list's channel, deselects the others and opens the preview. The preview stays docked to the
 * dialog's right edge as the dialog moves or changes width. Clicking a device clears the import
 * mark on the listed devices, then marks the clicked one only when its plugin key matches the
 * importing device's. Closing the dialog closes the preview and reports the DialogResult to the
 * view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ImportDeviceConfigDialog.xaml
    /// </summary>
    public partial class ImportDeviceConfigDialog
    {
        readonly ImportDialogVm m_Vm;
        DeviceConfigurationPreview m_PreviewWindow;

        public ImportDeviceConfigDialog()
        {
            InitializeComponent();
            // Only width changes move the preview, because its Left is derived from this dialog's
            // ActualWidth; height changes leave the docked position unchanged.
            SizeChanged += (o, e) =>
            {
                if(e.WidthChanged) SetPreviewWindowLocation();
            };

            // The preview is closed first so it does not outlive the dialog, then the final
            // DialogResult is handed to the view model.
            Closed += (o, e) =>
            {
                if (m_PreviewWindow != null)
                    m_PreviewWindow.Close();

                m_Vm.Closing(DialogResult);
            };
            LocationChanged += (o, e) =>
            {
                if (m_PreviewWindow != null)
                    SetPreviewWindowLocation();
            };

            WPFHelpers.CapWindowAutoSizeHeight(this);
        }

        public ImportDeviceConfigDialog(string filename, ServerVm serverVm) : this()
        {
            // DataContext and m_Vm are the same object, so the preview window, which reuses this
            // DataContext, sees the same SelectedChannel.
            DataContext = m_Vm = new ImportDialogVm(filename, serverVm, ImportType.Device, ImportTargetTypes.Tab);
            SetTreeviewState();
        }

        public ImportDeviceConfigDialog(ServerVm serverVm) : this()
        {
            ((System.ComponentModel.ICollectionView)serverVm.GroupsWithChannelsView).Refresh();
            DataContext = m_Vm = new ImportDialogVm(serverVm, ImportType.Device, ImportTargetTypes.Tab);
            SetTreeviewState();
        }

        /// <summary>
        /// Sets IsChecked on every server group, so the tree opens with all groups checked.
        /// </summary>
        void SetTreeviewState()
        {
            foreach (var group in m_Vm.Server.Groups)
                group.IsChecked = true;
        }

        public bool ParseSuccess
        {
            get { return m_Vm.ParseSuccess; }
        }

        private void DeviceList_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox == null) return;

            // Each list box's DataContext is its channel; every other channel is deselected so
            // only that one stays selected. If the DataContext is not a ChannelVm, all channels
            // are deselected and SelectedChannel becomes null.
            var selectedChannel = listbox.DataContext as ChannelVm;
            foreach (var channelVm in m_Vm.GetChannels().Where(c => c != selectedChannel))
            {
                channelVm.IsSelected = false;
            }

            m_Vm.SelectedChannel = listbox.DataContext as ChannelVm;

            // The preview is built once and reused; its Closed handler clears the field so the
            // next click builds a new one. Height is copied only at creation, and the preview's
            // Owner is this dialog's owner.
            if(m_PreviewWindow == null)
            {
                m_PreviewWindow = new DeviceConfigurationPreview { DataContext = DataContext, Width = 700, Owner = Owner, Height = Height, MinHeight = 400};
                SetPreviewWindowLocation();

                m_PreviewWindow.Closed += (o2, e2) => { m_PreviewWindow = null; };
            }

            m_PreviewWindow.Show();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Places the preview flush against the right edge: with Left 100 and ActualWidth 500, the
        /// preview gets Left 600 and the same Top.
        /// </summary>
        void SetPreviewWindowLocation()
        {
            if (m_PreviewWindow != null)
            {
                m_PreviewWindow.Left = Left + ActualWidth;
                m_PreviewWindow.Top = Top;
            }
        }

        private void Device_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            var dc = sender as DeviceControl;
            if (dc == null || dc.DataContext == null) return;
            var selectedDevice = dc.DataContext as DeviceVm;
            if (selectedDevice == null) return;

            // reset all
            foreach (var channelVm in m_Vm.Server.MainWindowVm.Channels.Where(c => !c.ChannelEntity.IsSystemEntity && !c.ChannelEntity.IsSummaryChannel))
            {
                channelVm.Devices.ForEach(d => d.IsSelectedForImport = false);
            }

            foreach (var channelVm in m_Vm.GetChannels())
            {
                channelVm.Devices.ForEach(d => d.IsSelectedForImport = false);
            }

            // A device with a different plugin key leaves everything cleared.
            if (selectedDevice.DeviceEntity.Plugin.PluginKey == m_Vm.Server.ImportingDevice.DeviceEntity.Plugin.PluginKey)
                selectedDevice.IsSelectedForImport = true;
        }

        /// <summary>
        /// Passes the mouse wheel from a device list on to the TreeView's scroll viewer, so the TreeView scrolls.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Mouse Wheel Event Args.</param>
        private void UIElement_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The original event is marked handled so the list box does not consume the wheel. A
            // copy with the same delta is raised on the tree's ScrollViewer; if none is found, the
            // wheel is dropped.
            e.Handled = true;
            var eArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };

            var scrollViewer = WPFHelpers.FindVisualChild<ScrollViewer>(ChannelsTree);
            if (scrollViewer != null)
                scrollViewer.RaiseEvent(eArg);
        }
    }


}
