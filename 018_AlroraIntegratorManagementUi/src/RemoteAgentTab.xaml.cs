/*
 * Code-behind for the remote agent tab: it creates its view model from the main window's view
 * model, keeps the selected grid row scrolled into view, and opens the endpoint update menu under
 * its button.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Alrora.Integrator.ManagementUi
{
    public partial class RemoteAgentTab : UserControl
    {
        private RemoteAgentTabVm m_Vm;

        public RemoteAgentTab()
        {
            InitializeComponent();
        }

        public RemoteAgentTab(MainWindowVm mainWindowVm): this()
        {
            DataContext = m_Vm = new RemoteAgentTabVm(mainWindowVm);
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            if (grid == null || grid.SelectedItem == null) { return; }

            grid.ScrollIntoView(grid.SelectedItem);
        }

        private void UpdateEndpoint_Click(object sender, RoutedEventArgs e)
        {
            // A context menu is not in the tab's visual tree and gets no DataContext from it, so
            // its target, placement and data context are set here before it opens.
            UpdateEndpointButton.ContextMenu.PlacementTarget = UpdateEndpointButton;
            UpdateEndpointButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            UpdateEndpointButton.ContextMenu.DataContext = m_Vm;
            UpdateEndpointButton.ContextMenu.IsOpen = true;
        }
    }
}
