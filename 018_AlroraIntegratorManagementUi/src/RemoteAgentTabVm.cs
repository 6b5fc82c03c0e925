/*
 * Backs the remote agent tab. It exposes a site-sorted view of the main window's remote agents,
 * narrowed by a set of text and choice filters, and it tracks the selected agent. Each filter
 * setter stores its value, raises change notification and refreshes the view, and the view's
 * predicate then reads all filters at once. Selecting an agent takes the previous agent's channels
 * out of scope and then either brings the new agent's existing channels into scope or asks the
 * agent to load them. A one-shot timer, re-armed after each run, fetches the selected agent's
 * details from the hub every five seconds and copies its counters and per-channel statistics onto
 * the view models.
 */
#region Using

using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

using Alrora.Core;
using Alrora.Integrator.Common;

#endregion

namespace Alrora.Integrator.ManagementUi
{
    public class RemoteAgentTabVm : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Supplies the remote agent list, the AllHub entry, the hub connection and the logger. The
        /// constructor dereferences it, so a null argument throws there.
        /// </summary>
        private readonly MainWindowVm m_MainWindowVm;
        /// <summary>
        /// A one-shot timer: it is created with no period and OnTimeout re-arms it itself, so only
        /// one stats fetch runs at a time.
        /// </summary>
        private readonly Timer m_StatsTimer;
        /// <summary>
        /// Built on the first read of AuthRemoteAgentsView and reused after that. Every filter
        /// setter reads that property, so the first setter call also creates the view.
        /// </summary>
        private ICollectionView m_AuthRemoteAgentsView;
        /// <summary>
        /// Filter values read by the AuthRemoteAgentsView predicate; a null, empty or whitespace
        /// string turns its test off.
        /// </summary>
        private string m_FilterSiteName;
        private RemoteConnectionState m_FilterConnectionState;
        private Integrator.Entity.Hub m_FilterSelectedHub;
        private string m_FilterKeywords;
        private string m_FilterSoftwareVersion;
        /// <summary>
        /// The count filters keep the raw text from the UI and are parsed only inside the
        /// predicate, so text that is not a whole number turns that filter off and does not fail.
        /// </summary>
        private string m_FilterInvalidChannelsCount;
        private string m_FilterRunningChannelsCount;
        private string m_FilterChannelsCount;
        private string m_FilterAlertCount;
        private string m_FilterAuthorizedBy;
        private string m_InvalidChannelStateCount;
        private string m_FilterQueuedCount;
        private string m_FilterProcessedCount;
        private string m_FilterErroredCount;
        /// <summary>
        /// Assigning this field directly would skip the channel scope changes that the
        /// SelectedRemoteAgent setter makes.
        /// </summary>
        private RemoteAgentVm m_SelectedRemoteAgent;

        #endregion

        #region Constructor

        public RemoteAgentTabVm(MainWindowVm mainWindowVm)
        {
            m_MainWindowVm = mainWindowVm;
            // Starting from MainWindowVm.AllHub keeps the hub test in the filter off until the
            // user picks a hub. The timer below fires once after 5000 ms, with its period set to
            // Timeout.Infinite, and OnTimeout re-arms it every time, even when nothing is
            // selected.
            m_FilterSelectedHub = mainWindowVm.AllHub;
            // Setup timer
            // Push stats update every 5 seconds
            m_StatsTimer = new Timer(OnTimeout, null, 5000, Timeout.Infinite);
        }

        #endregion

        #region Filter Properties

        public MainWindowVm MainWindowVm
        {
            get { return m_MainWindowVm; }
        }

        public ICollectionView AuthRemoteAgentsView
        {
            get
            {
                // The view is built once and cached, so the sort and filter attached here stay in
                // place for every later read.
                if (m_AuthRemoteAgentsView == null)
                {
                    m_AuthRemoteAgentsView = new ListCollectionView(MainWindowVm.RemoteAgents);
                    // Sorts by the nested path RemoteAgent.SiteName on each RemoteAgentVm, in
                    // ascending order.
                    m_AuthRemoteAgentsView.SortDescriptions.Add(new SortDescription("RemoteAgent.SiteName", ListSortDirection.Ascending));
                    // The predicate runs for each item whenever the view is refreshed and reads
                    // the current filter properties each time. An item is shown only if it passes
                    // every active test, and the predicate returns false at the first test that
                    // fails.
                    m_AuthRemoteAgentsView.Filter = i =>
                    {
                        // A hard cast: the source collection must hold only RemoteAgentVm items,
                        // and any other type throws here.
                        RemoteAgentVm remoteAgent = (RemoteAgentVm)i;
                        // Exclude All Remote Agent
                        if (remoteAgent.IsAllRemoteAgent || remoteAgent.RemoteAgent == null || !remoteAgent.RemoteAgent.IsAuthorized ||
                            remoteAgent.RemoteAgent.IsDeleted)
                        {
                            return false;
                        }
                        // Filter on SiteName
                        if (!string.IsNullOrWhiteSpace(FilterSiteName))
                        {
                            // A case-insensitive substring test, so the filter "ab" keeps a site
                            // named "CAB-1".
                            if (remoteAgent.RemoteAgent.SiteName.IndexOf(FilterSiteName, StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                return false;
                            }
                        }
                        // Filter on ConnectionState
                        if (FilterConnectionState != RemoteConnectionState.All)
                        {
                            // RemoteConnectionState.All turns this test off; any other value must
                            // equal the agent's state exactly.
                            if (remoteAgent.ConnectionState != FilterConnectionState)
                            {
                                return false;
                            }
                        }
                        // Filter Selected Hub
                        if (FilterSelectedHub != MainWindowVm.AllHub)
                        {
                            // Skipped while MainWindowVm.AllHub is selected; otherwise the agent's
                            // Hub must compare equal to the chosen hub.
                            if (FilterSelectedHub != remoteAgent.Hub)
                            {
                                return false;
                            }
                        }
                        // Filter on Invalid Channels Count
                        if (!string.IsNullOrWhiteSpace(FilterInvalidChannelsCount))
                        {
                            int tmp;
                            // Each numeric filter keeps only agents whose count is strictly
                            // greater than the typed number. With "2", an agent with 2 invalid
                            // channel states is dropped (2 >= 2) and one with 3 is kept. Text that
                            // does not parse, such as "2a", leaves the test off.
                            if (int.TryParse(FilterInvalidChannelsCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.InvalidChannelStateCount)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Channels Count
                        if (!string.IsNullOrWhiteSpace(FilterChannelsCount))
                        {
                            int tmp;
                            // The same strictly-greater rule applied to ChannelCount: "0" hides
                            // agents with no channels.
                            if (int.TryParse(FilterChannelsCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.ChannelCount)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Running Channels Count
                        if (!string.IsNullOrWhiteSpace(FilterRunningChannelsCount))
                        {
                            int tmp;
                            // Applied to ChannelRunningCount: "0" leaves only agents with at least
                            // one running channel.
                            if (int.TryParse(FilterRunningChannelsCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.ChannelRunningCount)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Alert Count
                        if (!string.IsNullOrWhiteSpace(FilterAlertCount))
                        {
                            int tmp;
                            // Applied to AlertCount: "5" keeps agents with 6 or more alerts.
                            if (int.TryParse(FilterAlertCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.AlertCount)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Queued Count
                        if (!string.IsNullOrWhiteSpace(FilterQueuedCount))
                        {
                            int tmp;
                            // Applied to Queued. A negative entry such as "-1" still parses, so
                            // every agent with a Queued count of zero or more passes.
                            if (int.TryParse(FilterQueuedCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.Queued)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Processed Count
                        if (!string.IsNullOrWhiteSpace(FilterProcessedCount))
                        {
                            int tmp;
                            // Applied to Processed: "100" keeps agents that have processed 101 or
                            // more.
                            if (int.TryParse(FilterProcessedCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.Processed)
                                {
                                    return false;
                                }
                            }
                        }
                        // Filter on Errored Count
                        if (!string.IsNullOrWhiteSpace(FilterErroredCount))
                        {
                            int tmp;
                            // Applied to Errored: "0" leaves only agents with at least one error.
                            if (int.TryParse(FilterErroredCount, out tmp))
                            {
                                // Test if remote agent item > our filter
                                if (tmp >= remoteAgent.RemoteAgent.Errored)
                                {
                                    return false;
                                }
                            }
                        }
                        // Software Version 
                        if (!string.IsNullOrWhiteSpace(FilterSoftwareVersion))
                        {
                            // The same case-insensitive substring test as the site name, so "4.1"
                            // also matches "14.10".
                            if (remoteAgent.RemoteAgent.SoftwareVersion.IndexOf(FilterSoftwareVersion, StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                return false;
                            }
                        }
                        // Searchs the keywords
                        if (!string.IsNullOrWhiteSpace(FilterKeywords))
                        {
                            // Keywords is searched as a single string, so a filter of several
                            // words must appear as that exact sequence and is not matched word by
                            // word.
                            if (remoteAgent.RemoteAgent.Keywords.IndexOf(FilterKeywords, StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                return false;
                            }
                        }

                        // Reached only when the agent passes every filter that is set.
                        return true;
                    };
                }
                return m_AuthRemoteAgentsView;
            }
        }

        /// <summary>
        /// Like every filter setter below, it ignores an unchanged value, stores the new one,
        /// raises PropertyChanged, and then refreshes the view. The refresh has to come after the
        /// store because the predicate reads the property and not the value passed in.
        /// </summary>
        public string FilterSiteName
        {
            get { return m_FilterSiteName; }
            set
            {
                if (m_FilterSiteName != value)
                {
                    m_FilterSiteName = value;
                    RaisePropertyChanged("FilterSiteName");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        /// <summary>
        /// Set this to RemoteConnectionState.All to show agents in any connection state.
        /// </summary>
        public RemoteConnectionState FilterConnectionState
        {
            get { return m_FilterConnectionState; }
            set
            {
                if (m_FilterConnectionState != value)
                {
                    m_FilterConnectionState = value;
                    RaisePropertyChanged("FilterConnectionState");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        /// <summary>
        /// Set this back to MainWindowVm.AllHub to clear the hub filter, because the predicate
        /// compares against that object.
        /// </summary>
        public Integrator.Entity.Hub FilterSelectedHub
        {
            get { return m_FilterSelectedHub; }
            set
            {
                if (m_FilterSelectedHub != value)
                {
                    m_FilterSelectedHub = value;
                    RaisePropertyChanged("FilterSelectedHub");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        /// <summary>
        /// The view refreshes on every change, so if the bound text box updates on each keystroke,
        /// the list is filtered again for each character.
        /// </summary>
        public string FilterKeywords
        {
            get { return m_FilterKeywords; }
            set
            {
                if (m_FilterKeywords != value)
                {
                    m_FilterKeywords = value;
                    RaisePropertyChanged("FilterKeywords");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterSoftwareVersion
        {
            get { return m_FilterSoftwareVersion; }
            set
            {
                if (m_FilterSoftwareVersion != value)
                {
                    m_FilterSoftwareVersion = value;
                    RaisePropertyChanged("FilterSoftwareVersion");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        /// <summary>
        /// Text that is not a whole number is still stored and raised to the UI; only the predicate
        /// ignores it.
        /// </summary>
        public string FilterInvalidChannelsCount
        {
            get { return m_FilterInvalidChannelsCount; }
            set
            {
                if (m_FilterInvalidChannelsCount != value)
                {
                    m_FilterInvalidChannelsCount = value;
                    RaisePropertyChanged("FilterInvalidChannelsCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterRunningChannelsCount
        {
            get { return m_FilterRunningChannelsCount; }
            set
            {
                if (m_FilterRunningChannelsCount != value)
                {
                    m_FilterRunningChannelsCount = value;
                    RaisePropertyChanged("FilterRunningChannelsCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterChannelsCount
        {
            get { return m_FilterChannelsCount; }
            set
            {
                if (m_FilterChannelsCount != value)
                {
                    m_FilterChannelsCount = value;
                    RaisePropertyChanged("FilterChannelsCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterAlertCount
        {
            get { return m_FilterAlertCount; }
            set
            {
                if (m_FilterAlertCount != value)
                {
                    m_FilterAlertCount = value;
                    RaisePropertyChanged("FilterAlertCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterAuthorizedBy
        {
            get { return m_FilterAuthorizedBy; }
            set
            {
                if (m_FilterAuthorizedBy != value)
                {
                    m_FilterAuthorizedBy = value;
                    RaisePropertyChanged("FilterAuthorizedBy");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string InvalidChannelStateCount
        {
            get { return m_InvalidChannelStateCount; }
            set
            {
                if (m_InvalidChannelStateCount != value)
                {
                    m_InvalidChannelStateCount = value;
                    RaisePropertyChanged("InvalidChannelStateCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterQueuedCount
        {
            get { return m_FilterQueuedCount; }
            set
            {
                if (m_FilterQueuedCount != value)
                {
                    m_FilterQueuedCount = value;
                    RaisePropertyChanged("FilterQueuedCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterProcessedCount
        {
            get { return m_FilterProcessedCount; }
            set
            {
                if (m_FilterProcessedCount != value)
                {
                    m_FilterProcessedCount = value;
                    RaisePropertyChanged("FilterProcessedCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        public string FilterErroredCount
        {
            get { return m_FilterErroredCount; }
            set
            {
                if (m_FilterErroredCount != value)
                {
                    m_FilterErroredCount = value;
                    RaisePropertyChanged("FilterErroredCount");
                    AuthRemoteAgentsView.Refresh();
                }
            }
        }

        #endregion

        #region Public Properties

        public RemoteAgentVm SelectedRemoteAgent
        {
            get { return m_SelectedRemoteAgent; }
            set
            {
                if (m_SelectedRemoteAgent != value)
                {
                    // The previous agent's channels leave scope before the field is overwritten,
                    // because this is the last point where it is still referenced here. The first
                    // selection, when the old value is null, skips this step.
                    if (m_SelectedRemoteAgent != null)
                    {
                        // Remove channels from scope based on previously selected remote agent state
                        SetChannelsInScope(m_SelectedRemoteAgent, false);
                    }

                    m_SelectedRemoteAgent = value;
                    RaisePropertyChanged("SelectedRemoteAgent");
                    // Only a real channel (IsAllChannel false) counts as loaded, so an empty list,
                    // or one holding only an All entry, goes to LoadChannels instead. The scope
                    // call is made only in the already-loaded branch, and ServerDateTime is reset
                    // only after a load. Setting null clears the selection and brings nothing into
                    // scope.
                    if (m_SelectedRemoteAgent != null)
                    {
                        // Check if channels already loaded or not
                        if (m_SelectedRemoteAgent.Channels.Any(c => !c.IsAllChannel))
                        {
                            // Channels already loaded, add in scope
                            SetChannelsInScope(m_SelectedRemoteAgent, true);
                        }
                        else
                        {
                            // Build channels
                            m_SelectedRemoteAgent.LoadChannels();
                            // Invalidate Server Date to force refresh
                            m_SelectedRemoteAgent.ServerDateTime = DateTime.MinValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both the leave path and the enter path in SelectedRemoteAgent reach
        /// RemoteAgentVm.SetChannelScope through this one call.
        /// </summary>
        private void SetChannelsInScope(RemoteAgentVm remoteAgentVm, bool inScope)
        {
            remoteAgentVm.SetChannelScope(inScope);
        }

        #endregion

        /// <summary>
        /// The timer callback runs on a thread-pool thread. It reads the selection once, so if the
        /// user picks another agent while the request is in flight, the reply still goes to the
        /// agent it was requested for. Because it is async void, the timer gets control back at the
        /// first await. The re-arming finally block runs only after the request and the updates
        /// finish, so the next fetch starts five seconds after this one ends and fetches never
        /// overlap.
        /// </summary>
        private async void OnTimeout(object state)
        {
            // Stop Timer
            m_StatsTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // Grab everything we need
            RemoteAgentVm currentRemoteAgent = SelectedRemoteAgent;

            // The outer try/finally re-arms the timer even if logging the failure throws; without
            // it, one error would stop stats updates for good, because the timer is one-shot.
            try // Protect Timer
            {
                // Any exception from the request or the updates becomes a warning, so a failed
                // call costs one cycle and the next tick tries again.
                try // Protect loop
                {
                    // If we have remote agent
                    if (currentRemoteAgent != null)
                    {
                        // With no selection the whole body is skipped and only the timer is
                        // re-armed. The request is keyed by the selected agent's RemoteAgentKey.
                        GetRemoteAgentDetailResponse remoteAgentDetail = await m_MainWindowVm.ConnectionManager.Hub.GetRemoteAgentDetailAsync(new GetRemoteAgentDetailRequest(currentRemoteAgent.RemoteAgent.RemoteAgentKey));
                        // A null response, or one without an agent, changes nothing this cycle.
                        if (remoteAgentDetail != null && remoteAgentDetail.RemoteAgent != null)
                        {
                            // Get remote agent entity
                            Integrator.Entity.RemoteAgent re = remoteAgentDetail.RemoteAgent;
                            // We now have details, update counter, channel values
                            currentRemoteAgent.RemoteAgent.AlertCount = re.AlertCount;
                            // Counters are copied field by field onto the existing RemoteAgent
                            // entity instead of replacing it, so the list item and its bindings
                            // keep the same object.
                            currentRemoteAgent.RemoteAgent.ChannelCount = re.ChannelCount;
                            currentRemoteAgent.RemoteAgent.ChannelRunningCount = re.ChannelRunningCount;
                            currentRemoteAgent.RemoteAgent.Errored = re.Errored;
                            currentRemoteAgent.RemoteAgent.InvalidChannelStateCount = re.InvalidChannelStateCount;
                            currentRemoteAgent.RemoteAgent.NetworkRateInBytesPerSecond = re.NetworkRateInBytesPerSecond;
                            currentRemoteAgent.RemoteAgent.Processed = re.Processed;
                            currentRemoteAgent.RemoteAgent.Queued = re.Queued;
                            currentRemoteAgent.RemoteAgent.IsProduction = re.IsProduction;
                            currentRemoteAgent.RemoteAgent.IsDeleted = re.IsDeleted;
                            currentRemoteAgent.RemoteAgent.LastAlertDateTime = re.LastAlertDateTime;
                            currentRemoteAgent.RemoteAgent.LastConnectionDateTime = re.LastConnectionDateTime;
                            currentRemoteAgent.RemoteAgent.LastErroredDateTime = re.LastErroredDateTime;
                            currentRemoteAgent.RemoteAgent.LastHeartbeatDateTime = re.LastHeartbeatDateTime;
                            // ServerDateTime comes from the response itself and not from the agent
                            // entity; it replaces the DateTime.MinValue set when the channels were
                            // loaded.
                            currentRemoteAgent.ServerDateTime = remoteAgentDetail.ServerDateTime;
                            currentRemoteAgent.RemoteAgent.LastStatsReceiveRateInBytesPerSecond = re.LastStatsReceiveRateInBytesPerSecond;
                            // Update channels
                            foreach (var cStat in re.Channels)
                            {
                                // Get Channel to update
                                var c = currentRemoteAgent.Channels.FirstOrDefault(ch => ch.ChannelKey == cStat.ChannelKey);
                                // Stats are matched to channel view models by ChannelKey, and a
                                // stat for a channel that is not in Channels, such as one not
                                // loaded yet, is skipped.
                                if (c != null)
                                {
                                    // State and counters are written onto the existing channel
                                    // entity in place.
                                    c.Channel.ActualState = cStat.ActualState;
                                    c.Channel.RequestedState = cStat.RequestedState;
                                    c.Channel.AlertCount = cStat.AlertCount;
                                    c.Channel.Errored = cStat.Errored;
                                    c.Channel.LastAlertDateTime = cStat.LastAlertDateTime;
                                    c.Channel.LastErroredDateTime = cStat.LastErroredDateTime;
                                    c.Channel.LastProcessedDateTime = cStat.LastProcessedDateTime;
                                    c.Channel.LastQueuedDateTime = cStat.LastQueuedDateTime;
                                    c.Channel.Processed = cStat.Processed;
                                    c.Channel.Queued = cStat.Queued;
                                    c.Channel.Errored = cStat.Errored;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The warning carries the exception chain text, and control then goes on to
                    // the finally block that re-arms the timer.
                    m_MainWindowVm.Logger.WarnFormat(5726, "Failed to integrate channel statistics: {0}", ex.GetExceptionChain(false));
                }
            }
            finally
            {
                // Resume timer
                m_StatsTimer.Change(5000, Timeout.Infinite);
            }
        }
    }
}
