/*
 * Provides the dashboard side of the server view model: a filtered and sorted view over the shared
 * channel statistics, a group picker view, the filter properties that drive them, and commands for
 * export, charts and plugin lookups. Each filter property setter stores its value, raises change
 * notification and calls RefreshDashboard, which hands the view's Refresh to DispatchBackground
 * unless channel notifications are suspended. The channel view's filter reads the current property
 * values each time it runs, so a changed value only applies after a refresh. QueueDashboardRefresh
 * coalesces bursts of refresh requests through a one-shot timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;

using Ionic.Zip;
using Microsoft.Win32;

using System.ComponentModel;
using System.Linq;
using Alrora.SystemDevice.Statistics;
using Alrora.SystemDevice;


namespace Alrora.Client
{	
	public partial class ServerVm : ViewModelBase
	{		
		private static readonly ILogger _Logger = LogManager.GetLogger("ServerVm");

		/// <summary>
		/// Plain holder pairing tab, channel and group keys with their view models; it has no
		/// behaviour of its own.
		/// </summary>
		public class DeviceLocation
		{
			public Guid TabKey { get; set; }
			public TabVm Tab { get; set; }
			public Guid ChannelKey { get; set; }
			public Guid GroupKey { get; set; }
			public GroupVm Group { get; set; }
		}

		#region Dashboard

		/// <summary>
		/// Built lazily on first read and cached afterwards. It stays null while StatsCache is
		/// null, and once built it is not rebuilt if StatsCache changes. It is the default view of
		/// the shared collection, so other bindings to that collection see the same sort and
		/// filter.
		/// </summary>
		public IEditableCollectionView DashboardChannelsView
		{
			get
			{
				if (m_DashboardChannelsView == null && StatsCache != null)
				{
					var channelStatsView = CollectionViewSource.GetDefaultView(StatsCache.BindableChannelStatistics);
					// Sort descriptions are added only when none exist, so a second build on the
					// same default view does not stack duplicates; the filter below is always
					// replaced.
					if (channelStatsView.SortDescriptions.Count == 0)
					{
						// DeferRefresh batches the nine sort descriptions into a single re-sort
						// instead of one per Add.
						using (channelStatsView.DeferRefresh())
						{
							// System entities come first, then summary channels, then errored
							// channels, then higher event and error counts, then names and
							// sequence ascending. Two regular channels with EventCount 7 and 3
							// list the 7 first.
							channelStatsView.SortDescriptions.Add(new SortDescription("IsSystemEntity", ListSortDirection.Descending));
                            channelStatsView.SortDescriptions.Add(new SortDescription("IsSummaryChannel", ListSortDirection.Descending));
                            channelStatsView.SortDescriptions.Add(new SortDescription("ChannelStatistic.StateErrored", ListSortDirection.Descending));
							channelStatsView.SortDescriptions.Add(new SortDescription("Statistic.EventCount", ListSortDirection.Descending));
							channelStatsView.SortDescriptions.Add(new SortDescription("Statistic.Errored", ListSortDirection.Descending));
							channelStatsView.SortDescriptions.Add(new SortDescription("Tab.Group.Server.ServerEntity.Name", ListSortDirection.Ascending));
							channelStatsView.SortDescriptions.Add(new SortDescription("Tab.Group.GroupEntity.Name", ListSortDirection.Ascending));
							channelStatsView.SortDescriptions.Add(new SortDescription("Tab.TabEntity.Name", ListSortDirection.Ascending));
							channelStatsView.SortDescriptions.Add(new SortDescription("ChannelStatistic.Sequence", ListSortDirection.Ascending));
						}
					}

					// Each check returns false as soon as a row fails, so a row is shown only if
					// it passes every check in turn.
					channelStatsView.Filter = o =>
					{
						var v = (ChannelStatisticVm)o;

						if (v.ChannelStatistic.IsDeleted)
							return false;

                        if (string.IsNullOrWhiteSpace(v.ChannelStatistic.ChannelName))
                            return false;

						// Rows without a tab or in the All group are dropped here, which lets the
						// later checks read v.Tab.Group.
						if (v.Tab == null || v.Tab.Group.GroupEntity.IsAllGroup)
							return false;

                        // With several groups, a specific selected group keeps only its own rows,
                        // selecting the All group hides summary channels, and no selection applies
                        // no group rule. With one group, system entities are accepted at once,
                        // bypassing every later filter, and summary channels are hidden.
                        if (MultipleGroupsExist)
                        {
                            if (DashboardSelectedGroup != null)
                            {
                                if (!DashboardSelectedGroup.GroupEntity.IsAllGroup)
                                {
                                    if (v.Tab.Group != DashboardSelectedGroup)
                                        return false;
                                }
                                else
                                {
                                    if (v.IsSummaryChannel)
                                        return false;
                                }
                            }
                        }
                        else
                        {
                            if (v.IsSystemEntity)
                                return true;

                            if (v.IsSummaryChannel)
                                return false;
                        }


						if (!string.IsNullOrWhiteSpace(DashboardFilterChannel))
						{
							// The search text is trimmed and matched anywhere in the name,
							// ignoring case in the current culture; "  sales " matches
							// "Daily_Sales_In".
							if (v.ChannelStatistic.ChannelName.IndexOf(DashboardFilterChannel.Trim(), 0, StringComparison.CurrentCultureIgnoreCase) < 0)
							{
								return false;
							}
						}

						// An empty value or "All" disables the state filter; any other value must
						// equal ActualStateTypeCode exactly.
						if (!string.IsNullOrEmpty(DashboardStateFilter) && DashboardStateFilter != "All")
						{
							if (v.ChannelStatistic.ActualStateTypeCode != DashboardStateFilter)
							{
								return false;
							}
						}

						// A null selection or the All tab applies no tab restriction.
						if (DashboardSelectedTab != null && !DashboardSelectedTab.TabEntity.IsAllTab)
						{
							if (v.Tab != DashboardSelectedTab)
								return false;
						}

						// FilterOnTopGroup is flipped by ToggleDashboardGroupFilteringCommand and
						// limits rows to SelectedGroup.
						if (FilterOnTopGroup && v.Tab.Group != SelectedGroup)
						{
							return false;
						}


						// An application server whose MachineName is "All" means no server
						// restriction.
						if (DashboardSelectedApplicationServer != null && DashboardSelectedApplicationServer.MachineName != "All")
						{
							if (v.Tab.Group.GroupEntity.ApplicationServer != DashboardSelectedApplicationServer)
								return false;
						}

						// Each numeric box is a minimum. Text that does not parse as an integer
						// (empty, null, "abc") turns that minimum off. With "5", a row with
						// EventCount 4 is hidden and one with 5 is kept. This box is compared
						// against Statistic.EventCount.
						var filterErrorsLast30Min = 0;
						if (Int32.TryParse(DashboardFilterErrorsLast30Min, out filterErrorsLast30Min) && v.Statistic.EventCount < filterErrorsLast30Min)
						{
							return false;
						}

						// Unlike the channel name search, this text is not trimmed and is compared
						// ignoring case in the invariant culture.
						if (!string.IsNullOrWhiteSpace(DashboardFilterLastError) && v.ChannelStatistic.LastError.IndexOf(DashboardFilterLastError, StringComparison.InvariantCultureIgnoreCase) < 0)
						{
							return false;
						}

						var filterQueued = 0;
						if (Int32.TryParse(DashboardFilterQueued, out filterQueued) && v.Statistic.Queued < filterQueued)
						{
							return false;
						}

						var filterProcessed = 0;
						if (Int32.TryParse(DashboardFilterProcessed, out filterProcessed) && v.Statistic.Processed < filterProcessed)
						{
							return false;
						}

						var filterErrored = 0;
						if (Int32.TryParse(DashboardFilterErrored, out filterErrored) && v.Statistic.Errored < filterErrored)
						{
							return false;
						}

						var filterFiltered = 0;
						if (Int32.TryParse(DashboardFilterFiltered, out filterFiltered) && v.Statistic.Filtered < filterFiltered)
						{
							return false;
						}

						var filterTotalMessages = 0;
						if (Int32.TryParse(DashboardFilterTotalMessages, out filterTotalMessages) && v.Statistic.TotalMessages < filterTotalMessages)
						{
							return false;
						}

						// Hiding test channels never hides system or summary channels. Only
						// regular channels without the Production_Channel flag are dropped, and
						// only while DashboardHideTestChannels is set.
						if (!v.IsSystemEntity && !v.IsSummaryChannel && !((ChannelFlags)v.ChannelStatistic.Flags).HasFlag(ChannelFlags.Production_Channel) && DashboardHideTestChannels)
						{
							return false;
						}

						// ErroredOnly hides a row only when all four signals are clear: no device
						// errors today, no device errors in the last 30 minutes, a blank last
						// error and no errored state. Any one of them keeps the row.
						if (SelectedDashboardView == ChannelsDashboardView.ErroredOnly)
						{
							if (v.ChannelStatistic.DeviceStatistics.Values.Sum(d => d.ErrorsToday) == 0)
							{
								if (v.ChannelStatistic.DeviceStates.Values.Sum(d => d.ErrorCountLast30Min) == 0 && string.IsNullOrWhiteSpace(v.Statistic.LastError) && !v.ChannelStatistic.StateErrored)
								{
									return false;
								}
							}
						}

						if (SelectedDashboardView == ChannelsDashboardView.RunningOnly)
						{
							// RunningOnly keeps only rows whose actual state code equals
							// ChannelStateStrings.Running.
							if (v.ChannelStatistic.ActualStateTypeCode != ChannelStateStrings.Running)
								return false;
						}

						return true;
					};

					// The cast throws if the default view does not implement
					// IEditableCollectionView.
					m_DashboardChannelsView = (IEditableCollectionView)channelStatsView;
				}

				return m_DashboardChannelsView;
			}
		}

		/// <summary>
		/// Reading DashboardChannelsView here may build the view. While Channels has notifications
		/// suspended the call returns without refreshing and without queuing anything, so a later
		/// call is needed to catch up.
		/// </summary>
		public void RefreshDashboard()
		{
            if (Channels.IsNotifySuspended) return;

			var cv = (ICollectionView)DashboardChannelsView;
			if (cv != null)
			{
				DispatchBackground(cv.Refresh);
			}
		}

		/// <summary>
		/// Each call re-arms the same timer to fire once after 5 seconds. A burst of calls
		/// therefore yields one refresh, 5 seconds after the last call. The -1 ms period turns off
		/// repeating. The callback runs on a thread-pool thread, and any exception from creating or
		/// re-arming the timer is swallowed.
		/// </summary>
		public void QueueDashboardRefresh()
		{
			try
			{
				if (m_DashboardRefreshTimer == null)
				{
					m_DashboardRefreshTimer = new Timer(s => { RefreshDashboard(); });
				}

				m_DashboardRefreshTimer.Change(TimeSpan.FromSeconds(5.0), TimeSpan.FromMilliseconds(-1.0));
			}
			catch
			{
			}
		}

		/// <summary>
		/// A separate ListCollectionView over Groups, so its sort and filter do not touch other
		/// views of that collection. The All group is always kept and sorted first. System groups
		/// and groups of other servers are hidden, and the rest are matched against
		/// DashboardGroupFilter by name, ignoring case.
		/// </summary>
		public ICollectionView DashboardGroupsWithAllView
		{
			get
			{
				if (m_DashboardGroupsWithAllView == null)
				{
					var lv = new ListCollectionView(Groups);
					lv.SortDescriptions.Add(new SortDescription("GroupEntity.IsAllGroup", ListSortDirection.Descending));
					lv.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));

					lv.Filter = g =>
					{
						var groupVm = (GroupVm)g;
						if (groupVm.GroupEntity.IsAllGroup)
							return true;

                        if (groupVm.IsSystemGroup)
                            return false;

						if (groupVm.Server != this)
							return false;

						return String.IsNullOrWhiteSpace(DashboardGroupFilter) || (groupVm.GroupEntity.Name.IndexOf(DashboardGroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0);
					};

					m_DashboardGroupsWithAllView = lv;
				}

				return m_DashboardGroupsWithAllView;
			}
		}

		public string DashboardGroupFilter
		{
			get { return m_DashboardGroupFilter; }
			set
			{
				if (m_DashboardGroupFilter != value)
				{
					m_DashboardGroupFilter = value;
					RaisePropertyChanged("DashboardGroupFilter");
					// This refreshes the group view directly and at once, rather than through
					// RefreshDashboard.
					DashboardGroupsWithAllView.Refresh();
				}
			}
		}

		public string DashboardFilterChannel
		{
			get { return m_DashboardFilterChannel; }
			set
			{
				if (m_DashboardFilterChannel != value)
				{
					m_DashboardFilterChannel = value;
					RaisePropertyChanged("DashboardFilterChannel");
					RefreshDashboard();
				}
			}
		}

		public string DashboardStateFilter
		{
			get { return m_DashboardStateFilter; }
			set
			{
				if (m_DashboardStateFilter != value)
				{
					m_DashboardStateFilter = value;
					RaisePropertyChanged("DashboardStateFilter");
					RefreshDashboard();
				}
			}
		}

		/// <summary>
		/// Built once. "All" is the value that DashboardStateFilter treats as no filter.
		/// </summary>
		public List<String> DashboardStates
		{
			get
			{
				return m_DashboardStates ??
					   (m_DashboardStates = new List<String>(new[] { "All", "Running", "Stopped" }));
			}
		}

		public TabVm DashboardSelectedTab
		{
			get { return m_DashboardSelectedTab; }
			set
			{
				if (m_DashboardSelectedTab != value)
				{
					m_DashboardSelectedTab = value;
					RaisePropertyChanged("DashboardSelectedTab");
					RefreshDashboard();
				}
			}
		}

	    public GroupVm DashboardSelectedGroup
	    {
	        get { return m_DashboardSelectedGroup; }
	        set
	        {
	            if (m_DashboardSelectedGroup != value)
	            {
	                m_DashboardSelectedGroup = value;
	                RaisePropertyChanged("DashboardSelectedGroup");

	                // The selected group's summary statistic is added to the shared list once, on
	                // first selection, so the filter can show it. It is never removed here, and
	                // the setter then refreshes the dashboard.
	                if (DashboardSelectedGroup != null && DashboardSelectedGroup.SummaryChannel != null && StatsCache != null)
	                {
	                    if (!StatsCache.BindableChannelStatistics.Any(c => c == DashboardSelectedGroup.SummaryChannel.ChannelStatistic))
	                    {
	                        this.StatsCache.BindableChannelStatistics.Add(DashboardSelectedGroup.SummaryChannel.ChannelStatistic);
	                    }
	                }

	                RefreshDashboard();
	            }
	        }
	    }

	    /// <summary>
	    /// The getter falls back to AllApplicationServer, so assigning null makes the next read
	    /// return that server again. The setter compares against the raw field, so the first
	    /// assignment of AllApplicationServer still raises a change.
	    /// </summary>
	    public ApplicationServer DashboardSelectedApplicationServer
		{
			get { return m_DashboardSelectedApplicationServer ?? (m_DashboardSelectedApplicationServer = AllApplicationServer); }
			set
			{
				if (m_DashboardSelectedApplicationServer != value)
				{
					m_DashboardSelectedApplicationServer = value;
					RaisePropertyChanged("DashboardSelectedApplicationServer");
					RefreshDashboard();
				}
			}
		}

		public ChannelsDashboardView SelectedDashboardView
		{
			get { return m_SelectedDashboardView; }
			set
			{
				if (m_SelectedDashboardView != value)
				{
					m_SelectedDashboardView = value;
					RaisePropertyChanged("SelectedDashboardView");
					RefreshDashboard();
				}
			}
		}

		public string DashboardFilterErrorsLast30Min
		{
			get { return m_DashboardFilterErrorsLast30Min; }
			set
			{
				if (m_DashboardFilterErrorsLast30Min != value)
				{
					m_DashboardFilterErrorsLast30Min = value;
					RaisePropertyChanged("DashboardFilterErrorsLast30Min");
					RefreshDashboard();
				}
			}
		}

		public string DashboardFilterLastError
		{
			get { return m_DashboardFilterLastError; }
			set
			{
				if (m_DashboardFilterLastError != value)
				{
					m_DashboardFilterLastError = value;
					RaisePropertyChanged("DashboardFilterLastError");
					RefreshDashboard();
				}
			}
		}

		public string DashboardFilterQueued
		{
			get { return m_DashboardFilterQueued; }
			set
			{
				if (m_DashboardFilterQueued != value)
				{
					m_DashboardFilterQueued = value;
					RaisePropertyChanged("DashboardFilterQueued");
					RefreshDashboard();
				}
			}
		}

		public Boolean DashboardHideTestChannels
		{
			get { return m_DashboardHideTestChannels; }
			set
			{
				if (m_DashboardHideTestChannels != value)
				{
					m_DashboardHideTestChannels = value;
					RaisePropertyChanged("DashboardHideTestChannels");
					RefreshDashboard();
				}
			}
		}

		/// <summary>
		/// Flips the flag through the setter, so the change notification and the dashboard refresh
		/// follow.
		/// </summary>
		public ICommand ToggleTestChannelsCommand
		{
			get {
				return m_ToggleTestChannelsCommand ??
					   (m_ToggleTestChannelsCommand = new RelayCommand(p => { DashboardHideTestChannels = !DashboardHideTestChannels; }, p => true));
			}
		}

		public String DashboardFilterProcessed
		{
			get { return m_DashboardFilterProcessed; }
			set
			{
				if (m_DashboardFilterProcessed != value)
				{
					m_DashboardFilterProcessed = value;
					RaisePropertyChanged("DashboardFilterProcessed");
					RefreshDashboard();
				}
			}
		}

		public String DashboardFilterErrored
		{
			get { return m_DashboardFilterErrored; }
			set
			{
				if (m_DashboardFilterErrored != value)
				{
					m_DashboardFilterErrored = value;
					RaisePropertyChanged("DashboardFilterErrored");
					RefreshDashboard();
				}
			}
		}

		public String DashboardFilterFiltered
		{
			get { return m_DashboardFilterFiltered; }
			set
			{
				if (m_DashboardFilterFiltered != value)
				{
					m_DashboardFilterFiltered = value;
					RaisePropertyChanged("DashboardFilterFiltered");
					RefreshDashboard();
				}
			}
		}

		public String DashboardFilterTotalMessages
		{
			get { return m_DashboardFilterTotalMessages; }
			set
			{
				if (m_DashboardFilterTotalMessages != value)
				{
					m_DashboardFilterTotalMessages = value;
					RaisePropertyChanged("DashboardFilterTotalMessages");
					RefreshDashboard();
				}
			}
		}

		/// <summary>
		/// Toggles chart visibility on every loaded channel, not only on rows the dashboard
		/// currently shows.
		/// </summary>
		public ICommand ToggleChartVisibilityCommand
		{
			get {
				return m_ToggleChartVisibilityCommand ??
					   (m_ToggleChartVisibilityCommand = new RelayCommand(p =>{Channels.ForEach(c => c.ChannelStatistic.ToggleChartVisibility());}, p => true));
			}
		}

		public ICommand ShowHistoricalChartCommand
		{
			get { return m_ShowHistoricalChartCommand ?? (m_ShowHistoricalChartCommand = new RelayCommand(ShowHistoricalChart, p => true)); }
		}

		/// <summary>
		/// The argument is ignored. The window opens for the first device of the first channel that
		/// belongs to this server and has at least one device. Every channel wrapper is checked
		/// after Show so the chart starts with all channels selected. Failures, including a server
		/// with no such channel, are only logged at info level and never shown to the user.
		/// </summary>
		private void ShowHistoricalChart(Object channelVm)
		{
			try
			{
				// Find a channel that this server's machine hosts and use that to fire up the statistics window.
				var channel = Channels.FirstOrDefault(c => c.Tab != null && c.Tab.Group != null && c.Tab.Group.Server == this && c.Devices.Count > 0);
				if (channel == null)
				{
					throw new Exception("Couldn't find");
				}

				var stats = new PopOutStats(channel.Devices.First());
				var vm = (StatisticsViewModel)((PopOutStats)stats.DataContext).StatsUI.DataContext;
				stats.Show();

				vm.ChannelWrappers.ForEach(cw => { cw.IsChecked = true; });
			}
			catch (Exception e)
			{
				Logger.InfoFormat("Failed to launch historical statistics window: {0}", e.GetExceptionChain());
			}
		}

		public MessageProcessingScale MsgProcScale
		{
			get { return m_MsgProcScale; }
			set
			{
				if (m_MsgProcScale != value)
				{
					m_MsgProcScale = value;
					RaisePropertyChanged("MsgProcScale");
				}
			}
		}

		public ICommand ToggleDashboardGroupFilteringCommand
		{
			get {
				// Can execute only while more than one group exists, matching the group rule in
				// the dashboard filter.
				return m_ToggleDashboardGroupFilteringCommand ??
					   (m_ToggleDashboardGroupFilteringCommand = new RelayCommand(p => { FilterOnTopGroup = !FilterOnTopGroup; }, p => MultipleGroupsExist));
			}
		}

		public ICommand ExportDashboardCommand
		{
			get { return m_ExportDashboardCommand ?? (m_ExportDashboardCommand = new RelayCommand(p => ExportDashboard(), p => true)); }
		}

		/// <summary>
		/// Writes the rows in the dashboard's current filtered and sorted order, so the file
		/// matches what the grid shows. Cancelling the dialog writes nothing. FileMode.Create
		/// overwrites an existing file, and any exception is reported through DisplayErrorDialog.
		/// </summary>
		private void ExportDashboard()
		{
			try
			{
				var sfd = new SaveFileDialog() { AddExtension = true, DefaultExt = "txt", Title = "Save dashboard file", Filter = "Text File|*.txt" };
				var showDialog = sfd.ShowDialog();
				if (showDialog == null || !showDialog.Value)
					return;

				using (var fileStream = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
				using (var textWriter = new StreamWriter(fileStream))
				{
					// Writes the quoted header with {0} replaced by a comma, giving 15 columns and
					// a CRLF line end.
					textWriter.Write("\"Channel Name\"{0}\"State\"{0}\"Group\"{0}\"Tab\"{0}\"Application Server\"{0}\"Errors (last 30 min)\"{0}\"Queued\"{0}\"Processed\"{0}\"Errored\"{0}\"Filtered\"{0}\"Proc/s\"{0}\"Last Q Date\"{0}\"Last P Date\"{0}\"Last E Date\"{0}\"Last Error\"\r\n", ',');
					foreach (var stat in ((ListCollectionView)DashboardChannelsView).Cast<ChannelStatisticVm>())
					{
						textWriter.Write(stat.GetAsDelimited(','));
					}
				}
			}
			catch (Exception ex)
			{
				DisplayErrorDialog(ex);
			}
		}

		/// <summary>
		/// Throws if no loaded plugin has the key. It gathers channel keys from non-deleted device
		/// states of the plugin, then resolves each key to a loaded ChannelVm. When a channel is
		/// not loaded yet, its group's channels are loaded and the lookup is repeated.
		/// </summary>
		public List<ChannelVm> GetChannelsUsingPlugin(Guid pluginKey)
		{
			if (Plugins.FirstOrDefault(p => p.PluginKey == pluginKey) == null)
				throw new Exception(string.Format("No plugin with the key '{0}' found loaded.", pluginKey));

			var channelKeys = new HashSet<Guid>();

			// ToList iterates over a snapshot of the matching states. The HashSet means a channel
			// with several devices of the plugin is resolved only once.
			foreach (var state in StatsCache.DeviceStates.Values.Where(ds => ds.PluginKey == pluginKey).ToList())
			{
				if (!state.IsDeleted && !channelKeys.Contains(state.ChannelKey))
					channelKeys.Add(state.ChannelKey);
			}

			var result = new HashSet<ChannelVm>();

			foreach (var channelKey in channelKeys)
			{
				var c = Channels.FirstOrDefault(c1 => c1.ChannelEntity.ChannelKey == channelKey);
				if (c == null)
				{
					ChannelStatistic channelStatistic;
					TabVm tab;
					// A key with no channel statistic, or whose ChannelGroupKey maps to no tab, is
					// skipped rather than treated as an error.
					if (!StatsCache.ChannelStatistics.TryGetValue(channelKey, out channelStatistic) ||
						!TabsByKey.TryGetValue(channelStatistic.ChannelGroupKey, out tab))
					{
						continue;
					}

					// Loading the group adds its channels to Channels, which is why the lookup is
					// run again.
					LoadGroupChannels(tab.Group);
					c = Channels.FirstOrDefault(c1 => c1.ChannelEntity.ChannelKey == channelKey);
				}

				if (c != null && !result.Contains(c))
				{
					result.Add(c);
				}
			}

			// This also adds channels holding a device of the plugin, matched by key so they are not
			// duplicated. That covers channels with no device state for the plugin.
			var chans = Channels.Where(c => c.ChannelEntity.Devices.Any(d => d.PluginKey == pluginKey)).ToList();
			foreach (var channel in chans)
			{
				if (!result.Any(c => c.ChannelEntity.ChannelKey == channel.ChannelEntity.ChannelKey))
				{
					result.Add(channel);
				}
			}

			// The list is built from a HashSet, so its order carries no meaning.
			return result.ToList();
		}


		#endregion Dashboard

		/// <summary>
		/// Returns the server's name, so a bound server shows as its name when no template is
		/// applied.
		/// </summary>
		public override string ToString()
		{
			return ServerEntity.Name;
		}
	}
}
