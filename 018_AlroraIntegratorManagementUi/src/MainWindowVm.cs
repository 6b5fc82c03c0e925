/*
 * Runs the management window for a hub and its remote integrators. The constructor settles the hub
 * address and builds the authorized and pending tabs over one shared RemoteAgents list. It then
 * starts LoadAsync, which connects and downloads hubs, agent state, routes and Alrora channels.
 * After that first load, RefreshStatus polls the hub for agent changes on a timer that reschedules
 * itself, then re-filters the collection views. UI-bound commands edit, deauthorize and export
 * keyfiles for agents, import .eldetor channel packages from a file or the clipboard, and open the
 * hub, alert, device and error dialogs.
 */
namespace Alrora.Integrator.ManagementUi
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.ServiceModel;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using Alrora.Core;
	using Alrora.Integrator.Common;
	using Alrora.Integrator.Common.ServiceInterface;
	using Alrora.Integrator.Configuration;
	using Alrora.Integrator.Entity;
	using Alrora.Share;
	using SaveChannelRequest = Alrora.Integrator.Common.SaveChannelRequest;
	using GetChannelsRequest = Alrora.Integrator.Common.GetChannelsRequest;
	using Ionic.Zip;
	using Microsoft.Win32;
	using LogManager = Alrora.Share.Logger.LogManager;
	using MessageBox = System.Windows.MessageBox;
	using MessageBoxImage = System.Windows.MessageBoxImage;
	using MessageBoxResult = System.Windows.MessageBoxResult;

	public class MainWindowVm : ViewModelBase
	{
		/// <summary>
		/// Delay before the next poll; RefreshStatus uses it as a one-shot due time, not as a
		/// period, so polls never overlap.
		/// </summary>
		private const int StatusRefreshInterval = 5; // Seconds
		private static readonly Alrora.Core.ILogger m_Logger = LogManager.GetLogger("MainWindowVm");
		private readonly ConnectionManager m_ConnectionManager;
		private readonly List<TabVm> m_Tabs; // Specifies the tab control tabs
		private readonly Timer m_RemoteAgentRecordTimer;
		private readonly HubConnection m_HubConnection;
		/// <summary>
		/// Version returned by the last operational-status response; it is sent back on each poll,
		/// while LoadAsync sends -1 for its full download.
		/// </summary>
		private long m_RemoteAgentTableVersion;
		private int m_AlertsToday;
		private string m_LoadingText;
		private bool m_WaitOnSecurityCredentials;
		private bool m_TargetConnectionNotFound;
		private RelayCommand m_SubmitCredentialsCommand;
		private TabVm m_SelectedTab;
		/// <summary>
		/// Plugin class names that block an import in AddChannel; they are matched
		/// case-insensitively against each device's PluginClassName.
		/// </summary>
		private List<string> m_UnsupportedDevices = new List<string>
			{
				"Alrora.SystemDevice.QueueDevice.QueueDevice",
				"Alrora.SystemDevice.HL7BranchDevice.HL7BranchDevice"
			};

		private ICollectionView m_TabsView;
		private SafeObservable<FrameworkElement> m_ProgressBars;
		private Hub m_AllHub;
		private SafeObservable<Hub> m_Hubs;
		private ICollectionView m_HubsView;
		private ICollectionView m_HubsViewWithoutAll;
		private Hub m_SelectedHub;
		private Hub m_SelectedPendingHub;
		private string m_FilterRemoteAgentKey;
		private string m_FilterPendingSiteName;
		private string m_FilterPendingSource;
		private string m_FilterPendingThumbprint;
		private string m_FilterSiteName;
		private string m_FilterSource;
		private string m_FilterAuthBy;
		private string m_FilterKeywords;
		private string m_FilterVersion;
		private readonly RemoteAgentVm m_AllRemoteAgent;
		private SafeObservable<RemoteAgentVm> m_RemoteAgents;
		private ICollectionView m_PendingRemoteAgentsView;
		private ICollectionView m_RemoteAgentsView;
		private ICollectionView m_RemoteAgentsWithAllView;
		private RelayCommand m_EditRemoteAgentCommand;
		private RelayCommand m_DeleteRemoteAgentCommand;
		private RelayCommand m_RefreshRemoteAgentsCommand;
		private RelayCommand m_PasteChannelCommand;
		private RelayCommand m_ExportAuthFileCommand;
		private RelayCommand m_RefreshCommand;
		private RelayCommand m_EditHubsCommand;
		private SafeObservable<RemoteAgentChannelWrapper> m_AlroraChannels;
		private SafeTracker<Route> m_Routes;
		private SafeTracker<RemoteAgent> m_SourceSystems;
		private SafeTracker<RemoteAgent> m_TargetSystems;
		private RelayCommand m_ShowAlertsDialogCommand;
		private bool m_IsLoading;
		private ChannelVm m_SelectedChannel;
		private DeviceConfigDialog m_DeviceConfigDialog;
		private RelayCommand m_OpenLogFolderCommand;
		private int m_InfoCount;
		private int m_WarnCount;
		private int m_ErrorCount;
		private int m_FatalCount;
		private int m_ErrorFatalCount;

		public MainWindowVm(MainWindow mainWindow)
		{
			// Stays true until LoadAsync finishes with a live connection, so a failed first
			// connection leaves the loading state showing.
			IsLoading = true;

			m_HubConnection = ClientSettings.GetHub();
			// Blank parts of a stored connection are defaulted one by one. For example, a stored
			// address with an empty port becomes that address on port 8081.
			if (m_HubConnection != null)
			{
				if (String.IsNullOrWhiteSpace(m_HubConnection.HubAddress))
					m_HubConnection.HubAddress = "localhost";
				if (String.IsNullOrWhiteSpace(m_HubConnection.HubPort))
					m_HubConnection.HubPort = (8081).ToString(CultureInfo.InvariantCulture);
			}
			// No stored connection at all falls back to localhost on port 8081.
			if (m_HubConnection == null || String.IsNullOrEmpty(m_HubConnection.HubPort))
			{
				m_HubConnection = new HubConnection
					{
						HubAddress = "localhost",
						HubPort = (8081).ToString(CultureInfo.InvariantCulture)
					};
			}

			// Marks the view model as closing before the connection is closed; errors are
			// swallowed so they can't interrupt window shutdown.
			mainWindow.Closing += (o, e) =>
				{
					try
					{
						IsAppClosing = true;
						ConnectionManager.CloseConnection();
					}
					catch { }
				};

			// No due time is given, so the timer stays idle until RefreshStatus first runs after
			// LoadAsync and schedules the next tick itself.
			m_RemoteAgentRecordTimer = new Timer(RefreshStatus);

			// Both tabs bind to filtered views of the same RemoteAgents list, so an agent moves
			// between tabs when its IsAuthorized flag changes and the views are refreshed.
			var authTab = new TabVm(this, "Authorized", Alrora.Integrator.ManagementUi.TabTypes.RemoteAgents)
				{
					IsFirstTab = true,
					Collection = RemoteAgentsView
				};
			// The tab's content DataContext is the typed tab view model; RefreshRemoteAgentViews
			// later uses it to reach the authorized tab's own view.
			AuthRemoteAgentsTab = (RemoteAgentTabVm)authTab.TabContent.DataContext;
			var pendingTab = new TabVm(this, "Pending Authorization", Alrora.Integrator.ManagementUi.TabTypes.PendingRemoteAgents)
				{
					IsLastTab = true,
					Collection = PendingRemoteAgentsView
				};
			PendingRemoteAgentsTab = (PendingRemoteAgentTabVm)pendingTab.TabContent.DataContext;

			m_Tabs = new List<TabVm>
				{
					authTab,
					pendingTab
				};
			SelectedTab = m_Tabs.First();

			LoadHubConnection();

			m_ConnectionManager = new ConnectionManager(this);

			// Synthetic "All" entry, authorized so it counts with authorized agents; the views
			// below recognise it by reference and by IsAllRemoteAgent.
			var allRa = new RemoteAgent { IsAuthorized = true, SiteName = "All" };
			// Hubs is created holding only AllHub, so First() here is the All hub.
			m_AllRemoteAgent = new RemoteAgentVm(allRa, Hubs.First(), this)
				{
					IsAllRemoteAgent = true,
				};

			// Polling starts only after the first load finishes, whether it succeeded or not;
			// RefreshStatus itself skips the hub call while disconnected.
			LoadAsync().ContinueWith(loadTask => RefreshStatus(null));
		}

		public Alrora.Core.ILogger Logger { get { return m_Logger; } }
		public ConnectionManager ConnectionManager { get { return m_ConnectionManager; } }
		public PendingRemoteAgentTabVm PendingRemoteAgentsTab { get; private set; }
		public RemoteAgentTabVm AuthRemoteAgentsTab { get; private set; }

		/// <summary>
		/// Full reload used at startup and by the refresh and credential commands; LoadingText
		/// reports each stage while it runs.
		/// </summary>
		public async Task LoadAsync()
		{
			try
			{
				try
				{
					LoadingText = "Initializing...";
					await ConnectionManager.EstablishConnectionAsync(100);
					// On a failed connection this returns early; the finally block then leaves
					// IsLoading set.
					if (!ConnectionManager.IsConnected)
						return;

					// Drops every hub except the All hub before re-adding the hub's list, so
					// repeated loads don't duplicate hubs.
					Hubs.Remove(h => !h.IsAllHub);
					Hubs.AddRange((await ConnectionManager.Hub.FindHubsAsync(new FindHubsRequest())).Hubs);
					SelectedHub = SelectedPendingHub = AllHub;
					RemoteAgents.Clear();

					LoadingText = "Downloading State...";
					// Version -1 asks for the complete agent table rather than the changes since a
					// stored version.
					var response = await ConnectionManager.Hub.GetOperationalStatusAsync(new GetOperationalStatusRequest { Version = -1 });
					// Events are suspended while the list is rebuilt and resumed afterwards; the
					// All entry is added first, then one view model per agent, matched to its hub
					// by HubKey (null if no hub matches).
					RemoteAgents.SuspendEvents();
					RemoteAgents.Add(AllRemoteAgent);
					foreach (var ra in response.RemoteAgents)
						RemoteAgents.Add(new RemoteAgentVm(ra, Hubs.FirstOrDefault(h => h.HubKey == ra.HubKey), this));
					m_RemoteAgentTableVersion = response.Version;
					RemoteAgents.ResumeEvents();

					LoadingText = "Loading Routes...";
					await LoadRoutesAsync();

					LoadingText = "Loading Alrora Channels...";
					await LoadAlroraChannels();
				}
				catch (Exception ex)
				{
					// The error text goes to LoadingText, but the finally block clears it again
					// whenever the connection is still up.
					LoadingText = ex.Message;
					DisplayErrorDialog(ex);
				}
			}
			finally
			{
				if (ConnectionManager.IsConnected)
				{
					IsLoading = false;
					LoadingText = string.Empty;
				}
			}
		}

		public HubConnection HubConnection { get { return m_HubConnection; } }

		/// <summary>
		/// Timer callback and post-load step: it stops the timer, fetches the agent changes since
		/// m_RemoteAgentTableVersion, merges them by RemoteAgentKey, and re-arms the timer in
		/// finally.
		/// </summary>
		private async void RefreshStatus(object state)
		{
			try
			{
				if (ConnectionManager.IsConnected)
				{
					// Stopping the timer first keeps a slow hub call from overlapping the next
					// tick.
					m_RemoteAgentRecordTimer.Change(Timeout.Infinite, Timeout.Infinite);
					var request = new GetOperationalStatusRequest { Version = m_RemoteAgentTableVersion };

					try
					{
						GetOperationalStatusResponse response = await ConnectionManager.Hub.GetOperationalStatusAsync(request);
						foreach (var ra in response.RemoteAgents)
						{
							var rav = RemoteAgents.FirstOrDefault(r => r.RemoteAgent.RemoteAgentKey == ra.RemoteAgentKey);
							// Agents not yet listed are added unless the response marks them
							// deleted; listed agents are updated in place, and the views'
							// IsDeleted filters hide any that are marked deleted.
							if (rav == null)
							{
								if (!ra.IsDeleted)
									RemoteAgents.Add(new RemoteAgentVm(ra, Hubs.FirstOrDefault(h => h.HubKey == ra.HubKey), this));
							}
							else rav.RemoteAgent.UpdateFrom(ra);
						}
						// Example: two authorized agents with 3 and 4 alerts and a pending one
						// with 5 give AlertsToday = 7.
						AlertsToday = RemoteAgents.Where(r => r.RemoteAgent.IsAuthorized).Sum(r => r.RemoteAgent.AlertCount);
						m_RemoteAgentTableVersion = response.Version;
					}
					catch (EndpointNotFoundException)
					{
						// A missing endpoint switches the state to Reconnecting and blocks this
						// callback until the reconnect attempt finishes.
						ConnectionManager.ConnectionState = ClientConnectionState.Reconnecting;
						ConnectionManager.EstablishConnectionAsync(100).Wait();
					}
					catch (Exception ex)
					{
						Logger.ErrorFormat(5727, "Failed to retrieve operation status from the hub: {0}", ex.GetExceptionChain(false));
					}
				}
			}
			finally
			{
				// Re-armed on every path, connected or not. The -1 ms period makes this a single
				// tick 5 seconds later, and the next call re-arms it again.
				m_RemoteAgentRecordTimer.Change(TimeSpan.FromSeconds(StatusRefreshInterval), TimeSpan.FromMilliseconds(-1));
				// Each agent view model is refreshed and the filtered views are re-run even when
				// the poll failed.
				RemoteAgents.ForEach(r => r.Refresh());
				RefreshRemoteAgentViews();
			}
		}

		public int AlertsToday
		{
			get { return m_AlertsToday; }
			set
			{
				if (m_AlertsToday != value)
				{
					m_AlertsToday = value;
					RaisePropertyChanged("AlertsToday");
				}
			}
		}

		public string LoadingText
		{
			get { return m_LoadingText; }
			set
			{
				if (m_LoadingText != value)
				{
					m_LoadingText = value;
					RaisePropertyChanged("LoadingText");
				}
			}
		}

		public bool WaitOnSecurityCredentials
		{
			get { return m_WaitOnSecurityCredentials; }
			set
			{
				if (m_WaitOnSecurityCredentials != value)
				{
					m_WaitOnSecurityCredentials = value;
					RaisePropertyChanged("WaitOnSecurityCredentials");
				}
			}
		}

		public bool IsAppClosing { get; private set; }

		public bool TargetConnectionNotFound
		{
			get { return m_TargetConnectionNotFound; }
			set
			{
				if (m_TargetConnectionNotFound != value)
				{
					m_TargetConnectionNotFound = value;
					RaisePropertyChanged("TargetConnectionNotFound");
				}
			}
		}

		/// <summary>
		/// Persists the current hub connection; failures are shown to the user instead of being
		/// thrown.
		/// </summary>
		public void SaveHubConnection()
		{
			try { ClientSettings.SetHub(HubConnection); }
			catch (Exception ex) { DisplayErrorDialog(ex); }
		}

		/// <summary>
		/// Copies the stored settings over the connection object created in the constructor,
		/// keeping the same instance that HubConnection returns.
		/// </summary>
		private void LoadHubConnection()
		{
			try
			{
				HubConnection.UpdateFrom(ClientSettings.GetHub());
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		/// <summary>
		/// Re-runs the whole LoadAsync, so a connection attempt with new credentials also reloads
		/// all data.
		/// </summary>
		public ICommand SubmitCredentialsCommand
		{
			get
			{
				return m_SubmitCredentialsCommand ?? (m_SubmitCredentialsCommand = new RelayCommand(
					async p =>
						{
							await LoadAsync();
						},
					p => true));
			}
		}

		public TabVm SelectedTab
		{
			get { return m_SelectedTab; }
			set
			{
				if (m_SelectedTab != value)
				{
					m_SelectedTab = value;
					RaisePropertyChanged("SelectedTab");
				}
			}
		}

		public ICollectionView TabsView
		{
			// Built once over m_Tabs, which is fixed after construction, so the view never needs
			// refreshing for tab changes.
			get { return m_TabsView ?? (m_TabsView = new ListCollectionView(m_Tabs)); }
		}

		public List<TabVm> Tabs { get { return m_Tabs; } }

		public SafeObservable<FrameworkElement> ProgressBars
		{
			get { return m_ProgressBars ?? (m_ProgressBars = SafeObservable<FrameworkElement>.CreateSafeObservable(Dispatcher)); }
		}

		public static ProgressBar CreateIndeterminateProgressBar()
		{
			return WPFHelpers.CreateIndeterminateProgressBar();
		}

		public Hub AllHub
		{
			// Created on first use with Hub.AllHubKey and hostname "ALL"; the same instance seeds
			// Hubs and survives the hub reloads.
			get { return m_AllHub ?? (m_AllHub = new Hub { HubKey = Hub.AllHubKey, Hostname = "ALL" }); }
		}

		public SafeObservable<Hub> Hubs
		{
			// Starts with AllHub as its only member; LoadAsync adds the real hubs after it.
			get { return m_Hubs ?? (m_Hubs = new SafeObservable<Hub>(Dispatcher, new[] { AllHub })); }
		}

		public ICollectionView HubsView
		{
			get
			{
				if (m_HubsView == null)
				{
					m_HubsView = new ListCollectionView(Hubs);
					// Descending on IsAllHub puts the All hub first; other hubs keep list order.
					m_HubsView.SortDescriptions.Add(new SortDescription("IsAllHub", ListSortDirection.Descending));
				}
				return m_HubsView;
			}
		}

		/// <summary>
		/// View for choices that need a real hub: the All hub is filtered out and the rest are
		/// sorted by hostname.
		/// </summary>
		public ICollectionView HubsViewWithoutAll
		{
			get
			{
				if (m_HubsViewWithoutAll == null)
				{
					m_HubsViewWithoutAll = new ListCollectionView(Hubs);
					m_HubsViewWithoutAll.SortDescriptions.Add(new SortDescription("Hostname", ListSortDirection.Ascending));
					m_HubsViewWithoutAll.Filter = h => !((Hub)h).IsAllHub;
				}
				return m_HubsViewWithoutAll;
			}
		}

		public Hub SelectedHub
		{
			get { return m_SelectedHub; }
			set
			{
				if (m_SelectedHub != value)
				{
					m_SelectedHub = value;
					RaisePropertyChanged("SelectedHub");
				}
			}
		}

		public Hub SelectedPendingHub
		{
			get { return m_SelectedPendingHub; }
			set
			{
				if (m_SelectedPendingHub != value)
				{
					m_SelectedPendingHub = value;
					RaisePropertyChanged("SelectedPendingHub");
				}
			}
		}

		public string FilterRemoteAgentKey
		{
			get { return m_FilterRemoteAgentKey; }
			set
			{
				if (m_FilterRemoteAgentKey != value)
				{
					m_FilterRemoteAgentKey = value;
					RaisePropertyChanged("FilterRemoteAgentKey");
				}
			}
		}

		public string FilterPendingSiteName
		{
			get { return m_FilterPendingSiteName; }
			set
			{
				if (m_FilterPendingSiteName != value)
				{
					m_FilterPendingSiteName = value;
					RaisePropertyChanged("FilterPendingSiteName");
				}
			}
		}

		public string FilterPendingSource
		{
			get { return m_FilterPendingSource; }
			set
			{
				if (m_FilterPendingSource != value)
				{
					m_FilterPendingSource = value;
					RaisePropertyChanged("FilterPendingSource");
				}
			}
		}

		public string FilterPendingThumbprint
		{
			get { return m_FilterPendingThumbprint; }
			set
			{
				if (m_FilterPendingThumbprint != value)
				{
					m_FilterPendingThumbprint = value;
					RaisePropertyChanged("FilterPendingThumbprint");
				}
			}
		}

		public string FilterSiteName
		{
			get { return m_FilterSiteName; }
			set
			{
				if (m_FilterSiteName != value)
				{
					m_FilterSiteName = value;
					RaisePropertyChanged("FilterSiteName");
				}
			}
		}

		public string FilterSource
		{
			get { return m_FilterSource; }
			set
			{
				if (m_FilterSource != value)
				{
					m_FilterSource = value;
					RaisePropertyChanged("FilterSource");
				}
			}
		}

		public string FilterAuthBy
		{
			get { return m_FilterAuthBy; }
			set
			{
				if (m_FilterAuthBy != value)
				{
					m_FilterAuthBy = value;
					RaisePropertyChanged("FilterAuthBy");
				}
			}
		}

		public string FilterKeywords
		{
			get { return m_FilterKeywords; }
			set
			{
				if (m_FilterKeywords != value)
				{
					m_FilterKeywords = value;
					RaisePropertyChanged("FilterKeywords");
				}
			}
		}

		public string FilterVersion
		{
			get { return m_FilterVersion; }
			set
			{
				if (m_FilterVersion != value)
				{
					m_FilterVersion = value;
					RaisePropertyChanged("FilterVersion");
				}
			}
		}

		public RemoteAgentVm AllRemoteAgent { get { return m_AllRemoteAgent; } }

		/// <summary>
		/// One list backs all three agent views below; the view models are only ever added here,
		/// never removed, and filters decide what each view shows.
		/// </summary>
		public SafeObservable<RemoteAgentVm> RemoteAgents
		{
			get
			{
				if (m_RemoteAgents == null)
					m_RemoteAgents = new SafeObservable<RemoteAgentVm>(Dispatcher);
				return m_RemoteAgents;
			}
		}

		/// <summary>
		/// Shows real agents awaiting authorization: not the All entry, not deleted, not
		/// authorized. The filter is re-run only when the view is refreshed, for example by
		/// RefreshRemoteAgentViews.
		/// </summary>
		public ICollectionView PendingRemoteAgentsView
		{
			get
			{
				if (m_PendingRemoteAgentsView == null)
				{
					m_PendingRemoteAgentsView = new ListCollectionView(RemoteAgents);
					m_PendingRemoteAgentsView.SortDescriptions.Add(new SortDescription("RemoteAgent.SiteName",
					                                                                   ListSortDirection.Ascending));
					m_PendingRemoteAgentsView.Filter =
						r =>
						{
							var ra = (RemoteAgentVm)r;
							return ra != AllRemoteAgent && ra.RemoteAgent != null && !ra.RemoteAgent.IsDeleted
							       && !ra.RemoteAgent.IsAuthorized;
						};
				}
				return m_PendingRemoteAgentsView;
			}
		}

		/// <summary>
		/// Same filter as the pending view except that it keeps authorized agents, so each real
		/// agent appears in at most one of the two.
		/// </summary>
		public ICollectionView RemoteAgentsView
		{
			get
			{
				if (m_RemoteAgentsView == null)
				{
					m_RemoteAgentsView = new ListCollectionView(RemoteAgents);
					m_RemoteAgentsView.SortDescriptions.Add(new SortDescription("RemoteAgent.SiteName", ListSortDirection.Ascending));
					m_RemoteAgentsView.Filter = i =>
					{
						var ra = (RemoteAgentVm)i;
						return ra != AllRemoteAgent && ra.RemoteAgent != null && !ra.RemoteAgent.IsDeleted && ra.RemoteAgent.IsAuthorized;
					};
				}
				return m_RemoteAgentsView;
			}
		}

		/// <summary>
		/// Includes the All entry; the descending IsAllRemoteAgent sort places it above every real
		/// agent, which are then ordered by site name.
		/// </summary>
		public ICollectionView RemoteAgentsWithAllView
		{
			get
			{
				if (m_RemoteAgentsWithAllView == null)
				{
					m_RemoteAgentsWithAllView = new ListCollectionView(RemoteAgents);
					m_RemoteAgentsWithAllView.SortDescriptions.Add(new SortDescription("IsAllRemoteAgent", ListSortDirection.Descending));
					m_RemoteAgentsWithAllView.SortDescriptions.Add(new SortDescription("RemoteAgent.SiteName", ListSortDirection.Ascending));
					m_RemoteAgentsWithAllView.Filter =
						i =>
						{
							var ra = (RemoteAgentVm)i;
							return ra.RemoteAgent != null && !ra.RemoteAgent.IsDeleted;
						};
				}
				return m_RemoteAgentsWithAllView;
			}
		}

		public ICommand EditRemoteAgentCommand
		{
			get
			{
				return m_EditRemoteAgentCommand ?? (m_EditRemoteAgentCommand = new RelayCommand(EditRemoteAgent, p => true));
			}
		}

		/// <summary>
		/// The hub is told of the change only when the dialog returns true; a cancelled dialog
		/// sends nothing.
		/// </summary>
		private async void EditRemoteAgent(object p)
		{
			var ra = p as RemoteAgentVm;
			if (ra != null)
			{
				// The dialog is given the agent view model, and the agent model is what gets sent
				// afterwards, so edits made there reach the hub through that model.
				var window = new RemoteAgentDialog(this, ra, false) { Owner = Application.Current.MainWindow };
				if (window.ShowDialog() == true)
				{
					try
					{
						await ConnectionManager.Hub.UpdateRemoteAgentAsync(new UpdateRemoteAgentInstallationRequest(ra.RemoteAgent));
					}
					catch (Exception ex)
					{
						DisplayErrorDialog(ex);
					}
				}
			}
		}

		public ICommand DeleteRemoteAgentCommand
		{
			get
			{
				return m_DeleteRemoteAgentCommand ?? (m_DeleteRemoteAgentCommand = new RelayCommand(p => DeleteRemoteAgent(p as RemoteAgentVm), p => true));
			}
		}

		/// <summary>
		/// Removal is a deauthorization: the agent's running channels are stopped, the hub is asked
		/// to deauthorize it, and it is then marked unauthorized locally.
		/// </summary>
		private async void DeleteRemoteAgent(RemoteAgentVm remoteAgent)
		{
			if (remoteAgent == null)
				return;

			// The prompt warns more strongly when the agent is connected; either way nothing
			// happens unless the user confirms.
			var msg = remoteAgent.IsConnected ? "Remote Integrator '{0}' is currently connected. Remove?"
				     : "Remove Remote Integrator '{0}'";

			var window = new YesDialog { MessageText = String.Format(msg, remoteAgent.RemoteAgent.SiteName) };
			if (window.ShowDialog() != true)
				return;

			try
			{
				var tasks = new List<Task>();
				// Only channels whose requested state is not Stopped are stopped, and those stops
				// run concurrently. Example: with three channels, one already Stopped, two stop
				// tasks are awaited together.
				foreach (var chnl in remoteAgent.Channels.Where(c => c.Channel.RequestedState != ChannelState.Stopped))
					tasks.Add(chnl.StopChannel(false));

				if (tasks.Any())
					await Task.WhenAll(tasks);

				await ConnectionManager.Hub.UpdateRemoteAgentAuthorizationAsync(
					new UpdateRemoteAgentAuthorizationRequest(remoteAgent.RemoteAgent.RemoteAgentKey,
					                                          AuthorizationRequestType.Deauthorize));

				// Setting the flag locally moves the agent from the authorized view to the pending
				// one on the refresh below, without waiting for the next poll.
				remoteAgent.RemoteAgent.IsAuthorized = false;
				RefreshRemoteAgentViews();
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public void RefreshRemoteAgentViews()
		{
			// Refreshes the authorized tab's view and both filtered agent views through
			// DispatchBackground, so filters are re-evaluated after model flags change.
			DispatchBackground(() =>
				{
					AuthRemoteAgentsTab.AuthRemoteAgentsView.Refresh();
					PendingRemoteAgentsView.Refresh();
					RemoteAgentsView.Refresh();
				});
		}
	
		/// <summary>
		/// Imports a channel package onto an agent. A duplicate channel name (ignoring case) lets
		/// the user replace that channel, add a second one, or cancel, and the channel is sent to
		/// the hub with SaveChannelToRemoteAsync.
		/// </summary>
		public async void AddChannel(RemoteAgentVm remoteAgentVm, string file = null)
		{
			FrameworkElement element = null;
			try
			{
				if (remoteAgentVm == null)
					return;
				// OpenChannel is called without a key, so the imported channel always gets a fresh
				// ChannelKey; the replace path below swaps in the existing key.
				var channel = OpenChannel(null, file);
				if (channel == null)
					return;
				// Check for an existing channel
				var replaceExistingChannel = false;
				var existingChannel = remoteAgentVm.Channels
				                                   .FirstOrDefault(chnl =>
				                                                   string.Compare(chnl.Channel.ChannelName, channel.ChannelName,
				                                                                  StringComparison.CurrentCultureIgnoreCase) == 0);
				if (existingChannel != null)
				{
					var result = MessageBox.Show(string.Format("There is already a channel with the name '{0}'. " +
					                                           "YES=Replace existing channel, NO=Add new channel, CANCEL=Cancel", channel.ChannelName),
					                             "Duplicate Channel Name", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if (result == MessageBoxResult.Cancel)
						return;
					replaceExistingChannel = result == MessageBoxResult.Yes;
				}
				// The unsupported-device check runs after the duplicate prompt, so the user may
				// answer that prompt and still have the import refused.
				if (channel.ExportedChannel.Devices.Any(d => m_UnsupportedDevices.Contains(d.PluginClassName, StringComparer.InvariantCultureIgnoreCase)))
				{
					MessageDialog.ShowFormat("Unsupported Device", true, default(MessageDialogStyle),
						"This channel contains a device which will not work in the Integrator framework. The following devices are not supported: {0}",
						m_UnsupportedDevices.Stringify(", "));
					return;
				}

				if (replaceExistingChannel)
				{
					// Replace keeps the existing channel's key and entry and swaps only its
					// configuration, so the list keeps one entry under the same key.
					channel.ChannelConfiguration.ChannelKey = existingChannel.ChannelKey;
					existingChannel.Channel.ChannelConfiguration = channel.ChannelConfiguration;
					existingChannel.Channel.ActiveChannelConfigurationKey = channel.ChannelConfiguration.ChannelConfigurationKey;

					element = remoteAgentVm.ProgressBars.AddWithReturn(CreateIndeterminateProgressBar());
					Mouse.OverrideCursor = Cursors.AppStarting;

					existingChannel.UnpackDevices(false);
					// The existing channel's view model is sent with the new configuration, and it
					// stays in the agent's list.
					await ConnectionManager.Hub.SaveChannelToRemoteAsync(new SaveChannelRequest(remoteAgentVm.RemoteAgent.RemoteAgentKey, existingChannel.Channel));
				}
				else
				{
					// A new channel is bound to this agent and starts stopped in both requested
					// and actual state.
					channel.RemoteAgentKey = remoteAgentVm.RemoteAgent.RemoteAgentKey;
					channel.RequestedState = ChannelState.Stopped;
					channel.ActualState = ChannelState.Stopped;

					element = remoteAgentVm.ProgressBars.AddWithReturn(CreateIndeterminateProgressBar());
					Mouse.OverrideCursor = Cursors.AppStarting;

					var channelVm = new ChannelVm(remoteAgentVm, channel);
					channelVm.UnpackDevices(true);
					await ConnectionManager.Hub.SaveChannelToRemoteAsync(new SaveChannelRequest(remoteAgentVm.RemoteAgent.RemoteAgentKey, channel));
					// The view model is added only after the save returns, so a failed save leaves
					// the list unchanged.
					remoteAgentVm.Channels.Add(channelVm);
					remoteAgentVm.ChannelsView.Refresh();
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
			finally
			{
				// Removes the progress bar only if one was added; the cursor override is cleared
				// on every path.
				if (element != null)
					remoteAgentVm.ProgressBars.Remove(element);
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Builds a Channel from an .eldetor package. With no channelKey it gets a new Guid; with a
		/// key, that key is reused and the channel and device ConfigurationVersion values are each
		/// raised by one.
		/// </summary>
		public Channel OpenChannel(Guid? channelKey = null, string file = null)
		{
			// With no path given, the user picks a file; cancelling the dialog returns null, which
			// callers treat as "do nothing".
			if (string.IsNullOrEmpty(file))
			{
				var dialog = new OpenFileDialog { CheckFileExists = true, Filter = "Alrora Channel File (*.eldetor)|*.eldetor" };
				if (dialog.ShowDialog().GetValueOrDefault() != true)
					return null;
				file = dialog.FileName;
			}

			// Get the channels out of the package
			var sb = new StringBuilder();
			var exportedChannels = ImportExport.ParseZipFile(ref sb, file).ToList();
			// A package holding more than one channel is refused; an empty package is refused just
			// below.
			if (exportedChannels.Count > 1)
				throw new Exception("Cannot add channel files which contain multiple channels. Please export one channel per file.");

			// Globally unique ID
			var eldetorChannel = exportedChannels.FirstOrDefault();
			if (eldetorChannel == null)
				throw new Exception(String.Format("No channels found in {0}", file));
			var guid = channelKey ?? Guid.NewGuid();
			eldetorChannel.ChannelKey = guid;
			if (channelKey != null)
			{
				eldetorChannel.ConfigurationVersion++;
				eldetorChannel.Devices.ForEach(d => d.ConfigurationVersion++);
			}

			// Make a copy of the exported channel for the RA
			var ms = new MemoryStream();
			// The package is re-zipped into memory with its .channel entry replaced by the
			// re-serialized channel, so the stored bytes carry the new key and versions. Only the
			// MemoryStream is saved, not the file on disk.
			using (var zipFile = new ZipFile(file))
			{
				var channelEntry = zipFile.Entries.FirstOrDefault(e => e.FileName.EndsWith(".channel", StringComparison.InvariantCultureIgnoreCase));
				if (channelEntry == null)
					throw new Exception("Couldn't find channel file entry within channel file.");
				zipFile.RemoveEntry(channelEntry);
				zipFile.AddEntry(channelEntry.FileName, Serialization.Serialize(eldetorChannel, true), Encoding.UTF8);
				zipFile.Save(ms);
			}

			// Each import gets its own configuration key, and ChannelBytes holds the rewritten
			// package built above.
			var config = new ChannelConfiguration
				{
					ChannelConfigurationKey = Guid.NewGuid(),
					Description = string.Format("Imported from {0}", file),
					ChannelKey = guid,
					ChannelBytes = ms.ToArray(),
					ExportedModifiedDateTime = eldetorChannel.ExportedDateTime
				};

			// Make a copy of the exported channel for manipulation in the UI
			return new Channel
				{
					ChannelKey = config.ChannelKey,
					ChannelName = eldetorChannel.Name,
					ActiveChannelConfigurationKey = config.ChannelConfigurationKey,
					ChannelConfiguration = config,
					ActualState = ChannelState.Stopped,
					RequestedState = ChannelState.Stopped,
					ExportedChannel = eldetorChannel
				};
		}

		/// <summary>
		/// Reloads one agent's channels from the hub and attaches the matching routes; the All
		/// entry and null are ignored.
		/// </summary>
		public async Task LoadChannelsAsync(RemoteAgentVm remoteAgentVm)
		{
			if (remoteAgentVm == null || remoteAgentVm.IsAllRemoteAgent)
				return;
			System.Windows.Controls.ProgressBar indeterminateProgressBar = CreateIndeterminateProgressBar();
			try
			{
				Mouse.OverrideCursor = Cursors.AppStarting;
				remoteAgentVm.ProgressBars.Add(indeterminateProgressBar);

				if (remoteAgentVm.RemoteAgent == null)
					await LoadRemoteAgentDetails(remoteAgentVm);
				if (remoteAgentVm.RemoteAgent == null)
					throw new Exception(string.Format("Couldn't load Remote Integrator"));
				var response = await ConnectionManager.Hub.GetChannelsAsync(new GetChannelsRequest(remoteAgentVm.RemoteAgent.RemoteAgentKey, null));

				if (remoteAgentVm.RemoteAgent.Channels == null)
					remoteAgentVm.RemoteAgent.Channels = new ObservableCollection<Channel>();
				// Channels are removed one at a time from the end so each removal raises a Remove
				// event for the handler attached in LoadRemoteAgentDetails.
				while (remoteAgentVm.RemoteAgent.Channels.Count > 0)
					remoteAgentVm.RemoteAgent.Channels.RemoveAt(remoteAgentVm.RemoteAgent.Channels.Count - 1);
				foreach (var channel in response.Channels)
				{
					// Routes are matched to a channel by RemoteAgentChannelKey, taken from the
					// Routes list loaded by LoadRoutesAsync.
					channel.Routes.AddRange(Routes.Where(r => r.RemoteAgentChannelKey == channel.ChannelKey));
					remoteAgentVm.RemoteAgent.Channels.Add(channel);
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
			finally
			{
				// The progress bar and cursor are restored even when loading fails.
				remoteAgentVm.ProgressBars.Remove(indeterminateProgressBar);					
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Replaces the agent model with the hub's detailed record when one is returned; a null
		/// detail leaves the current model in place.
		/// </summary>
		public async Task LoadRemoteAgentDetails(RemoteAgentVm remoteAgentVm)
		{
			if (remoteAgentVm.RemoteAgent != null)
			{
				var response = await ConnectionManager.Hub.GetRemoteAgentDetailAsync(new GetRemoteAgentDetailRequest(remoteAgentVm.RemoteAgent.RemoteAgentKey));
				if (response.RemoteAgent != null)
				{
					remoteAgentVm.RemoteAgent = response.RemoteAgent;
					// Mirrors adds and removes in the model's channel list into the view model
					// list, so the removals and Add calls in LoadChannelsAsync update the UI; other
					// change kinds, such as a reset, are not mirrored.
					remoteAgentVm.RemoteAgent.Channels.CollectionChanged += (o, e) =>
					{
						if (e.Action == NotifyCollectionChangedAction.Add)
						{
							foreach (var channel in e.NewItems.Cast<Channel>())
								remoteAgentVm.Channels.Add(new ChannelVm(remoteAgentVm, channel));
						}
						else if (e.Action == NotifyCollectionChangedAction.Remove)
						{
							foreach (var channel in e.OldItems.Cast<Channel>())
								remoteAgentVm.Channels.Remove(c => c.Channel.ChannelKey == channel.ChannelKey);
						}
					};
				}
			}
		}

		public ICommand RefreshRemoteAgentsCommand
		{
			get
			{
				return m_RefreshRemoteAgentsCommand ?? (m_RefreshRemoteAgentsCommand = new RelayCommand(p => RefreshData(), p => true));
			}
		}

		/// <summary>
		/// Stops the poll timer, reloads everything, then restarts polling through RefreshStatus.
		/// </summary>
		private async void RefreshData()
		{
			try
			{
				m_RemoteAgentRecordTimer.Change(Timeout.Infinite, Timeout.Infinite);
				await LoadAsync().ContinueWith(t => RefreshStatus(null));
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public ICommand PasteChannelCommand
		{
			get
			{
				// The command is only enabled while the clipboard holds a file drop list.
				return m_PasteChannelCommand ?? (m_PasteChannelCommand = new RelayCommand(PasteChannelsFromClipboard, p => Clipboard.ContainsFileDropList()));
			}
		}

		private void PasteChannelsFromClipboard(object p)
		{
			try
			{
				var ra = p as RemoteAgentVm;
				if (ra == null)
					return;
				// Only the first .eldetor file on the clipboard is imported; other files are ignored.
				var eldetorFile = Clipboard.GetFileDropList().Cast<string>().FirstOrDefault(f => f.EndsWith(".eldetor", StringComparison.InvariantCultureIgnoreCase));
				if (eldetorFile == null)
					throw new Exception("No Alrora channels found on the clipboard.");
				// AddChannel is async void and not awaited, so its own errors are shown by
				// AddChannel, not by the catch below.
				AddChannel(ra, eldetorFile);
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public ICommand ExportAuthFileCommand
		{
			get
			{
				return m_ExportAuthFileCommand ?? (m_ExportAuthFileCommand = new RelayCommand(ExportAuthFile, p => true));
			}
		}

		/// <summary>
		/// Accepts either a RemoteAgent or a RemoteAgentVm; anything else returns silently.
		/// </summary>
		public void ExportAuthFile(object p)
		{
			try
			{
				var ra = p as RemoteAgent;
				if (ra == null)
				{
					var vm = p as RemoteAgentVm;
					if (vm != null)
						ra = vm.RemoteAgent;
				}
				if (ra == null)
					return;
				// An agent whose HubKey matches no loaded hub can't be exported, because the hub
				// supplies the external address and security type.
				var hub = Hubs.FirstOrDefault(h => h.HubKey == ra.HubKey);
				if (hub == null)
					throw new Exception(string.Format("No hub is associated with Remote Integrator with key {0}", ra.RemoteAgentKey));

				var config = new RemoteAgentConfiguration(ra.InstallationKey, ra.HubKey, ra.SiteName, hub.ExternalUri, (HubSecurityType)hub.HubSecurityType);
				Stream keyStream = RemoteAgentConfiguration.CreateHubRegistrationStream(config);
				// Rewound so the zip entry below reads the key data from its start.
				keyStream.Position = 0;
				var saveDlg = new SaveFileDialog
				{
					Title = "Remote Integrator Configuration File",
					FileName = FileUtility.CleanFileName(ra.SiteName, "") + ".cxnreg",
					AddExtension = true,
					Filter = "Remote Integrator Configuration File (*.cxnreg)|*.cxnreg"
				};
				if (saveDlg.ShowDialog() == true)
				{
					var window = new InputPasswordDialog { Owner = Application.Current.MainWindow };
					if (window.ShowDialog() == true)
					{
						// An existing file is deleted first so the archive holds only the new
						// key.info entry instead of being added to.
						if (File.Exists(saveDlg.FileName))
							File.Delete(saveDlg.FileName);

						using (var zipFile = new ZipFile(saveDlg.FileName))
						{
							// The entry is encrypted with WinZip AES-256 under the password the
							// user typed; cancelling the password dialog writes nothing.
							zipFile.Password = window.Password;
							zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
							zipFile.AddEntry("key.info", keyStream);
							zipFile.Save();
						}

						MessageDialog.ShowFormat("Remote Integrator Keyfile", false, default(MessageDialogStyle),
						                                "The Remote Integrator configuration file has been written to {0}",
						                                saveDlg.FileName);
					}
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public ICommand RefreshCommand
		{
			get
			{
				return m_RefreshCommand ?? (m_RefreshCommand = new RelayCommand(p => Refresh(), p => true));
			}
		}

		/// <summary>
		/// LoadAsync is started and not awaited here; unlike RefreshData, this does not stop or
		/// restart the poll timer.
		/// </summary>
		private void Refresh()
		{
			LoadAsync();
		}

		public ICommand EditHubsCommand
		{
			get
			{
				return m_EditHubsCommand ?? (m_EditHubsCommand = new RelayCommand(p => EditHubs(), p => true));
			}
		}

		private void EditHubs()
		{
			try
			{
				var window = new HubsDialog(this) {Owner = Application.Current.MainWindow};
				window.ShowDialog();
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		/// <summary>
		/// Syncs AlroraChannels with the hub by key: existing entries are updated in place, new
		/// ones added, and ones the hub no longer returns removed.
		/// </summary>
		public async Task LoadAlroraChannels()
		{
			try
			{
				// Entries are matched by ChannelKey in both directions; stale ones are removed
				// from a copy of the list so the loop isn't enumerating a list it changes.
				var response = await ConnectionManager.Hub.GetAlroraChannelsAsync(new GetAlroraChannelsRequest());
				foreach (var channel in response.ChannelWrappers)
				{
					var channel1 = channel;
					var existingChannel = AlroraChannels.FirstOrDefault(c => c.ChannelKey == channel1.ChannelKey);
					if (existingChannel != null)
						existingChannel.UpdateFrom(channel);
					else
						AlroraChannels.Add(channel);
				}
				foreach (var channel in AlroraChannels.ToList())
				{
					var channel1 = channel;
					var existingChannel = response.ChannelWrappers.FirstOrDefault(c => c.ChannelKey == channel1.ChannelKey);
					if (existingChannel == null)
						AlroraChannels.Remove(channel);
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public SafeObservable<RemoteAgentChannelWrapper> AlroraChannels
		{
			get { return m_AlroraChannels ?? (m_AlroraChannels = new SafeObservable<RemoteAgentChannelWrapper>(Dispatcher)); }
		}

		/// <summary>
		/// Routes are synced by RouteKey: new ones are added and ones the hub no longer returns are
		/// removed, while routes already present are kept as they are.
		/// </summary>
		public async Task LoadRoutesAsync()
		{
			try
			{
				GetRoutesResponse response = await ConnectionManager.Hub.GetRoutesAsync(new GetRoutesRequest { AllRoutes = true });
				var routes = response.Routes;
				foreach (var route in routes)
				{
					var existingRoute = Routes.FirstOrDefault(r => r.RouteKey == route.RouteKey);
					// The tracker is cast to SafeObservable<Route> to reach Add and Remove.
					if (existingRoute == null)
						((SafeObservable<Route>)Routes).Add(route);
				}
				foreach (var route in Routes.ToList())
				{
					var updatedRoute = routes.FirstOrDefault(r => r.RouteKey == route.RouteKey);
					if (updatedRoute == null)
						((SafeObservable<Route>)Routes).Remove(route);
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public SafeTracker<Route> Routes
		{
			get { return m_Routes ?? (m_Routes = new SafeTracker<Route>(Dispatcher)); }
		}

		public SafeTracker<RemoteAgent> SourceSystems
		{
			get { return m_SourceSystems ?? (m_SourceSystems = new SafeTracker<RemoteAgent>(Dispatcher)); }
		}

		public SafeTracker<RemoteAgent> TargetSystems
		{
			get { return m_TargetSystems ?? (m_TargetSystems = new SafeTracker<RemoteAgent>(Dispatcher)); }
		}

		public ICommand ShowAlertsDialogCommand
		{
			get
			{
				return m_ShowAlertsDialogCommand ?? (m_ShowAlertsDialogCommand = new RelayCommand(p => ShowAlertsDialog(), p => true));
			}
		}

		private void ShowAlertsDialog()
		{
			try
			{
				// Shown modeless, so the alerts dialog can stay open beside the main window.
				var dialog = new EventsDialog(this) {Owner = GetOwner<MainWindow>()};
				dialog.Show();
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		public bool IsLoading
		{
			get { return m_IsLoading; }
			set
			{
				if (m_IsLoading != value)
				{
					m_IsLoading = value;
					RaisePropertyChanged("IsLoading");
				}
			}
		}

		public ChannelVm SelectedChannel
		{
			get { return m_SelectedChannel; }
			set
			{
				if (m_SelectedChannel != value)
				{
					m_SelectedChannel = value;
					RaisePropertyChanged("SelectedChannel");
				}
			}
		}

		/// <summary>
		/// Keeps a single device-config window. Closing it clears the field so the next call
		/// creates a new one, and closing the main window closes it too.
		/// </summary>
		public void ShowDeviceConfigWindow()
		{
			try
			{
				if (m_DeviceConfigDialog == null)
				{
					m_DeviceConfigDialog = new DeviceConfigDialog(this);
					m_DeviceConfigDialog.Closed += (o, e) => m_DeviceConfigDialog = null;

					// A Closing handler is added each time a new dialog is created; it only acts
					// while a dialog is open.
					App.Current.MainWindow.Closing += (o, e) =>
						{
							if (m_DeviceConfigDialog != null)
								m_DeviceConfigDialog.Close();
						};
				}
				m_DeviceConfigDialog.Show();
				m_DeviceConfigDialog.Activate();
			}
			catch (Exception ex) { DisplayErrorDialog(ex); }
		}

		public ICommand OpenLogFolderCommand
		{
			get { return m_OpenLogFolderCommand ?? (m_OpenLogFolderCommand = new RelayCommand(p => DisplayRecentErrors(), p => true)); }
		}

		/// <summary>
		/// Shows the client's last logged errors in a modal dialog centred on the main window.
		/// </summary>
		private void DisplayRecentErrors()
		{
			var dialog = new ClientErrorDialog(ClientLogger.Instance.LastErrors)
				{
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
					Owner = GetOwner<MainWindow>()
				};
			dialog.ShowDialog();
		}

		public int ClientInfoCount
		{
			get { return m_InfoCount; }
			set { if (m_InfoCount != value) { m_InfoCount = value; RaisePropertyChanged("ClientInfoCount"); } }
		}

		public int ClientWarnCount
		{
			get { return m_WarnCount; }
			set { if (m_WarnCount != value) { m_WarnCount = value; RaisePropertyChanged("ClientWarnCount"); } }
		}

		public int ClientErrorCount
		{
			get { return m_ErrorCount; }
			// Setting either the error or the fatal count recomputes the combined count. Example:
			// errors 2 and fatal 1 give ClientErrorFatalCount = 3.
			set { if (m_ErrorCount != value) { m_ErrorCount = value; RaisePropertyChanged("ClientErrorCount"); ClientErrorFatalCount = ClientErrorCount + ClientFatalCount; } }
		}

		public int ClientFatalCount
		{
			get { return m_FatalCount; }
			set { if (m_FatalCount != value) { m_FatalCount = value; RaisePropertyChanged("ClientFatalCount"); ClientErrorFatalCount = ClientErrorCount + ClientFatalCount; } }
		}

		public int ClientErrorFatalCount
		{
			get { return m_ErrorFatalCount; }
			set { if (m_ErrorFatalCount != value) { m_ErrorFatalCount = value; RaisePropertyChanged("ClientErrorFatalCount"); } }
		}

		/// <summary>
		/// For every agent with channels, refreshes each channel's receiver and sender
		/// Alrora-channel views through DispatchBackground.
		/// </summary>
		public void RefreshRouteViews()
		{
			foreach (var ra in RemoteAgents)
				if (ra.Channels.Any())
					DispatchBackground(() => ra.Channels.ForEach(c =>
						{
							c.ReceiverAlroraChannels.Refresh();
							c.SenderAlroraChannels.Refresh();
						}));
		}
	}
}
