/*
 * Code-behind for the pending remote agent grid, creating its view model and forwarding row clicks
 * to the main window's edit command. The parameterless constructor only builds the XAML, so m_Vm
 * stays null and the row handler would fail; the view model constructor must be used.
 */
namespace Alrora.Integrator.ManagementUi {
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for PendingRemoteAgentTab.xaml
	/// </summary>
	public partial class PendingRemoteAgentTab: UserControl {
		private PendingRemoteAgentTabVm m_Vm;

		public PendingRemoteAgentTab() {
			InitializeComponent();
		}

		public PendingRemoteAgentTab(MainWindowVm mainWindowVm)
			: this() {
			// The same view model object serves as the binding context and as the handler's access
			// to the main window.
			DataContext = m_Vm = new PendingRemoteAgentTabVm(mainWindowVm);
		}

		/// <summary>
		/// Presumably wired to a row mouse event in XAML; clicks on non-row senders or rows without
		/// a RemoteAgentVm item are ignored.
		/// </summary>
		private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e) {
			var row = sender as DataGridRow;
			if (row == null) {
				return;
			}
			var remoteAgentVm = row.Item as RemoteAgentVm;
			if (remoteAgentVm == null) {
				return;
			}
			m_Vm.MainWindowVm.EditRemoteAgentCommand.Execute(remoteAgentVm);
		}

		private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			var grid = sender as DataGrid;
			if (grid == null || grid.SelectedItem == null) {
				return;
			}
			// Keeps a selection set in code, such as after provisioning, visible in the grid.
			grid.ScrollIntoView(grid.SelectedItem);
		}
	}
}
