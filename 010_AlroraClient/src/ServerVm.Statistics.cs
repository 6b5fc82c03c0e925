/*
 * Keeps the server view model's statistics and connection state in step with the service.
 * Operational status arrives in two ways: it is pushed to OnOperationalStatusReceived, or it is
 * pulled after a reconnect in CreateOrUpdateServerConnection. Each snapshot is deserialized,
 * merged into the StatsCache and used to add, rename or remove groups and tabs. It is then
 * dispatched to the UI thread, where channel, group, application-server and cluster statistics are
 * recomputed. Two one-shot timers drive the cycle: the registration timer re-arms after every
 * attempt, and the no-stats timer refreshes the UI 5.5 seconds after the last snapshot handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
	public partial class ServerVm : ViewModelBase
	{
		/// <summary>
		/// Groups and tabs are merged from the snapshot first; assigning StatsCache afterwards
		/// raises the notifications that reset the dashboard channel view.
		/// </summary>
		private async Task LoadStatsForStartup()
		{
			var operationalStatus = Serialization.ProtoDeserialize<OperationalStatus>(await Proxy.GetOperationalStatusAsync(-1));

			AddOrUpdateGroups(operationalStatus.ChannelGroupStates);

			StatsCache = new StatsCache(operationalStatus, this);
		}

		/// <summary>
		/// Devices whose entity has no Plugin get the loaded plugin with the same PluginKey; a
		/// device whose key matches no loaded plugin keeps a null Plugin.
		/// </summary>
		public ChannelVm WrapChannel(Channel channel, TabVm tab)
		{
			var channelVm = new ChannelVm(channel, tab);
			foreach (var device in channelVm.Devices.Where(d => d.DeviceEntity.Plugin == null))
				device.DeviceEntity.Plugin = Plugins.FirstOrDefault(d => d.PluginKey == device.DeviceEntity.PluginKey);

			return channelVm;
		}

		/// <summary>
		/// For each confirmed .eldetor argument, a new tab is created under the selected group,
		/// saved, and used as the import target. Any exception is logged and stops the remaining
		/// arguments from being handled.
		/// </summary>
		public async Task ProcessStartArgs(string[] startArgs)
		{
			try
			{
				// Arguments are trimmed and lower-cased, so the .eldetor match is case-insensitive and
				// the lower-cased name is what the dialog and tab name show.
				foreach (var fn in startArgs.Select(a => a.Trim().ToLowerInvariant()))
				{
					if (fn.EndsWith(".eldetor"))
					{
						if (MessageDialog.ShowFormat("Import Channels", false, MessageDialogStyle.YesNo, "Import channel(s) from {0} to {1}?", fn, ServerEntity.Name) == true)
						{
							// First throws when the selected group has no hidden tab, which lands
							// in the catch below; the hidden tab is used here only to make the new
							// name unique.
							var existingTab = SelectedGroup.Tabs.First(t => t.IsHiddenTab);
							var processInfo = String.Empty;
							// The new tab borrows ProcessInfo from the first legacy-isolation tab
							// with a non-blank ProcessInfo, scanning every group except the
							// all-group; if none is found it stays empty.
							foreach (var group in Groups.Where(g => !g.GroupEntity.IsAllGroup))
							{
								var tab = group.Tabs.FirstOrDefault(t => !String.IsNullOrWhiteSpace(t.TabEntity.ProcessInfo) && t.TabEntity.IsolationType == IsolationType.Legacy);
								if (tab != null)
								{
									processInfo = tab.TabEntity.ProcessInfo;
									break;
								}
							}
							// The name is the file name without its extension, cut to 40
							// characters and made unique among the tabs. Parent, repository and
							// application server come from the selected group.
							var newTab = new ChannelGroup
							{
								ChannelGroupKey = Guid.NewGuid(),
								Name = existingTab.GetUniqueTabName(Path.GetFileNameWithoutExtension(fn).Truncate(40)),
								ParentKey = SelectedGroup.GroupEntity.ChannelGroupKey,
								Sequence = 999,
								IsNew = true,
								RepositoryKey = SelectedGroup.GroupEntity.RepositoryKey,
								ApplicationServerKey = SelectedGroup.GroupEntity.ApplicationServerKey,
								ExecutionGroupKey = VelreVanDefaults.DefaultExecutionGroup,
								ProcessInfo = processInfo
							};
							var newTabVm = SelectedGroup.WrapAndAddTab(newTab);
							SelectedGroup.SelectedTab = newTabVm;
							SelectedGroup.ResequenceTabs();
							await SaveTabsAsync();

							// If the import dialog returns anything but true, the selected tab is
							// removed from the group and the new tab is deleted on the server, so
							// a cancelled import leaves no empty tab behind.
							if (new ImportDialog(fn, this, ImportTargetTypes.Tab, false) { Owner = Application.Current.MainWindow }.ShowDialog() != true)
							{
								SelectedGroup.Tabs.Remove(SelectedGroup.SelectedTab);
								await DeleteTabsAsync(new List<TabVm>{ newTabVm });
							}

							if (SystemChannel != null)
								await SystemChannel.SaveChannelAsync(true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat(5635, "Failed to process command-line arguments: {0}", ex.GetExceptionChain());
			}
		}

		/// <summary>
		/// Setting a different cache discards the dashboard channel view and notifies both
		/// bindings; assigning the same instance raises nothing.
		/// </summary>
		public StatsCache StatsCache
		{
			get { return m_StatsCache; }
			private set
			{
				if (m_StatsCache != value)
				{
					m_StatsCache = value;
					RaisePropertyChanged("StatsCache");
					m_DashboardChannelsView = null;
					RaisePropertyChanged("DashboardChannelsView");
				}
			}
		}

		/// <summary>
		/// Timer callback that registers with the service and, after a disconnect, resynchronises
		/// from a full snapshot. The finally block re-arms the one-shot timer at 10 s, or 5 s after
		/// a FaultException, unless the app is closing. This also happens after more than 100
		/// failed attempts, when only the error dialog is shown.
		/// </summary>
		public async void CreateOrUpdateServerConnection(object state)
		{
			var interval = 10000;
			try
			{
				if (MainWindowVm.IsAppClosing)
					return;

				if (m_ConnectionAttempts > 100)
				{
					DisplayErrorDialog("Unable to successfully connect to the service at '{0}'. Please check the error log for more information.", ServerEntity.Uri);
					return;
				}

				m_ConnectionAttempts++;
				// Sends the cached statistics version, or 0 when there is no cache.
				var version = StatsCache == null ? 0 : StatsCache.Version;
				await Proxy.RegisterAsync(new ClientRegisterRequest(version, ClientTypes.ManagementUI));

				IsLoading = false;
				m_ConnectionAttempts = 0;
				// After a reconnect, a full snapshot is replayed through the normal handler, and
				// channels and groups missing from it are flagged deleted. The dashboard summary
				// channel's statistic is put back into the bindable list if that list lacks it.
				if (m_WasDisconnected)
				{
					var operationalStatus = Serialization.ProtoDeserialize<OperationalStatus>(await Proxy.GetOperationalStatusAsync(-1));
					OnOperationalStatusReceived(this, new UpdateStatisticsRequest(null, null) { OpStatus = operationalStatus });
					CheckForDeletedChannels(operationalStatus.ChannelStatistics);
					CheckForDeletedChannelGroups(operationalStatus.ChannelGroupStates);
					if (DashboardSelectedGroup != null && DashboardSelectedGroup.SummaryChannel != null && StatsCache != null && StatsCache.BindableChannelStatistics.All(c => c != DashboardSelectedGroup.SummaryChannel.ChannelStatistic))
					{
						StatsCache.BindableChannelStatistics.Add(DashboardSelectedGroup.SummaryChannel.ChannelStatistic);
					}
					m_WasDisconnected = false;
				}
				// On each successful registration, the category scanner domain is unloaded once it
				// is more than one minute old.
				if (m_CategoryScanner != null)
				{
					if (DateTime.UtcNow.Subtract(m_CatAppDomainCreated).TotalMinutes > 1.0)
						UnloadCategoryScannerDomain();
				}
				ConnectionManager.ConnectionState = ConnectionState.Connected;
			}
			catch (Exception ex)
			{
				// Dropping the cache means the next snapshot builds a new one and the next
				// registration sends version 0.
				LoadingText = String.Format("Connection Stalled...{0}", ex.Message);
				IsLoading = true;
				m_WasDisconnected = true;
				StatsCache = null;
				ConnectionManager.ConnectionState = ConnectionState.Reconnecting;

				if (ex is FaultException)
				{
					interval = 5000;
					return;
				}

				// Blocks until the reconnect attempt finishes; if it connected, registration is
				// retried at once instead of waiting for the timer.
				ConnectionManager.EstablishConnectionAsync(null, 100).Wait();
				if (ConnectionManager.ConnectionState == ConnectionState.Connected)
				{
					CreateOrUpdateServerConnection(state);
				}
			}
			finally
			{
				if (!MainWindowVm.IsAppClosing)
					m_WcfRegistrationTimer.Change(interval, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Runs when no snapshot arrived for 5.5 s, refreshing the UI from the current cache, then
		/// re-arms itself.
		/// </summary>
		private void NoStatsReceivedCheck(object state)
		{
			try
			{
				ParseStats();
			}
			finally
			{
				if (!MainWindowVm.IsAppClosing)
					m_NoStatsReceivedTimer.Change(5500, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Only one snapshot is processed at a time: the busy flag is tested and set under
		/// m_StatisticsLock. The finally block clears it and recursively handles the next queued
		/// request, so queued snapshots are applied in arrival order.
		/// </summary>
		public void OnOperationalStatusReceived(object sender, UpdateStatisticsRequest e)
		{
			var stopwatch = Stopwatch.StartNew();
			lock (m_StatisticsLock)
			{
				if (!m_IsProcessingStats)
					m_IsProcessingStats = true;
				else
				{
					// parsing stats can be slow; this could happen if the client is slow
					// to receive new stats events from the server. rather than processing
					// these new stats concurrently, queue them so the stats don't get lost.
					m_StatsQueue.Enqueue(e);
					return;
				}
			}

			try
			{
				// The no-stats timer is stopped while snapshots are handled; finally re-arms it
				// only once the queue is empty.
				m_NoStatsReceivedTimer.Change(Timeout.Infinite, Timeout.Infinite);

				var statsAsBytes = e.OpStatusBytes;
				if (statsAsBytes == null && e.OpStatus == null)
					return;

				// An already-deserialized OpStatus takes precedence over the raw bytes.
				var opStatus = e.OpStatus ?? Serialization.ProtoDeserialize<OperationalStatus>(statsAsBytes);
				if (opStatus == null)
					return;

				// With a new cache, existing channel and device view models still point at the old
				// statistics, so each one is reset.
				if (StatsCache == null)
				{
					StatsCache = new StatsCache(opStatus, this);
					foreach (var channelVm in Channels)
					{
						channelVm.ResetChannelStatistic();
						channelVm.Devices.ForEach(d => d.ResetDeviceStatistic());
					}
				}
				else
					StatsCache.UpdateCache(opStatus);

				// Failures while merging groups, channels or availability are only logged at debug
				// level; the busy flag is still cleared in finally.
				try
				{
					AddOrUpdateGroups(opStatus.ChannelGroupStates);
					CheckForNewChannels(opStatus.ChannelStatistics);
					Dispatch(() => CheckAppServerAndRepositoryAvailability(opStatus));
					ParseStats();
				}
				catch (Exception ex)
				{
					Logger.DebugFormat("Statistics update failed: {0}", ex);
				}
			}
			finally
			{
				m_IsProcessingStats = false;
				Logger.DebugFormat("Statistics parsing and display (UI thread) took {0} ms", stopwatch.ElapsedMilliseconds);

				// check to see if there are any queued stats update requests and
				// if so, process the next one, otherwise reset the no stats timer
				UpdateStatisticsRequest nextStatsRequest;
				if (m_StatsQueue.TryDequeue(out nextStatsRequest))
				{
					OnOperationalStatusReceived(null, nextStatsRequest);
				}
				else if (!MainWindowVm.IsAppClosing)
				{
					m_NoStatsReceivedTimer.Change(5500, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// A server or repository counts as stalled when the snapshot lists a status for it. The
		/// flag and the offline flag of every group using it are written only when the state flips.
		/// For example, a server absent from ApplicationServerStatuses while IsStalled is true
		/// becomes not stalled, its groups are marked online, and OfflineDurationInSeconds becomes
		/// 0.
		/// </summary>
		private void CheckAppServerAndRepositoryAvailability(OperationalStatus opStatus)
		{
			foreach (var appServer in ApplicationServers)
			{
				var svr = opStatus.ApplicationServerStatuses.FirstOrDefault(a => a.ApplicationServerKey == appServer.ApplicationServerKey);
				if ((svr == null && appServer.IsStalled) || (svr != null && !appServer.IsStalled))
				{
					var isStalled = svr != null;
					foreach (var grp in Groups.Where(g => g.GroupEntity.ApplicationServerKey == appServer.ApplicationServerKey))
						grp.IsApplicationServerOffline = isStalled;
					appServer.IsStalled = isStalled;
				}
				appServer.OfflineDurationInSeconds = svr == null ? 0 : svr.OfflineDurationInSeconds;
			}

			foreach (var qDb in Repositories)
			{
				var q = opStatus.QueueServerStatuses.FirstOrDefault(q1 => q1.RepositoryKey == qDb.RepositoryKey);
				if ((q == null && qDb.IsStalled) || (q != null && !qDb.IsStalled))
				{
					var isStalled = q != null;
					foreach (var grp in Groups.Where(g => g.GroupEntity.RepositoryKey == qDb.RepositoryKey))
						grp.IsRepositoryOffline = isStalled;
					qDb.IsStalled = isStalled;
				}
				qDb.LastError = q == null ? "" : q.LastError;
			}
		}

		private void ParseStats()
		{
			// WPF only allows the owner thread to update the UI, so we need to Dispatch to the UI thread
			Dispatch(() =>
			{
				UpdateStatistics();
				UpdateApplicationServerStatistics();
			});
		}

		/// <summary>
		/// Refreshes each ordinary channel statistic and its graphs, then each non-system group
		/// with a summary channel. StatsCacheChanged is cleared only when a system channel exists.
		/// </summary>
		private void UpdateStatistics()
		{
			if (StatsCache == null)
				return;

			foreach (var statistic in StatsCache.BindableChannelStatistics.Where(s => !s.IsSystemEntity && !s.IsSummaryChannel))
			{
				statistic.RefreshStatistics();
				statistic.UpdateGraphs();
			}

			foreach (var group in Groups.Where(g => !g.IsSystemGroup && g.SummaryChannel != null))
			{
				group.RefreshStatistics();
				if (SystemChannel != null)
					group.StatsCacheChanged = false;
			}
		}

		/// <summary>
		/// Lookups by ChannelGroupKey, created empty on first read.
		/// </summary>
		public Dictionary<Guid, GroupVm> GroupsByKey => m_GroupsByKey ?? (m_GroupsByKey = new Dictionary<Guid, GroupVm>());
		public Dictionary<Guid, TabVm> TabsByKey => m_TabsByKey ?? (m_TabsByKey = new Dictionary<Guid, TabVm>());

		/// <summary>
		/// Entries without a ParentKey are top-level groups; entries with one are tabs. Unknown
		/// deleted entries are ignored, and known deleted ones get a DELETED suffix, e.g. "Plant"
		/// becomes "Plant [DELETED]".
		/// </summary>
		private void AddOrUpdateGroups(List<ChannelGroupState> channelGroupStates)
		{
			if (channelGroupStates == null || !channelGroupStates.Any())
				return;

			var refreshTopologyTab = false;
			// process parent groups before child groups
			channelGroupStates.Sort(g => g.ParentKey.HasValue);
			foreach (var cgs in channelGroupStates)
			{
				if (cgs.ParentKey == null)
				{
					GroupVm group;
					if (!GroupsByKey.TryGetValue(cgs.ChannelGroupKey, out group))
					{
						if (cgs.IsDeleted)
							continue;
						var groupEntity = ChannelGroup.CreateFrom(cgs);
						Groups.Add(new GroupVm(groupEntity, this));
					}
					else
					{
						// IsDirty is saved and restored around copying the server values, so
						// updates pushed by the server don't mark the group as edited.
						var isDirty = group.GroupEntity.IsDirty;
						if (cgs.IsDeleted)
						{
							group.GroupEntity.Name = String.Format("{0} [{1}]", cgs.Name, "DELETED");
							group.GroupEntity.IsDirty = isDirty;
							continue;
						}
						var lastServerKey = group.GroupEntity.ApplicationServerKey;
						// The name is left alone while the user is editing it in the selected
						// group's name field.
						if (!(MainWindowVm.GroupsUiVm.SelectedGroup == group && MainWindowVm.GroupsUiVm.IsGroupNameFocused))
							group.GroupEntity.Name = cgs.Name;
						group.GroupEntity.Keywords = cgs.Keywords;
						group.GroupEntity.ApplicationServerKey = cgs.ApplicationServerKey;
						group.GroupEntity.NoteKey = cgs.NoteKey;
						group.GroupEntity.RepositoryKey = cgs.RepositoryKey;
						group.GroupEntity.ProcessInfo = cgs.ProcessInfo;
						// When the server key changed, the matching ApplicationServer is resolved
						// on the UI thread and a topology refresh is queued after the loop.
						if (group.GroupEntity.ApplicationServerKey != lastServerKey)
							Dispatch(() =>
							{
								group.GroupEntity.ApplicationServer = ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == group.GroupEntity.ApplicationServerKey);
								refreshTopologyTab = true;
							});
						group.GroupEntity.IsDirty = isDirty;
					}
				}
				else
				{
					TabVm tab;
					// A new tab is created only when its parent group is already in GroupsByKey;
					// otherwise it is skipped for this snapshot.
					if (!m_TabsByKey.TryGetValue(cgs.ChannelGroupKey, out tab))
					{
						if (!cgs.IsDeleted)
						{
							GroupVm parentGroup;
							if (GroupsByKey.TryGetValue(cgs.ParentKey.Value, out parentGroup))
							{
								Dispatch(() =>
								{
									var tabEntity = ChannelGroup.CreateFrom(cgs);
									parentGroup.GroupEntity.Children.Add(tabEntity);
									parentGroup.WrapAndAddTab(tabEntity);
								});
							}
						}
					}
					else
					{
						if (cgs.IsDeleted)
						{
							//only delete TabVm if all of its Channels are also deactivated
							if (tab.Channels.Count(c => !c.ChannelStatistic.ChannelStatistic.IsDeleted) == 0)
							{
								tab.Group.Tabs.Remove(tab);
								m_TabsByKey.Remove(tab.TabEntity.ChannelGroupKey);
							}
							else
							{
								// While any channel is still active, the tab is kept with a
								// DELETED suffix and a clean IsDirty, and the update below is
								// skipped.
								tab.TabEntity.Name = String.Format("{0} [{1}]", cgs.Name, "DELETED");
								tab.TabEntity.IsDirty = false;
								continue;
							}
						}
						tab.TabEntity.UpdateFrom(ChannelGroup.CreateFrom(cgs));
					}
				}
			}
			if (refreshTopologyTab)
				DispatchAsync(RefreshTopologyTab);
		}

		/// <summary>
		/// Skipped while loading. For each active channel whose tab is known, the channel is synced
		/// if its group has loaded channels but MainWindowVm.Channels lacks it.
		/// </summary>
		private void CheckForNewChannels(List<ChannelStatistic> channelStatistics)
		{
			if (channelStatistics == null || !channelStatistics.Any() || IsLoading)
				return;

			Dispatch(async () =>
			{
				foreach (var channelStat in channelStatistics.Where(c => !c.IsDeleted))
				{
					TabVm tab;
					if (m_TabsByKey.TryGetValue(channelStat.ChannelGroupKey, out tab))
					{
						if (tab.Group.AreChannelsLoaded && MainWindowVm.Channels.FirstOrDefault(c => c.ChannelEntity.ChannelKey == channelStat.ChannelKey) == null)
							await SyncChannelAsync(channelStat.ChannelKey);
					}
				}
			});
		}

		/// <summary>
		/// Cached channels whose key is absent from the snapshot are flagged deleted; ToDictionary
		/// throws on a duplicate key in the snapshot.
		/// </summary>
		private void CheckForDeletedChannels(List<ChannelStatistic> channelStatistics)
		{
			if (channelStatistics == null || !channelStatistics.Any() || IsLoading)
				return;

			Dispatch(() =>
			{
				var statChannelsByKey = channelStatistics.ToDictionary(c => c.ChannelKey, c => c);
				foreach (var chanKeyCacheStatPair in StatsCache.ChannelStatistics)
					if (!statChannelsByKey.TryGetValue(chanKeyCacheStatPair.Key, out ChannelStatistic _))
						chanKeyCacheStatPair.Value.IsDeleted = true;
			});
		}

		/// <summary>
		/// Cached groups whose key is absent from the snapshot are flagged deleted, with the same
		/// duplicate-key rule as for channels.
		/// </summary>
		private void CheckForDeletedChannelGroups(List<ChannelGroupState> channelGroupStates)
		{
			if (channelGroupStates == null || !channelGroupStates.Any() || IsLoading)
				return;

			Dispatch(() =>
			{
				var statGroupsByKey = channelGroupStates.ToDictionary(c => c.ChannelGroupKey, c => c);
				foreach (var groupKeyCacheStatPair in StatsCache.GroupStatistics)
					if (!statGroupsByKey.TryGetValue(groupKeyCacheStatPair.Key, out ChannelGroupState _))
						groupKeyCacheStatPair.Value.IsDeleted = true;
			});
		}

		/// <summary>
		/// Rebuilds totals bottom-up. Each application server sums the summary channels of its
		/// non-new, non-deleted groups, the system channel sums all servers, and each cluster sums
		/// its servers. Notifications are suspended across Reset and Aggregate, and resumed in
		/// finally even on error.
		/// </summary>
		private void UpdateApplicationServerStatistics()
		{
			if (SystemChannel != null)
			{
				SystemChannel.ChannelStatistic.Statistic.SuspendNotifications();
				SystemChannel.ChannelStatistic.Statistic.Reset();
			}
			foreach (var applicationServer in ApplicationServers)
			{
				try
				{
					applicationServer.Statistic.SuspendNotifications();
					applicationServer.Statistic.Reset();

					var groups = Groups.Where(g => g.GroupEntity.ApplicationServer == applicationServer && !g.GroupEntity.IsNew && !g.GroupEntity.IsDeleted).ToList();
					// A server with no groups keeps its reset statistic and adds nothing to the
					// system channel.
					if (!groups.Any())
						continue;

					foreach (var group in groups.Where(g => g.GroupEntity.ApplicationServerKey == applicationServer.ApplicationServerKey))
					{
						applicationServer.Statistic.Aggregate(group.SummaryChannel.ChannelStatistic.Statistic);
					}
					if (SystemChannel != null)
						SystemChannel.ChannelStatistic.Statistic.Aggregate(applicationServer.Statistic);
				}
				finally
				{
					applicationServer.Statistic.ResumeNotifications();
				}
			}
			if (SystemChannel != null)
			{
				// Adds the system channel's own 30-minute error count and the sum over its device
				// states; for example, 3 channel errors and devices with 2 and 4 add 9.
				SystemChannel.ChannelStatistic.Statistic.EventCount += SystemChannel.ChannelStatistic.ChannelStatistic.ErrorCountLast30Min + SystemChannel.ChannelStatistic.ChannelStatistic.DeviceStates.Values.Sum(d => d.ErrorCountLast30Min);
				SystemChannel.ChannelStatistic.Statistic.RefreshElapsedValues();
				SystemChannel.ChannelStatistic.Statistic.ResumeNotifications();
				SystemChannel.ChannelStatistic.UpdateGraphs();
			}
			foreach (var cluster in Clusters)
			{
				try
				{
					cluster.Statistic.SuspendNotifications();
					cluster.Statistic.Reset();
					foreach (var applicationServer in cluster.ApplicationServers)
					{
						cluster.Statistic.Aggregate(applicationServer.Statistic);
					}
				}
				finally
				{
					cluster.Statistic.ResumeNotifications();
				}
			}
		}

		/// <summary>
		/// The command is enabled only while connected.
		/// </summary>
		public ICommand ShowServerDiagnoticsCommand => m_ShowServerDiagnosticsCommand ?? (m_ShowServerDiagnosticsCommand = new RelayCommand(p => ShowAboutDialog(), p => ConnectionManager.IsConnected));

		private void ShowAboutDialog()
		{
			var aboutDialog = new AboutDialog(this);
			aboutDialog.Owner = Application.Current.MainWindow;
			aboutDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			aboutDialog.ShowDialog();
		}

		/// <summary>
		/// Builds text from the client version, build date and the server's diagnostic output. On
		/// any error it returns the exception chain instead, and no dialog is shown.
		/// </summary>
		public string GetServerDiagnosticsInfo(bool showDialog)
		{
			try
			{
				var assemblyInfo = Assembly.GetExecutingAssembly();
				var diagInfo = Proxy.GetDiagnosticInformation();
				var diagInfoString = $"Client Version: {assemblyInfo.GetName().Version}\nBuild Date: {ExtractAssemblyBuildDate.GetBuildDateTime(assemblyInfo)}\n\n{diagInfo}\n";
				if (showDialog)
					MessageDialog.Show(diagInfoString, "Server Info", false, MessageDialogStyle.Ok, true);
				return diagInfoString;
			}
			catch (Exception ex)
			{
				return ex.GetExceptionChain();
			}
		}
	}
}
