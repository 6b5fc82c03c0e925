/*
 * Code-behind for a change-history view that passes user actions to a ChangeHistoryUiVm, cached
 * from DataContext. Each time the view is shown, it syncs the selected group with the current
 * server and reloads change trackers. Tree and grid selections are copied into the view model.
 * Double-clicks either add a comment and send it to the server, or select the tracking's channel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using System;
using System.Linq;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ChangeHistoryUi.xaml
    /// </summary>
    public partial class ChangeHistoryUi
    {
        /// <summary>
        /// Set only by the DataContextChanged handler, so handlers reading it need a
        /// ChangeHistoryUiVm DataContext first.
        /// </summary>
        private ChangeHistoryUiVm m_Vm;
        private Grid m_Toolbar;

        public ChangeHistoryUi()
        {
            InitializeComponent();
            DataContextChanged += (o, e) => m_Vm = DataContext as ChangeHistoryUiVm;
            IsVisibleChanged += (o, e) =>
            {
                if (!IsVisible) return;

                // The group is reset if none is chosen or if it belongs to a server other than the
                // one now selected.
                if ((m_Vm.SelectedGroup == null) || (m_Vm.SelectedGroup.Server != m_Vm.MainWindowVm.SelectedServer))
                {
                    m_Vm.SelectedGroup = m_Vm.MainWindowVm.SelectedServer.SelectedGroup;
                }

                m_Vm.QueryChangeTrackers(true, true, false);
            };
        }

        public Grid Toolbar
        {
            get
            {
                if (m_Toolbar == null)
                {
                    // If the resource is missing, a new empty Grid is returned on each call and
                    // nothing is cached.
                    m_Toolbar = Resources["ToolbarPanel"] as Grid;
                    if (m_Toolbar == null) return new Grid();
                    m_Toolbar.DataContext = DataContext;
                }

                return m_Toolbar;
            }
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ChangeHistoryUiVm vm = (ChangeHistoryUiVm)DataContext;
            TreeView tv = sender as TreeView;
            // Changes in a hidden tree are ignored, and TreeView_OnIsVisibleChanged pushes the
            // current selection once the tree is shown; non-detail items give null.
            if ((tv == null) || (!tv.IsVisible)) return;

            ChangeTrackingDetail ctd = tv.SelectedItem as ChangeTrackingDetail;
            vm.SelectedChangeTrackingDetail = ctd;
        }

        private void TreeView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeHistoryUiVm vm = (ChangeHistoryUiVm)DataContext;
            TreeView tv = sender as TreeView;
            if (tv == null) return;
            if (!(bool)e.NewValue) return;
            vm.SelectedChangeTrackingDetail = tv.SelectedItem as ChangeTrackingDetail;
        }

        private async void Comment_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2) return;

            ChangeHistoryUiVm vm = (ChangeHistoryUiVm)DataContext;

            try
            {
                AddCommentDialog ignoreDialog = new AddCommentDialog {Owner = vm.MainWindowVm.MainWindow};
                if (ignoreDialog.ShowDialog() != true) return;

                // The new line is prefixed with the Windows user name and goes on top. The local
                // comments change before the server call, which sends only the id and comments.
                string newComment =
                    $"{Environment.UserName}: {ignoreDialog.Text.Trim()}\n{vm.SelectedChangeTracking.ChangeTracking.Comments}";

                vm.SelectedChangeTracking.ChangeTracking.Comments = newComment;

                ChangeTracking ct = new ChangeTracking()
                {
                    ChangeTrackingId = vm.SelectedChangeTracking.ChangeTracking.ChangeTrackingId,
                    Comments = newComment
                };

                await vm.MainWindowVm.SelectedServer.Proxy.UpdateChangeTrackingAsync(ct);
            }
            catch (Exception el)
            {
                DisplayErrorDialog(el);
            }
        }

        private void Datagrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null) return;
            // With several rows selected, they are sorted by ConfigurationVersion: versions 3, 7
            // and 5 make 7 the selected tracking and 3 its comparison.
            if (dg.SelectedItems.Count <= 1) return;

            var v = dg.SelectedItems.Cast<ChangeTrackingContainer>().OrderBy(c => c.ChangeTracking.ConfigurationVersion);

            m_Vm.SelectedChangeTracking = v.Last();
            m_Vm.CompareToChangeTracking = v.First();
        }

        private void ChannelName_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2) return;
            if (m_Vm.SelectedChangeTracking == null) return;

            // Gives null if no channel in the selected group has the tracking's ChannelKey.
            m_Vm.SelectedChannel =
                m_Vm.SelectedGroup.Channels.FirstOrDefault(
                    c => c.ChannelKey == m_Vm.SelectedChangeTracking.ChangeTracking.ChannelKey);
        }
    }
}
