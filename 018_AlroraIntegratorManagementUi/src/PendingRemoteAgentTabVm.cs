/*
 * View model for the pending remote agents tab, offering commands to provision a new agent,
 * authorize one that awaits authorization, and delete a pending one. Each command handler is async
 * void and catches its own exceptions, showing them through DisplayErrorDialog, because nothing
 * awaits these calls. Handlers prompt the user first, then call the hub through the main window's
 * connection manager, and finally update the main window's shared agent collections, views and
 * selection.
 */
namespace Alrora.Integrator.ManagementUi {

	using System;
	using System.Windows;
	using System.Windows.Input;
	using Core;
	using Share;
	using Share.Logger;
	using Alrora.Integrator.Common;
	using Alrora.Integrator.Entity;
	using Alrora.Integrator.Common.ServiceInterface;
	using System.Linq;

	public class PendingRemoteAgentTabVm: ViewModelBase {

		/// <summary>
		/// Source of the hub list, agent collections, views and connection used by every command.
		/// </summary>
		private readonly MainWindowVm m_MainWindowVm;

		public PendingRemoteAgentTabVm(MainWindowVm mainWindowVm) {
			m_MainWindowVm = mainWindowVm;
		}

		#region Properties

		public MainWindowVm MainWindowVm {
			get {
				return m_MainWindowVm;
			}
		}

		private RemoteAgentVm m_SelectedPendingRemoteAgent;
		public RemoteAgentVm SelectedPendingRemoteAgent {
			get {
				return m_SelectedPendingRemoteAgent;
			}
			set {
				// Raises PropertyChanged only when the reference changes.
				if (m_SelectedPendingRemoteAgent != value) {
					m_SelectedPendingRemoteAgent = value;
					RaisePropertyChanged("SelectedPendingRemoteAgent");
				}
			}
		}

		#endregion Properties

		#region Commands

		private RelayCommand m_ProvisionRemoteAgentCommand;
		public ICommand ProvisionRemoteAgentCommand {
			get {
				// Command created lazily on first access and reused; it is always executable.
				return m_ProvisionRemoteAgentCommand ??
					(m_ProvisionRemoteAgentCommand = new RelayCommand(p => {
						ProvisionInstall(); },
						p => {
							return true; }));
			}
		}

		private async void ProvisionInstall() {
			try {
				// Uses the first hub that is not the "all hubs" entry; with none, the error dialog
				// shows "No hubs found!".
				var hub = m_MainWindowVm.Hubs.FirstOrDefault(h=>!h.IsAllHub);
				if (hub == null) {
					throw new Exception("No hubs found!");
				}

				var userIdentity = string.Format(@"{0}\{1}", Environment.UserDomainName, Environment.UserName);

				// Fresh keys for agent and installation; the agent starts unauthorized, so it
				// belongs in the pending list.
				var RemoteAgent = new RemoteAgent() { RemoteAgentKey = Guid.NewGuid(), InstallationKey = Guid.NewGuid(), HubKey = hub.HubKey, SiteName="New Site", IsAuthorized= false,CreatedByUser=userIdentity, CreatedDateTime = DateTime.UtcNow};

				var dv = new RemoteAgentVm(RemoteAgent, hub, m_MainWindowVm);

				// The dialog edits the same RemoteAgent object, so the user's changes are what
				// gets provisioned.
				var dialog = new RemoteAgentDialog(m_MainWindowVm, dv, true) { Owner = Application.Current.MainWindow };
				var result = dialog.ShowDialog();

				// ShowDialog returns a nullable bool; cancel or close gives false or null and
				// nothing is sent.
				if (result==true) {
					await m_MainWindowVm.ConnectionManager.Hub.ProvisionRemoteAgentAsync(new ProvisionRemoteAgentRequest(RemoteAgent));
					m_MainWindowVm.ExportAuthFile(RemoteAgent);
					// Selected by key in the main window's collection; null if the agent has not
					// yet been added there.
					SelectedPendingRemoteAgent = m_MainWindowVm.RemoteAgents.FirstOrDefault(r => r.RemoteAgent.RemoteAgentKey == RemoteAgent.RemoteAgentKey);
				}
			}
			catch (Exception ex) {
				DisplayErrorDialog(ex); 
			}
		}

		private RelayCommand m_AuthorizeRemoteAgentCommand;
		public ICommand AuthorizeRemoteAgentCommand {
			get {
				return m_AuthorizeRemoteAgentCommand ??
				(m_AuthorizeRemoteAgentCommand = new RelayCommand(Authorize,CanAuthorizeRemoteAgent));
			}
		}

		private bool CanAuthorizeRemoteAgent(object p) {
			var remoteAgentVm = p as RemoteAgentVm;
			if (remoteAgentVm == null) {
				return false;
			}
			// Only agents in the Awaiting_Authorization state can be authorized; any other
			// parameter disables the command.
			return remoteAgentVm.RemoteAgentState == RemoteAgentStates.Awaiting_Authorization;
		}

		async void Authorize(object p) {
			var remoteAgentVm = p as RemoteAgentVm;
			if (remoteAgentVm == null) {
				return;
			}
			try {
				var result = MessageDialog.ShowFormat("Authorize?", false, MessageDialogStyle.YesNo, "Authorize '{0}'?", remoteAgentVm.RemoteAgent.SiteName);
				if (result == true) {
					// The hub's response decides IsAuthorized instead of setting it locally.
					var response = await m_MainWindowVm.ConnectionManager.Hub.UpdateRemoteAgentAuthorizationAsync(new UpdateRemoteAgentAuthorizationRequest(remoteAgentVm.RemoteAgent.RemoteAgentKey, AuthorizationRequestType.Authorize));
					remoteAgentVm.RemoteAgent.IsAuthorized = response.IsAuthorized;
				

					// The three views are refreshed so the agent moves from the pending list to
					// the authorized lists.
					m_MainWindowVm.PendingRemoteAgentsView.Refresh();
					m_MainWindowVm.RemoteAgentsView.Refresh();
					m_MainWindowVm.AuthRemoteAgentsTab.AuthRemoteAgentsView.Refresh();
					// Switches to the first tab and selects the newly authorized agent there.
					m_MainWindowVm.SelectedTab = m_MainWindowVm.Tabs.FirstOrDefault();
					m_MainWindowVm.AuthRemoteAgentsTab.SelectedRemoteAgent = remoteAgentVm;
				}
			}
			catch (Exception ex) {
				DisplayErrorDialog(ex); 
			}
		}

		private RelayCommand m_DeletePendingRemoteAgentCommand;
		public ICommand DeletePendingRemoteAgentCommand {
			get {
				return m_DeletePendingRemoteAgentCommand ??
				(m_DeletePendingRemoteAgentCommand = new RelayCommand(p => {
					// A non-RemoteAgentVm parameter becomes null and DeletePendingInstall does
					// nothing.
					DeletePendingInstall(p as RemoteAgentVm);
					}, p => {
						return true;
					}));
			}
		}

		private async void DeletePendingInstall(RemoteAgentVm pendingRemoteAgentVm) {
			try {
				if (pendingRemoteAgentVm != null) {
					var result = MessageDialog.ShowFormat("Delete Pending?", false, MessageDialogStyle.YesNo, "Remove pending Remote Integrator '{0}'?", pendingRemoteAgentVm.RemoteAgent.SiteName);
					if (result == true) {
						// Marked deleted locally before the update is sent; if the call fails the
						// flag stays set but the agent remains in the collection.
						pendingRemoteAgentVm.RemoteAgent.IsDeleted = true;
						await m_MainWindowVm.ConnectionManager.Hub.UpdateRemoteAgentAsync(new UpdateRemoteAgentInstallationRequest(pendingRemoteAgentVm.RemoteAgent));
						// Removed from the shared collection only after the hub accepts the
						// update.
						m_MainWindowVm.RemoteAgents.Remove(pendingRemoteAgentVm);
					}
				}
			}
			catch (Exception ex) {
				DisplayErrorDialog(ex);
			}
		}

		#endregion Commands

	}
}
