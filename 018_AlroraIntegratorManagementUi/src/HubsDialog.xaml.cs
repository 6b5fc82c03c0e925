/*
 * Lets the user edit the main window's hub list and then save or discard those edits. The
 * constructor selects the hub whose internal URI matches the current connection's hub URI,
 * ignoring case, or else the first hub that is not the all-hub, and binds the window to itself.
 * Selecting a hub starts an edit on it. Save sends every dirty hub to the connection manager.
 * Cancel rolls back every dirty hub.
 */
using System;
using System.Windows;
using System.Linq;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// Interaction logic for Hubs.xaml
	/// </summary>
	public partial class HubsDialog : WindowBase
	{
		#region private readonly fields
		private readonly MainWindowVm m_MainWindowVm;
		#endregion


		public HubsDialog()
		{
			InitializeComponent();
		}

		public HubsDialog(MainWindowVm mainWindowVm) : this()
		{
			m_MainWindowVm = mainWindowVm;

			// If no hub matches and every hub is the all-hub, or the list is empty, the selection
			// stays null.
			var currentHub = mainWindowVm.Hubs.FirstOrDefault(h => string.Compare(h.InternalUri, mainWindowVm.HubConnection.HubUri, StringComparison.InvariantCultureIgnoreCase) == 0) ?? mainWindowVm.Hubs.FirstOrDefault(h => !h.IsAllHub);
			SelectedHub = currentHub;
			DataContext = this;
		}

		#region public properties
		public MainWindowVm MainWindowVm { get { return m_MainWindowVm; } }

		#region public SelectedHub
		private Hub m_SelectedHub;

		public Hub SelectedHub
		{
			get { return m_SelectedHub; }
			set
			{
				if (m_SelectedHub != value)
				{
					m_SelectedHub = value;
					RaisePropertyChanged("SelectedHub");
					// Hubs that already report a snapshot are skipped, so switching back to a hub
					// does not start a second edit over its pending changes.
					if (m_SelectedHub != null && !m_SelectedHub.HasSnapshot)
						m_SelectedHub.BeginEdit();
				}
			}
		}
		#endregion
		#endregion

		#region private form/dialog events
		// Save Button saves every edited hub
		private async void Save_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				foreach (Hub hub in m_MainWindowVm.Hubs.Where(h=>h.IsDirty))
				{
					SaveHubResponse response = await m_MainWindowVm.ConnectionManager.Hub.SaveHubAsync(new SaveHubRequest(hub));
					// Each edit ends only after its own save returns. If a save throws, hubs not
					// yet saved stay dirty and the dialog stays open.
					hub.EndEdit();
				}
				DialogResult = true;
				Close();
			}
			catch(Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			m_MainWindowVm.Hubs.Where(h => h.IsDirty).ForEach(h => h.CancelEdit());
			DialogResult = false;
			Close();
		}

		#endregion
	}
}
