/*
 * Code-behind for a channel operations dialog that can open on a server, a tab or a single
 * channel. Each constructor sets a ChannelOperationsVm as the data context and then selects grid
 * rows once the grid has loaded. Every selection change copies the grid's selection into the view
 * model's SelectedChannels. A static flag records whether a dialog is open, and the Delete key
 * runs the view model's delete command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ChannelOperationsDialog.xaml
    /// </summary>
    public partial class ChannelOperationsDialog
    {
        /// <summary>
        /// True from construction until the Closed event. The flag is shared, so with several
        /// dialogs open, closing any one sets it false.
        /// </summary>
        public static bool IsChannelOpDialogOpen { get; internal set; }

        public ChannelOperationsDialog()
        {
            InitializeComponent();
            IsChannelOpDialogOpen = true;
            // If setting the owner throws, the dialog still opens, just without an owner or
            // owner-centred placement.
            try
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
                //ignored
            }

            Closed += (o, e) =>
            {
                IsChannelOpDialogOpen = false;
            };
        }

        public ChannelOperationsDialog(ServerVm serverVm)
            : this()
        {
            DataContext = new ChannelOperationsVm(serverVm);
            // Deferred to background priority so the rows from the new data context exist before
            // SelectAll runs.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ChannelsGrid.SelectAll();
            }), DispatcherPriority.Background);
        }

        public ChannelOperationsDialog(TabVm tabVm)
            : this()
        {
            DataContext = new ChannelOperationsVm(tabVm);

            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ChannelsGrid.SelectAll();
            }), DispatcherPriority.Background);
        }

        public ChannelOperationsDialog(ChannelVm channelVm)
            : this()
        {
            // Shows all channels of the given channel's tab and selects only that one. If it is
            // not found in the grid, nothing is selected.
            DataContext = new ChannelOperationsVm(channelVm.Tab);

            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                //get the index of the passed in channel view model
                var index = ChannelsGrid.Items.IndexOf(channelVm);
                if (index < 0)
                {
                    return;
                }
                ChannelsGrid.SelectedIndex = index;

            }), DispatcherPriority.Background);
        }

        private void ChannelsGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dg = sender as DataGrid;
            // The selection is copied into a new list each time, so the view model never holds the
            // grid's live SelectedItems.
            if (dg == null) return;
            ((ChannelOperationsVm)DataContext).SelectedChannels =
                dg.SelectedItems.Cast<ChannelVm>().ToList();
        }

        private void SelectAllRowsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ChannelsGrid.SelectAll();
        }


        private void ChannelOperationsDialog_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete is handled in the preview phase, before the focused control sees it, and the
            // command runs only when CanExecute allows it.
            if (e.Key != Key.Delete)
                return;
            var vm = (ChannelOperationsVm)DataContext;
            if (vm.DeleteChannelsCommand.CanExecute(null))
            {
                vm.DeleteChannelsCommand.Execute(null);
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
