/*
 * Keeps one channel's dashboard row, wrapping a ChannelStatistic and the ServerVm that owns it.
 * RefreshStatistics rebuilds the aggregated Statistic from the channel's device statistics and
 * device states. UpdateGraphs then appends a clone of Statistic to a rolling window of up to 60
 * samples and derives the chart ceiling and the per-unit average strings from that window. The
 * chart, events and jump commands first load the owning tab's group channels if needed, then hand
 * off to the matching ChannelVm. Start and stop use that ChannelVm when one exists and otherwise
 * send a request straight to the server. The owning Tab is looked up from the channel's group key
 * and looked up again when that key changes, and several members dereference it, so a tab must
 * have been found before they run.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client {
    public class ChannelStatisticVm : ViewModelBase {
        #region Data

        private readonly ServerVm m_ServerVm;
        private readonly ChannelStatistic m_ChannelStatistic;
        /// <summary>
        /// Owning tab, found in ServerVm.TabsByKey by the channel's group key; null until a lookup
        /// succeeds, and left as it was when a later lookup finds nothing.
        /// </summary>
        private TabVm m_Tab;

        private RelayCommand m_SetChartScaleCommand;
        private RelayCommand m_ToggleChartVisibilityCommand;
        private bool m_IsChartVisible;
        private RelayCommand m_ShowHistoricalChartCommand;
        private RelayCommand m_JumpToChannelCommand;
        private RelayCommand m_StartChannelCommand;
        private RelayCommand m_StopChannelCommand;
        private RelayCommand m_ShowChannelEventsDialogCommand;
        private StatisticEntity m_Statistic;
        private StatisticEntity m_HoveredStatistic;
        private bool m_IsChartHovered;
        private int m_ChartTimeSpan;
        /// <summary>
        /// The Statistic instance the previous UpdateGraphs call cloned from, compared by reference
        /// to decide whether the new clone gets a fresh timestamp.
        /// </summary>
        private StatisticEntity m_LastAddedStat;
        /// <summary>
        /// Rolling chart window, oldest sample at index 0, capped at 60 entries by UpdateGraphs.
        /// </summary>
        private DeferrableObservableCollection<StatisticEntity> m_SpeedStats;
        private bool m_IsTotalLineVisible;
        private RelayCommand m_ToggleLineVisibilityCommand;
        private double m_ChartOffset;
        private string m_ProcessingSpeedAverage;
        private string m_QueueSpeedAverage;
        private string m_FilterSpeedAverage;
        private string m_ErrorSpeedAverage;
        private string m_TotalSpeedAverage;


        /// <summary>
        /// Chart ceiling shown until the first UpdateGraphs call replaces it.
        /// </summary>
        private int m_MaxStatValue = 99;
        /// <summary>
        /// The processed, queued, filtered and errored lines start visible, while the total line
        /// starts hidden because m_IsTotalLineVisible defaults to false.
        /// </summary>
        private bool m_IsProcessedLineVisible = true;
        private bool m_IsQueuedLineVisible = true;
        private bool m_IsFilteredLineVisible = true;
        private bool m_IsErroredLineVisible = true;

        #endregion //Data

        #region Constructor

        public ChannelStatisticVm(ServerVm serverVm, ChannelStatistic channelStatistic) {
            m_ServerVm = serverVm; 
            m_ChannelStatistic = channelStatistic;

            SetOwnerTab();

            // A changed group key re-resolves the tab, and a changed actual state code goes
            // through InvalidateRequerySuggested because the start and stop CanExecute checks read
            // that code; both cases then queue a dashboard refresh on the captured serverVm.
            m_ChannelStatistic.PropertyChanged += (o, e) => {
                if (e.PropertyName == "ChannelGroupKey") {
                    SetOwnerTab();
                    serverVm.QueueDashboardRefresh();
                } else if (e.PropertyName == "ActualStateTypeCode") {
                    InvalidateRequerySuggested(); 
                    serverVm.QueueDashboardRefresh();
                }
            };
        }

        /// <summary>
        /// Does nothing when there is no server or no tab has this group key, so after a group key
        /// change with no match the previous tab remains assigned.
        /// </summary>
        private void SetOwnerTab() {
            if (m_ServerVm == null) return;
            TabVm tab;
            if (m_ServerVm.TabsByKey.TryGetValue(m_ChannelStatistic.ChannelGroupKey, out tab)) Tab = tab;
        }

        #endregion //Constructor

        #region Public Interface

        public ChannelStatistic ChannelStatistic {
            get { return m_ChannelStatistic; }
        }

        /// <summary>
        /// True when at least one non-deleted device is paused; no device states, or only deleted
        /// ones, give false. The getter is not cached, so callers announce changes through
        /// RefreshPausedState.
        /// </summary>
        public bool IsPaused {
            get { return ChannelStatistic != null && ChannelStatistic.DeviceStates.Values.Any(d => !d.IsDeleted && d.IsPaused); }
        }

        public bool IsSystemEntity {
            get { return ChannelStatistic != null && ChannelStatistic.ChannelKey == Guid.Empty; }
        }

        public bool IsSummaryChannel {
            get { return ChannelStatistic != null && ChannelStatistic.ChannelKey == Channel.SummaryChannelKey; }
        }

        public TabVm Tab {
            get { return m_Tab; }
            set {
                if (!Equals(m_Tab, value)) { 
                    m_Tab = value;
                    RaisePropertyChanged("Tab");
                }
            }
        }

        public ICommand SetChartScaleCommand {
            get { return m_SetChartScaleCommand ?? (m_SetChartScaleCommand = new RelayCommand(p => UpdateDbScale(), p => true)); }
        }

        /// <summary>
        /// Steps the tab's group server scale one notch per call: day to second, second to minute,
        /// minute to hour, and hour or any other value back to day. Tab and Tab.Group must be set,
        /// or this throws.
        /// </summary>
        private void UpdateDbScale() {
            switch (Tab.Group.Server.MsgProcScale) {
                case MessageProcessingScale.msg_day:
                    Tab.Group.Server.MsgProcScale = MessageProcessingScale.msg_sec;
                    break;
                case MessageProcessingScale.msg_sec:
                    Tab.Group.Server.MsgProcScale = MessageProcessingScale.msg_min;
                    break;
                case MessageProcessingScale.msg_min:
                    Tab.Group.Server.MsgProcScale = MessageProcessingScale.msg_hour;
                    break;
                default:
                    Tab.Group.Server.MsgProcScale = MessageProcessingScale.msg_day;
                    break;
            }
        }

        public ICommand ToggleChartVisibilityCommand {
            get { return m_ToggleChartVisibilityCommand ?? (m_ToggleChartVisibilityCommand = new RelayCommand(p => ToggleChartVisibility(), p => true)); }
        }

        public void ToggleChartVisibility() {
            IsChartVisible = !IsChartVisible;
        }

        public bool IsChartVisible {
            get { return m_IsChartVisible; }
            set {
                if (m_IsChartVisible == value) return;
                m_IsChartVisible = value;
                RaisePropertyChanged("IsChartVisible");
            }
        }

        public ICommand ShowHistoricalChartCommand {
            get { return m_ShowHistoricalChartCommand ?? (m_ShowHistoricalChartCommand = new RelayCommand(p => ShowHistoricalChart(), p => true)); }
        }

        /// <summary>
        /// Loads the owning group's channels only when AreChannelsLoaded is false, then delegates
        /// to the ChannelVm with the same key; with no match nothing happens. Any failure,
        /// including the load, is caught and shown in an error dialog, since the command lambda
        /// does not await the returned task.
        /// </summary>
        private async Task ShowHistoricalChart() {
            try {
                if (!Tab.Group.AreChannelsLoaded) await m_ServerVm.LoadGroupChannelsAsync(Tab.Group);
                var childVm = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == ChannelStatistic.ChannelKey);
                if (childVm != null) childVm.ShowHistoricalChart();
            } catch (Exception e) {
                DisplayErrorDialog(e);
            }
        }

        public ICommand JumpToChannelCommand {
            get { return m_JumpToChannelCommand ?? (m_JumpToChannelCommand = new RelayCommand(p => JumpToThis(), p => !IsSystemEntity && !IsSummaryChannel)); }
        }

        /// <summary>
        /// Same load-then-delegate path as ShowHistoricalChart, ending in the ChannelVm's own
        /// JumpToThis; the command disables it for the summary channel and system entities.
        /// </summary>
        public async Task JumpToThis() {
            try {
                if (!Tab.Group.AreChannelsLoaded) await m_ServerVm.LoadGroupChannelsAsync(Tab.Group);
                var channelVm = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == ChannelStatistic.ChannelKey);
                if (channelVm != null) channelVm.JumpToThis();
            } catch (Exception e) {
                DisplayErrorDialog(e);
            }
        }

        public ICommand StartChannelCommand {
            // Enabled when the channel reports Stopped and the connection is Connected, always in
            // admin mode, and whenever the actual and requested state codes differ. State codes
            // are compared as strings against the ChannelState names.
            get { return m_StartChannelCommand ?? (m_StartChannelCommand = new RelayCommand(p => StartChannelAsync(), p => (ChannelStatistic.ActualStateTypeCode == ChannelState.Stopped.ToString() && m_ServerVm.ConnectionManager.ConnectionState == ConnectionState.Connected) || m_ServerVm.MainWindowVm.IsInAdminMode || ChannelStatistic.ActualStateTypeCode != ChannelStatistic.RequestedStateTypeCode)); }
        }

        public ICommand StopChannelCommand {
            // Mirror of StartChannelCommand, keyed on Running instead of Stopped.
            get { return m_StopChannelCommand ?? (m_StopChannelCommand = new RelayCommand(p => StopChannelAsync(), p => (ChannelStatistic.ActualStateTypeCode == ChannelState.Running.ToString() && m_ServerVm.ConnectionManager.ConnectionState == ConnectionState.Connected) || m_ServerVm.MainWindowVm.IsInAdminMode || ChannelStatistic.ActualStateTypeCode != ChannelStatistic.RequestedStateTypeCode)); }
        }

        /// <summary>
        /// Prefers the loaded ChannelVm; otherwise marks the statistic Starting locally and sends a
        /// Running request for just this key, so it works even when the group's channels were never
        /// loaded. Errors go to a dialog.
        /// </summary>
        public async Task StartChannelAsync() {
            try {
                ChannelVm matchingChannel = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == ChannelStatistic.ChannelKey);
                if (matchingChannel != null)
                    await matchingChannel.StartChannelAsync();
                else {
                    ChannelStatistic.ActualStateTypeCode = ChannelState.Starting.ToString();
                    await m_ServerVm.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Running, new[] { ChannelStatistic.ChannelKey }));
                }
            } catch (Exception e) {
                DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// Same as StartChannelAsync, with Stopping set locally and Stopped requested.
        /// </summary>
        public async Task StopChannelAsync() {
            try {
                ChannelVm matchingChannel = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == ChannelStatistic.ChannelKey);
                if (matchingChannel != null)
                    await matchingChannel.StopChannelAsync();
                else {
                    ChannelStatistic.ActualStateTypeCode = ChannelState.Stopping.ToString();
                    await m_ServerVm.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Stopped, new[] { ChannelStatistic.ChannelKey }));
                }
            } catch (Exception e) {
                DisplayErrorDialog(e);
            }
        }

        public ICommand ShowChannelEventsDialogCommand {
            get { return m_ShowChannelEventsDialogCommand ?? (m_ShowChannelEventsDialogCommand = new RelayCommand(p => ShowChannelEventsDialog(), p => !IsSummaryChannel && !IsSystemEntity)); }
        }

        /// <summary>
        /// Same load-then-delegate path as ShowHistoricalChart, opening the ChannelVm's events
        /// dialog.
        /// </summary>
        private async Task ShowChannelEventsDialog() {
            try {
                if (!Tab.Group.AreChannelsLoaded) await m_ServerVm.LoadGroupChannelsAsync(Tab.Group);
                var childVm = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == ChannelStatistic.ChannelKey);
                if (childVm != null) childVm.ShowChannelEventsDialog();
            } catch (Exception e) {
                DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// Created once, on first read, from the channel name; RefreshStatistics resets and refills
        /// this same instance rather than replacing it.
        /// </summary>
        public StatisticEntity Statistic {
            get { return m_Statistic ?? (m_Statistic = new StatisticEntity(ChannelStatistic.ChannelName)); }
        }

        /// <summary>
        /// Rebuilds Statistic in order: reset, aggregate each device statistic, aggregate each
        /// device state, add recent errors, recompute elapsed values, all between
        /// SuspendNotifications and ResumeNotifications. ToList copies each dictionary's values, so
        /// the loops iterate a separate list.
        /// </summary>
        public void RefreshStatistics() {
            Statistic.SuspendNotifications();
            Statistic.Reset();
            foreach (DeviceStatistic deviceStat in ChannelStatistic.DeviceStatistics.Values.ToList()) Statistic.Aggregate(deviceStat);
            foreach (DeviceStateInfo deviceState in ChannelStatistic.DeviceStates.Values.ToList()) Statistic.Aggregate(deviceState);
            RefreshPausedState();
            // Increased rather than assigned, so the 30-minute error count adds to whatever the
            // aggregation left in EventCount.
            Statistic.EventCount += ChannelStatistic.ErrorCountLast30Min;
            Statistic.RefreshElapsedValues(); 
            Statistic.ResumeNotifications();
        }

        /// <summary>
        /// Only announces IsPaused; its getter recomputes the value on the next read.
        /// </summary>
        public void RefreshPausedState() {
            RaisePropertyChanged("IsPaused");
        }

        public StatisticEntity HoveredStatistic {
            get { return m_HoveredStatistic; }
            set {
                if (ReferenceEquals(m_HoveredStatistic, value)) return;
                m_HoveredStatistic = value;
                RaisePropertyChanged("HoveredStatistic");
            }
        }

        public bool IsChartHovered {
            get { return m_IsChartHovered; }
            set {
                if (m_IsChartHovered != value) {
                    m_IsChartHovered = value; 
                    RaisePropertyChanged("IsChartHovered");
                }
            }
        }

        public int ChartTimeSpan {
            get { return m_ChartTimeSpan; }
            set {
                if (m_ChartTimeSpan == value) return;
                m_ChartTimeSpan = value;
                RaisePropertyChanged("ChartTimeSpan");
            }
        }
        
        /// <summary>
        /// Takes one chart sample per call from the current Statistic, so RefreshStatistics should
        /// run first for the sample to be current. It then recomputes MaxStatValue and the five
        /// average strings over the whole window.
        /// </summary>
        public void UpdateGraphs() {
            SpeedStats.BeginUpdate();

            StatisticEntity stats = Statistic.Clone();
            // Once a previous call has recorded Statistic in m_LastAddedStat, the clone is stamped
            // with the current UTC time instead of its copied measurement time; on the first call
            // only a MinValue time is replaced.
            if (m_LastAddedStat != null && ReferenceEquals(m_LastAddedStat, Statistic)) stats.MeasurementDateTime = DateTime.UtcNow;
            if (stats.MeasurementDateTime == DateTime.MinValue) stats.MeasurementDateTime = DateTime.UtcNow;
            m_LastAddedStat = Statistic;
            SpeedStats.Add(stats);
            // The 61st add drops the oldest sample, so the window never holds more than 60.
            if (SpeedStats.Count > 60) SpeedStats.RemoveAt(0);
            
            // adjust speeds based upon current scale
            int scale = 1;
            // Speeds are treated as per second and multiplied into the chosen unit. Example:
            // msg_hour gives 3600 and "hr", so a 5 per second average prints as 18,000/hr, with
            // grouping from the current culture. Any scale not listed, including msg_sec, keeps 1
            // and "s".
            string descriptor = "s";
            switch (m_ServerVm.MsgProcScale) {
                case MessageProcessingScale.msg_min:
                    scale = 60;
                    descriptor = "min";
                    break;
                case MessageProcessingScale.msg_hour:
                    scale = 3600;
                    descriptor = "hr";
                    break;
                case MessageProcessingScale.msg_day:
                    scale = 86400;
                    descriptor = "day";
                    break;
            }

            // determine maximum stat value
            int maxProc = 0;
            int maxQueue = 0;
            int maxErrored = 0;
            int maxFiltered = 0;
            int maxTotal = 0;
            // Per-series peaks across every sample; the total series is each sample's sum of the
            // four speeds, so its peak can exceed every single series peak.
            foreach (StatisticEntity stat in SpeedStats) {
                maxProc = Math.Max(maxProc, stat.ProcessSpeed);
                maxQueue = Math.Max(maxQueue, stat.QueueSpeed);
                maxErrored = Math.Max(maxErrored, stat.ErrorSpeed);
                maxFiltered = Math.Max(maxFiltered, stat.FilterSpeed);
                maxTotal = Math.Max(maxTotal, stat.ProcessSpeed + stat.QueueSpeed + stat.ErrorSpeed + stat.FilterSpeed);
            }

            // Hidden series count as 0 so they do not raise the chart ceiling.
            int maxP = IsProcessedLineVisible ? maxProc : 0;
            int maxQ = IsQueuedLineVisible ? maxQueue : 0;
            int maxE = IsErroredLineVisible ? maxErrored : 0;
            int maxF = IsFilteredLineVisible ? maxFiltered : 0;
            int maxT = IsTotalLineVisible ? maxTotal : 0;
            // The lambda ignores s, so Max returns the largest visible peak, which is then scaled;
            // the window is not empty because a sample was just added. Example: processed peak 10,
            // queued peak 25 but hidden, others 0, scale 60 gives 600. With every line hidden the
            // ceiling is 0.
            MaxStatValue = SpeedStats.Max(s => Math.Max(Math.Max(Math.Max(Math.Max(maxP, maxQ), maxF), maxE), maxT)) * scale;

            SpeedStats.EndUpdate();

            // set averages
            double procAvg = SpeedStats.Average(s => s.ProcessSpeed) * scale;
            // Averages cover every sample in the window regardless of line visibility and are
            // scaled like the peaks; N0 rounds to whole numbers. Example: processing speeds 2 and
            // 4 at msg_min give 3 × 60 = 180, shown as "180/min".
            ProcessingSpeedAverage = String.Format("{0}/{1}", procAvg.ToString("N0"), descriptor);
            double queAvg = SpeedStats.Average(s => s.QueueSpeed) * scale;
            QueueSpeedAverage = String.Format("{0}/{1}", queAvg.ToString("N0"), descriptor);
            double fltAvg = SpeedStats.Average(s => s.FilterSpeed) * scale;
            FilterSpeedAverage = String.Format("{0}/{1}", fltAvg.ToString("N0"), descriptor);
            double errAvg = SpeedStats.Average(s => s.ErrorSpeed) * scale;
            ErrorSpeedAverage = String.Format("{0}/{1}", errAvg.ToString("N0"), descriptor);
            // Sums the four unrounded averages before formatting, so it can differ by one from
            // adding the four displayed figures.
            TotalSpeedAverage = String.Format("{0}/{1}", (procAvg + queAvg + fltAvg + errAvg).ToString("N0"), descriptor);

        }

        public DeferrableObservableCollection<StatisticEntity> SpeedStats {
            get { return m_SpeedStats ?? (m_SpeedStats = new DeferrableObservableCollection<StatisticEntity>()); }
        }

        public int MaxStatValue {
            get { return m_MaxStatValue; }
            set {
                if (m_MaxStatValue != value) {
                    m_MaxStatValue = value;
                    RaisePropertyChanged("MaxStatValue");
                }
            }
        }

        public bool IsProcessedLineVisible {
            get { return m_IsProcessedLineVisible; }
            set {
                if (m_IsProcessedLineVisible != value) {
                    m_IsProcessedLineVisible = value;
                    RaisePropertyChanged("IsProcessedLineVisible");
                }
            }
        }

        public bool IsQueuedLineVisible {
            get { return m_IsQueuedLineVisible; }
            set {
                if (m_IsQueuedLineVisible != value) {
                    m_IsQueuedLineVisible = value;
                    RaisePropertyChanged("IsQueuedLineVisible");
                }
            }
        }

        public bool IsFilteredLineVisible {
            get { return m_IsFilteredLineVisible; }
            set {
                if (m_IsFilteredLineVisible != value) {
                    m_IsFilteredLineVisible = value;
                    RaisePropertyChanged("IsFilteredLineVisible");
                }
            }
        }

        public bool IsErroredLineVisible {
            get { return m_IsErroredLineVisible; }
            set {
                if (m_IsErroredLineVisible != value) {
                    m_IsErroredLineVisible = value;
                    RaisePropertyChanged("IsErroredLineVisible");
                }
            }
        }

        public bool IsTotalLineVisible {
            get { return m_IsTotalLineVisible; }
            set {
                if (m_IsTotalLineVisible != value) {
                    m_IsTotalLineVisible = value;
                    RaisePropertyChanged("IsTotalLineVisible");
                }
            }
        }

        public ICommand ToggleLineVisibilityCommand {
            get { return m_ToggleLineVisibilityCommand ?? (m_ToggleLineVisibilityCommand = new RelayCommand(ToggleLineVisibility, p => true)); }
        }

        /// <summary>
        /// The parameter is one letter in any case: P processed, Q queued, E errored, F filtered, T
        /// total. Other values do nothing, and a null parameter throws at ToString. Only the flag
        /// changes; MaxStatValue follows on the next UpdateGraphs.
        /// </summary>
        private void ToggleLineVisibility(object param) {
            string paramString = param.ToString().ToUpperInvariant();
            switch (paramString) {
                case "P":
                    IsProcessedLineVisible = !IsProcessedLineVisible;
                    break;
                case "Q":
                    IsQueuedLineVisible = !IsQueuedLineVisible;
                    break;
                case "E":
                    IsErroredLineVisible = !IsErroredLineVisible;
                    break;
                case "F":
                    IsFilteredLineVisible = !IsFilteredLineVisible;
                    break;
                case "T":
                    IsTotalLineVisible = !IsTotalLineVisible;
                    break;
            }
        }

        /// <summary>
        /// Changes of 0.1 or less are ignored: going from 5.0 to 5.08 keeps 5.0 and raises nothing,
        /// while going to 5.2 updates and notifies.
        /// </summary>
        public double ChartOffset {
            get { return m_ChartOffset; }
            set {
                if (Math.Abs(m_ChartOffset - value) > .1) {
                    m_ChartOffset = value;
                    RaisePropertyChanged("ChartOffset");
                }
            }
        }

        public string ProcessingSpeedAverage {
            get { return m_ProcessingSpeedAverage; }
            set {
                if (m_ProcessingSpeedAverage != value) {
                    m_ProcessingSpeedAverage = value;
                    RaisePropertyChanged("ProcessingSpeedAverage");
                }
            }
        }

        public string QueueSpeedAverage {
            get { return m_QueueSpeedAverage; }
            set {
                if (m_QueueSpeedAverage != value) {
                    m_QueueSpeedAverage = value;
                    RaisePropertyChanged("QueueSpeedAverage");
                }
            }
        }

        public string FilterSpeedAverage {
            get { return m_FilterSpeedAverage; }
            set {
                if (m_FilterSpeedAverage != value) {
                    m_FilterSpeedAverage = value;
                    RaisePropertyChanged("FilterSpeedAverage");
                }
            }
        }

        public string ErrorSpeedAverage {
            get { return m_ErrorSpeedAverage; }
            set {
                if (m_ErrorSpeedAverage != value) {
                    m_ErrorSpeedAverage = value;
                    RaisePropertyChanged("ErrorSpeedAverage");
                }
            }
        }

        public string TotalSpeedAverage {
            get { return m_TotalSpeedAverage; }
            set {
                if (m_TotalSpeedAverage != value) {
                    m_TotalSpeedAverage = value;
                    RaisePropertyChanged("TotalSpeedAverage");
                }
            }
        }
        #endregion //Public Interface

        public long StatisticsVersion { get; set; }

        /// <summary>
        /// Every field is wrapped in double quotes, and quotes inside text values are doubled. The
        /// field order defines the export columns and must match any header. The row ends with CRLF
        /// and has no trailing delimiter. Tab must be set, or this throws.
        /// </summary>
        public string GetAsDelimited(char delimiter) {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("\"{0}\"{1}", EscapeQuotes(ChannelStatistic.ChannelName), delimiter);
            builder.AppendFormat("\"{0}\"{1}", ChannelStatistic.ActualStateTypeCode, delimiter);
            builder.AppendFormat("\"{0}\"{1}", EscapeQuotes(Tab.Group.GroupEntity.Name), delimiter);
            builder.AppendFormat("\"{0}\"{1}", EscapeQuotes(Tab.TabEntity.Name), delimiter);
            builder.AppendFormat("\"{0}\"{1}", Tab.Group.GroupEntity.ApplicationServer.MachineName, delimiter);
            // AppendFormat without a provider formats the numbers and dates below with the current
            // culture.
            builder.AppendFormat("\"{0}\"{1}", ChannelStatistic.ErrorCountLast30Min, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.Queued, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.Processed, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.Errored, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.Filtered, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.ProcessSpeed, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.LastQueuedDateTime, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.LastProcessedDateTime, delimiter);
            builder.AppendFormat("\"{0}\"{1}", Statistic.LastErroredDateTime, delimiter);
            builder.AppendFormat("\"{0}\"\r\n", EscapeQuotes(Statistic.LastError));

            return builder.ToString();
        }

        /// <summary>
        /// Convert.ToString returns an empty string for null, so a null value exports as an empty
        /// quoted field. Example: He said "hi" becomes He said ""hi"".
        /// </summary>
        private static string EscapeQuotes(object value) {
            return Convert.ToString(value).Replace("\"", "\"\"");
        }
    }
}
