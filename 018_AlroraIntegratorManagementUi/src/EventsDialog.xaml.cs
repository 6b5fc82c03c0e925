/*
 * Backs a WPF window that lists alerts fetched from the hub, with filters, paging, clearing and
 * export to a text file. The window is its own DataContext. The setters for agent, device,
 * severity and any non-custom date range each start a fresh query through QueryForEvents, which
 * builds a FindAlertsRequest in ReadQueryParameters and sends it through
 * MainWindowVm.ConnectionManager.Hub. Paging state lives in the static m_QueryHistory list, and
 * m_IsQuerying drops any query started while another is still running. The clear commands send a
 * DeleteAlertsRequest built from the current selection and then query again; export pages forward
 * through all results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;
using Alrora.Share;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.IO;
using System.Linq;

namespace Alrora.Integrator.ManagementUi
{
    public partial class EventsDialog : WindowBase
    {
        private readonly MainWindowVm m_MainWindowVm;
        private string m_FilterEventId = string.Empty;
        /// <summary>
        /// Holds the paging ids of the pages visited: a leading 0 followed by the highest AlertId
        /// of each page loaded. It is static, so every EventsDialog instance reads and changes the
        /// same list.
        /// </summary>
        public static readonly List<long> m_QueryHistory = new List<long>();
        private string m_FilterEvent = string.Empty;
        /// <summary>
        /// Set only while a hub call is in flight; QueryForEvents returns at once while it is true,
        /// so a second query started during that time is dropped, not queued.
        /// </summary>
        private bool m_IsQuerying = false;
        private RelayCommand m_PreviousQueryCommand;
        private RelayCommand m_NextQueryCommand;
        private RelayCommand m_OpenLogFolderCommand;
        private RelayCommand m_GetEventsCommand;
        private List<Alert> m_Events;
        private Alert m_SelectedEvent;
        private List<string> m_SeveritiesWithAll;
        private List<string> m_Severities;
        private string m_NotifyText;
        private DateRangesWithCustom m_SelectedDateRange;
        private RemoteAgentVm m_SelectedRemoteAgent;
        private DateTime m_CustomDateRangeStart;
        private DateTime m_CustomDateRangeEnd;
        private ChannelVm m_SelectedChannel;
        private DeviceVm m_SelectedDevice;
        private string m_SelectedSeverity;
        private ChannelVm m_ClearEventsChannelFilter;
        /// <summary>
        /// "All" means no severity filter. Any other value is parsed into EventSeverity when events
        /// are cleared.
        /// </summary>
        private string m_ClearSeverity = "All";
        /// <summary>
        /// Starts at 30; the ClearOlderThanDays setter rejects negative values.
        /// </summary>
        private int m_ClearOlderThanDays = 30;
        private RelayCommand m_ShowClearEventsPanelCommand;
        private RelayCommand m_ClearEventsCommand;
        private RelayCommand m_ClearAllEventsCommand;
        private RelayCommand m_ClearTodayEventsCommand;
        private Visibility m_ClearPanelVisibility = Visibility.Collapsed;
        private bool m_IsExporting = false;
        private RelayCommand m_ExportEventsCommand;

        public EventsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window binds to itself, and all initial selections are made with SuspendQuerying
        /// set. Each of those setters would otherwise start its own query. After that, exactly one
        /// first-page query runs.
        /// </summary>
        public EventsDialog(MainWindowVm mainWindowVm)
            : this()
        {
            m_MainWindowVm = mainWindowVm;
            DataContext = this;
            SuspendQuerying = true;

            // Even while suspended, this setter can still call LoadChannelsAsync if the agent has
            // no real channels loaded yet; only the query is skipped.
            SelectedRemoteAgent = mainWindowVm.AllRemoteAgent;
            // The custom range defaults to the two days before today through today, at local
            // midnight. Only the Custom date range reads it.
            CustomDateRangeStart = DateTime.Now.Date.AddDays(-2);
            CustomDateRangeEnd = DateTime.Now.Date;
            SelectedDateRange = DateRangesWithCustom.Today;
            SelectedSeverity = "All";

            SuspendQuerying = false;

            QueryForEvents(true, false);
        }

        /// <summary>
        /// Scrolls the selected row into view, for example after a query sets SelectedEvent to the
        /// first result.
        /// </summary>
        private void EventsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid eventsGrid = sender as DataGrid;
            if (eventsGrid == null || eventsGrid.SelectedItem == null)
                return;

            eventsGrid.ScrollIntoView(eventsGrid.SelectedItem);
        }

        public MainWindowVm MainWindowVm
        {
            get { return m_MainWindowVm; }
        }

        public ICommand PreviousQueryCommand
        {
            get
            {
                // Passing isNewQuery false and isForwardQuery false makes ReadQueryParameters step
                // back one page in m_QueryHistory.
                return m_PreviousQueryCommand ??
                       (m_PreviousQueryCommand = new RelayCommand(p => QueryForEvents(false, false), p => true));
            }
        }

        public ICommand NextQueryCommand
        {
            get
            {
                // Enabled only when the current page holds exactly 1000 alerts, the MaxCount sent
                // in every request. A shorter page is taken to be the last one.
                return m_NextQueryCommand ?? (m_NextQueryCommand = new RelayCommand(p => QueryForEvents(false, true),
                                                                                    p =>
                                                                                    Events != null &&
                                                                                    Events.Count == 1000));
            }
        }

        public ICommand OpenLogFolderCommand
        {
            get
            {
                return m_OpenLogFolderCommand ??
                       (m_OpenLogFolderCommand =
                        new RelayCommand(p => Process.Start(AssemblyResolver.LogDirectory), p => true));
            }
        }

        public ICommand GetEventsCommand
        {
            get
            {
                // Starts a first-page query with the current filters. It is disabled while a query
                // runs. This is the only query trigger for a Custom date range, because editing
                // the custom dates does not query.
                return m_GetEventsCommand ?? (m_GetEventsCommand = new RelayCommand(p => QueryForEvents(true, false),
                                                                                    p => !m_IsQuerying));
            }
        }
        /// <summary>
        /// Flow: build the request, which also updates m_QueryHistory; send it; attach RemoteAgent
        /// objects to the alerts; publish the list; record the page's highest AlertId for paging.
        /// Errors, including a bad severity string or a duplicate agent key in ToDictionary, are
        /// shown in an error dialog. The finally block always releases the m_IsQuerying flag.
        /// </summary>
        public async Task QueryForEvents(bool isNewQuery, bool isForwardQuery)
        {
            if (SuspendQuerying)
                return;

            if (m_IsQuerying)
                return;

            FindAlertsResponse response = null;
            Dictionary<Guid, RemoteAgentVm> remoteAgents = null;
            FindAlertsRequest request = null;

            try
            {
                // This runs before m_IsQuerying is set, and it already rewrites m_QueryHistory. A
                // failed or null response therefore leaves the history changed with no entry added
                // for the new page.
                request = ReadQueryParameters(isNewQuery, isForwardQuery);
                NotifyText = "Querying...";
                m_IsQuerying = true;
                response = await MainWindowVm.ConnectionManager.Hub.FindAlertsAsync(request);

                // A null response leaves Events, NotifyText and the history entry as they were;
                // the finally block still clears m_IsQuerying.
                if (response == null)
                    return;

                // Only authorized, non-deleted real agents are mapped; the placeholder "all
                // agents" entry is left out. Alerts from agents not in this map keep their
                // RemoteAgent unset.
                remoteAgents = MainWindowVm.RemoteAgents.Where(r => !r.RemoteAgent.IsDeleted && r.RemoteAgent.IsAuthorized && !r.IsAllRemoteAgent).ToDictionary(r => r.RemoteAgent.RemoteAgentKey, r => r);

                foreach (Alert alert in response.Alerts)
                {
                    RemoteAgentVm remoteAgent;
                    if (remoteAgents.TryGetValue(alert.RemoteAgentKey, out remoteAgent))
                    {
                        alert.RemoteAgent = remoteAgent.RemoteAgent;
                    }
                }

                // ToList always produces a new list, so the Events setter raises PropertyChanged
                // even when the results are the same. ExportEvents relies on the new reference to
                // detect that a page was loaded.
                Events = response.Alerts.ToList();
                if (response.Alerts.Any())
                    m_QueryHistory.Add(response.Alerts.Max(a => a.AlertId));
                NotifyText = Events.Any() ? string.Empty : "No Events";
                // Selecting the first alert, or null when empty, also drives
                // EventsGrid_SelectionChanged to scroll it into view.
                SelectedEvent = Events.FirstOrDefault();
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
            finally
            {
                m_IsQuerying = false;
            }
        }

        /// <summary>
        /// Turns the current filters into a request and updates the shared m_QueryHistory for
        /// paging. A new query resets the history to [0]. A forward query pages from the last
        /// recorded id. A backward query goes back to the id three entries from the end and drops
        /// the later entries. SelectedRemoteAgent must not be null here, because its members are
        /// read without a check.
        /// </summary>
        private FindAlertsRequest ReadQueryParameters(bool isNewQuery, bool isForwardQuery)
        {
            // "All" and the all-channel or all-device placeholders become null keys. Other
            // severity strings must match EventSeverity member names, or Enum.Parse throws and
            // QueryForEvents reports the error.
            FindAlertsRequest findAlertsRequest = new FindAlertsRequest
                                                      {
                                                          MaxCount = 1000,
                                                          StartDateTimeRange = StartDate,
                                                          EndDateTimeRange = EndDate,
                                                          Severity = SelectedSeverity == "All"
                                                                         ? null
                                                                         : (EventSeverity?)
                                                                            Enum.Parse(typeof(EventSeverity),
                                                                                       SelectedSeverity),
                                                          RemoteAgentKey =
                                                              SelectedRemoteAgent.IsAllRemoteAgent
                                                                  ? null
                                                                  : new Guid?(
                                                                        SelectedRemoteAgent.RemoteAgent.
                                                                            RemoteAgentKey),
                                                          ChannelKey =
                                                              SelectedChannel == null || SelectedChannel.IsAllChannel
                                                                  ? null
                                                                  : new Guid?(SelectedChannel.ChannelKey),
                                                          DeviceKey =
                                                              SelectedDevice == null || SelectedDevice.IsAllDevice
                                                                  ? null
                                                                  : new Guid?(SelectedDevice.DeviceKey)
                                                      };
            int eventId;
            // FilterEventId is applied only when it parses as an int; empty or non-numeric text
            // adds no event filter.
            if (int.TryParse(FilterEventId, out eventId))
            {
                findAlertsRequest.EventId = eventId;
            }

            if (!isNewQuery)
            {
                if (isForwardQuery)
                {
                    // Example: with history [0, 500], the request pages from 500. If the history
                    // is only [0], no PagingId is set and the first page is fetched again.
                    if (m_QueryHistory.Last() != 0)
                        findAlertsRequest.PagingId = m_QueryHistory.Last();
                }
                else
                {
                    // Example: with history [0, 500, 900], showing page two, index is 0. PagingId
                    // becomes 0 and the list is cut to [0]. The response then adds the first
                    // page's maximum again, giving [0, 500].
                    if (m_QueryHistory.Count > 2)
                    {
                        int index = m_QueryHistory.Count - 3;
                        findAlertsRequest.PagingId = m_QueryHistory[index];
                        for (int i = m_QueryHistory.Count - 1; i > index; i--)
                        {
                            m_QueryHistory.RemoveAt(i);
                        }
                    }
                    else
                    {
                        // With two or fewer entries there is no earlier page, so the history
                        // resets and PagingId stays unset, as for a new query.
                        m_QueryHistory.Clear();
                        m_QueryHistory.Add(0);

                    }
                }
            }
            else
            {
                m_QueryHistory.Clear();
                m_QueryHistory.Add(0);
            }

            return findAlertsRequest;
        }

        /// <summary>
        /// While true, QueryForEvents does nothing; the constructor uses it to batch its initial
        /// property sets.
        /// </summary>
        public bool SuspendQuerying { get; set; }

        public List<Alert> Events
        {
            // Never returns null. An empty list is created on first read, so bindings and the
            // command predicates can call Count and Any safely.
            get { return m_Events ?? (m_Events = new List<Alert>()); }
            set
            {
                if (m_Events != value)
                {
                    m_Events = value;
                    RaisePropertyChanged("Events");
                }
            }
        }

        public Alert SelectedEvent
        {
            get { return m_SelectedEvent; }
            set
            {
                if (m_SelectedEvent != value)
                {
                    m_SelectedEvent = value;
                    RaisePropertyChanged("SelectedEvent");
                }
            }
        }

        public List<string> SeveritiesWithAll
        {
            // Values offered where "All" is allowed. The non-"All" strings are parsed into
            // EventSeverity by name elsewhere in this class, so they must match that enum.
            get { return m_SeveritiesWithAll ?? (m_SeveritiesWithAll = new List<string> { "All", "Info", "Warning", "Error", "Fatal" }); }
        }

        public List<string> Severities
        {
            get { return m_Severities ?? (m_Severities = new List<string> { "Info", "Warning", "Error", "Fatal" }); }
        }

        public string NotifyText
        {
            get { return m_NotifyText; }
            set
            {
                if (m_NotifyText != value)
                {
                    m_NotifyText = value;
                    RaisePropertyChanged("NotifyText");
                }
            }
        }

        public DateRangesWithCustom SelectedDateRange
        {
            get { return m_SelectedDateRange; }
            // Picking a fixed range queries at once. Picking Custom does not, so the user can set
            // the custom dates first and then run GetEventsCommand.
            set
            {
                if (m_SelectedDateRange != value)
                {
                    m_SelectedDateRange = value;
                    RaisePropertyChanged("SelectedDateRange");
                    if (m_SelectedDateRange != DateRangesWithCustom.Custom)
                        QueryForEvents(true, false);
                }
            }
        }

        /// <summary>
        /// Gives the UTC lower bound for the selected range. Today and Last_2_Days start at local
        /// midnight. Last_7_Days and Last_30_Days subtract 6 or 29 days from the current time,
        /// keeping its time of day. Any other value means no lower bound.
        /// </summary>
        private DateTime? StartDate
        {
            get
            {
                switch (SelectedDateRange)
                {
                    case DateRangesWithCustom.Custom:
                        return CustomDateRangeStart.ToUniversalTime();
                    case DateRangesWithCustom.Today:
                        return DateTime.Now.Date.ToUniversalTime();
                    case DateRangesWithCustom.Last_2_Days:
                        // Two days means yesterday's local midnight onward, so today counts as one
                        // of the two days.
                        return DateTime.Now.Date.AddDays(-1).ToUniversalTime();
                    case DateRangesWithCustom.Last_7_Days:
                        return DateTime.Now.AddDays(-6).ToUniversalTime();
                    case DateRangesWithCustom.Last_30_Days:
                        return DateTime.Now.AddDays(-29).ToUniversalTime();
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Only the Custom range has an upper bound. Adding one day to the end date makes the whole
        /// end day count: an end date at local midnight becomes the next midnight, converted to
        /// UTC.
        /// </summary>
        private DateTime? EndDate
        {
            get
            {
                if (SelectedDateRange != DateRangesWithCustom.Custom)
                    return null;

                return CustomDateRangeEnd.AddDays(1).ToUniversalTime();
            }
        }

        public RemoteAgentVm SelectedRemoteAgent
        {
            get { return m_SelectedRemoteAgent; }
            set
            {
                // Compares references, so choosing another instance that represents the same agent
                // still triggers a query.
                if (!ReferenceEquals(m_SelectedRemoteAgent, value))
                {
                    m_SelectedRemoteAgent = value;
                    RaisePropertyChanged("SelectedRemoteAgent");
                    if (value != null)
                    {
                        QueryForEvents(true, false);
                        // Channels are loaded lazily. If the agent has only the "all channels"
                        // placeholder, the main view model is asked to load them; the call is not
                        // awaited.
                        if (!value.Channels.Any(c => !c.IsAllChannel))
                        {
                            MainWindowVm.LoadChannelsAsync(value);
                        }
                    }
                }
            }
        }

        public DateTime CustomDateRangeStart
        {
            get { return m_CustomDateRangeStart; }
            set
            {
                if (m_CustomDateRangeStart != value)
                {
                    m_CustomDateRangeStart = value;
                    RaisePropertyChanged("CustomDateRangeStart");
                }
            }
        }

        public DateTime CustomDateRangeEnd
        {
            get { return m_CustomDateRangeEnd; }
            set
            {
                if (m_CustomDateRangeEnd != value)
                {
                    m_CustomDateRangeEnd = value;
                    RaisePropertyChanged("CustomDateRangeEnd");
                }
            }
        }

        public ChannelVm SelectedChannel
        {
            get { return m_SelectedChannel; }
            set
            {
                // Changing the channel does not query by itself. It resets the device to the
                // channel's "all devices" entry, and that setter triggers the query.
                if (m_SelectedChannel != value)
                {
                    m_SelectedChannel = value;
                    RaisePropertyChanged("SelectedChannel");
                    // A null channel leaves SelectedDevice unchanged and runs no query.
                    if (m_SelectedChannel == null)
                        return;

                    this.SelectedDevice = m_SelectedChannel.AllDevice;
                }
            }
        }

        public DeviceVm SelectedDevice
        {
            get { return m_SelectedDevice; }
            set
            {
                if (m_SelectedDevice != value)
                {
                    m_SelectedDevice = value;
                    RaisePropertyChanged("SelectedDevice");
                    // Clearing the device to null does not query; any other device starts a new
                    // first-page query.
                    if (value != null)
                    {
                        QueryForEvents(true, false);
                    }
                }
            }
        }

        public string SelectedSeverity
        {
            get { return m_SelectedSeverity; }
            set
            {
                if (m_SelectedSeverity != value)
                {
                    m_SelectedSeverity = value;
                    RaisePropertyChanged("SelectedSeverity");
                    // Queries on every change, including a change to null. A null or unknown
                    // severity string makes Enum.Parse throw inside QueryForEvents, which shows
                    // the error dialog.
                    QueryForEvents(true, false);
                }
            }
        }

        /// <summary>
        /// Stored as text and parsed only when a request is built, so changing it does not query
        /// until GetEventsCommand runs.
        /// </summary>
        public string FilterEventId
        {
            get { return m_FilterEventId; }
            set
            {
                if (m_FilterEventId != value)
                {
                    m_FilterEventId = value;
                    RaisePropertyChanged("FilterEventId");
                }
            }
        }

        public string FilterEvent
        {
            get { return m_FilterEvent; }
            set
            {
                if (m_FilterEvent != value)
                {
                    m_FilterEvent = value;
                    RaisePropertyChanged("FilterEvent");
                }
            }
        }

        // Clear Events

        public ChannelVm ClearEventsChannelFilter
        {
            get { return m_ClearEventsChannelFilter; }
            set
            {
                // Chosen in the clear panel, separately from SelectedChannel. ClearEvents compares
                // the two to decide whether to override the channel and device keys.
                if (m_ClearEventsChannelFilter != value)
                {
                    m_ClearEventsChannelFilter = value;
                    RaisePropertyChanged("ClearEventsChannelFilter");
                }
            }
        }

        public string ClearSeverity
        {
            get { return m_ClearSeverity; }
            set
            {
                if (m_ClearSeverity != value)
                {
                    m_ClearSeverity = value;
                    RaisePropertyChanged("ClearSeverity");
                }
            }
        }

        public int ClearOlderThanDays
        {
            get { return m_ClearOlderThanDays; }
            set
            {
                if (m_ClearOlderThanDays != value)
                {
                    // Negative values throw from the setter and the stored value stays as it was.
                    // Zero is accepted.
                    if (value < 0)
                        throw new Exception("Must be greater than or equal to 0");

                    m_ClearOlderThanDays = value;
                    RaisePropertyChanged("ClearOlderThanDays");
                }
            }
        }

        public Visibility ClearPanelVisibility
        {
            get { return m_ClearPanelVisibility; }
            set
            {
                if (m_ClearPanelVisibility != value)
                {
                    m_ClearPanelVisibility = value;
                    RaisePropertyChanged("ClearPanelVisibility");
                }
            }
        }

        public ICommand ShowClearEventsPanelCommand
        {
            get
            {
                // Opens the clear panel with its channel set to the current SelectedChannel.
                // Unless the user picks another channel, ClearEvents keeps the current device
                // filter too.
                return m_ShowClearEventsPanelCommand ?? (m_ShowClearEventsPanelCommand = new RelayCommand(p =>
                                                                                                           {
                                                                                                               ClearPanelVisibility = Visibility.Visible;
                                                                                                               ClearEventsChannelFilter = SelectedChannel;
                                                                                                           }, p => true));
            }
        }

        public ICommand ClearEventsCommand
        {
            get
            {
                // Enabled only when a channel is chosen in the clear panel and the day count is
                // not negative; ClearEvents reads ClearEventsChannelFilter.ChannelName without a
                // null check.
                return m_ClearEventsCommand ?? (m_ClearEventsCommand = new RelayCommand(p =>
                                                                                        {
                                                                                            ClearEvents();
                                                                                        }, p => ClearEventsChannelFilter != null && ClearOlderThanDays >= 0));
            }
        }

        /// <summary>
        /// Asks for confirmation and then deletes through the hub. The request starts from the
        /// current agent, channel and device selection. It then narrows by age, by severity and,
        /// when the clear panel's channel differs from the selection, by that channel with no
        /// device key. Finally it hides the panel and reloads the first page.
        /// </summary>
        public async void ClearEvents()
        {
            try
            {
                if (MessageDialog.ShowFormat("Clear?", false, MessageDialogStyle.YesNo, "Clear events in channel '{0}', older than {1} days, and with severity {2}?", ClearEventsChannelFilter.ChannelName, ClearOlderThanDays, ClearSeverity) != true)
                    return;

                EventQueryRequest request = new EventQueryRequest { OlderThanDays = ClearOlderThanDays, Severity = null };

                if (ClearSeverity != "All")
                    request.Severity = (EventSeverity)Enum.Parse(typeof(EventSeverity), ClearSeverity);

                DeleteAlertsRequest alertsRequest = GetDeleteAlertsRequest();
                // When the clear panel still shows the selected channel, the keys from
                // GetDeleteAlertsRequest stay as they are, including any device. A different
                // channel replaces the channel key, or nulls it for the all-channel entry, and
                // always drops the device key.
                if (ClearEventsChannelFilter != SelectedChannel)
                {
                    alertsRequest.ChannelKey = ClearEventsChannelFilter.IsAllChannel ? (Guid?)null : ClearEventsChannelFilter.ChannelKey;
                    alertsRequest.DeviceKey = null;
                }
                alertsRequest.OlderThanDays = ClearOlderThanDays;

                if (ClearSeverity != "All")
                {
                    EventSeverity severity;
                    // TryParse is used here, so a severity string that does not match leaves
                    // Severity unset and does not throw.
                    if (Enum.TryParse(ClearSeverity, out severity))
                    {
                        alertsRequest.Severity = severity;
                    }
                }

                NotifyText = "Clearing Events...";
                await MainWindowVm.ConnectionManager.Hub.DeleteAlertsAsync(alertsRequest);

                NotifyText = string.Empty;

                ClearPanelVisibility = Visibility.Collapsed;
                // Awaited so that errors from the reload reach the catch below; the panel is
                // hidden before this.
                await QueryForEvents(true, false);
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
        }

        public ICommand ClearAllEventsCommand
        {
            get
            {
                return m_ClearAllEventsCommand ?? (m_ClearAllEventsCommand = new RelayCommand(p =>
                                                                                              {
                                                                                                  ClearAllEvents();
                                                                                              }, p => true));
            }
        }

        /// <summary>
        /// After the YesDialog confirmation, sends a delete request built only by
        /// GetDeleteAlertsRequest. It has no age or severity limits, but any concrete agent,
        /// channel or device selected in the filters is still set as a key. Then it reloads the
        /// first page.
        /// </summary>
        private async void ClearAllEvents()
        {
            try
            {
                YesDialog yesDialog = new YesDialog { MessageText = "All events (for all channels and devices) in this system will be permanently cleared! Continue?" };

                if (yesDialog.ShowDialog() != true)
                    return;

                DeleteAlertsRequest alertsRequest = GetDeleteAlertsRequest();

                NotifyText = "Clearing Events...";
                await MainWindowVm.ConnectionManager.Hub.DeleteAlertsAsync(alertsRequest);

                NotifyText = string.Empty;

                await QueryForEvents(true, false);
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
        }

        public ICommand ClearTodayEventsCommand
        {
            get
            {
                return m_ClearTodayEventsCommand ?? (m_ClearTodayEventsCommand = new RelayCommand(p =>
                                                                                                  {
                                                                                                      ClearTodaysEvents();
                                                                                                  }, p => true));
            }
        }

        /// <summary>
        /// Confirms and then deletes alerts from 24 hours before the current UTC time onward. The
        /// request is scoped by the current agent, channel and device selection. Then it reloads
        /// the first page.
        /// </summary>
        private async void ClearTodaysEvents()
        {
            try
            {
                YesDialog yesDialog = new YesDialog { MessageText = "Clear all events for today?" };

                if (yesDialog.ShowDialog() != true)
                    return;

                NotifyText = "Clearing Events...";
                DeleteAlertsRequest alertsRequest = GetDeleteAlertsRequest();
                // UtcNow minus one day is a rolling 24-hour window, not local midnight as used by
                // the Today query range.
                alertsRequest.StartDateTimeRange = DateTime.UtcNow.AddDays(-1);
                await MainWindowVm.ConnectionManager.Hub.DeleteAlertsAsync(alertsRequest);

                NotifyText = string.Empty;

                await QueryForEvents(true, false);
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
        }

        /// <summary>
        /// Maps the current selection to delete keys. A null selection or an "all" placeholder
        /// leaves that key null, so it does not narrow the delete. Callers add age, date or
        /// severity limits themselves.
        /// </summary>
        private DeleteAlertsRequest GetDeleteAlertsRequest()
        {
            DeleteAlertsRequest request = new DeleteAlertsRequest();
            if (SelectedRemoteAgent != null && !SelectedRemoteAgent.IsAllRemoteAgent)
            {
                request.RemoteAgentKey = SelectedRemoteAgent.RemoteAgent.RemoteAgentKey;
            }

            if (SelectedChannel != null && !SelectedChannel.IsAllChannel)
            {
                request.ChannelKey = SelectedChannel.ChannelKey;
            }

            if (SelectedDevice != null && !SelectedDevice.IsAllDevice)
            {
                request.DeviceKey = SelectedDevice.DeviceKey;
            }

            return request;
        }

        // Export

        public bool IsExporting
        {
            get { return m_IsExporting; }
            set
            {
                if (m_IsExporting != value)
                {
                    m_IsExporting = value;
                    RaisePropertyChanged("IsExporting");
                }
            }
        }

        public ICommand ExportEventsCommand
        {
            get
            {
                // Enabled only when the current page has at least one alert; Events never returns
                // null, so Any is safe here.
                return m_ExportEventsCommand ?? (m_ExportEventsCommand = new RelayCommand(p =>
                                                                                          {
                                                                                              ExportEvents();
                                                                                          }, p => Events.Any()));
            }
        }

        /// <summary>
        /// Asks for a file, reloads the first page and writes every page to the file. It moves
        /// forward 1000 alerts at a time until a short page comes back or a query returns without a
        /// new list. A progress bar is shown in the main window throughout. The finally block
        /// always reloads the first page and removes the bar, including when the save dialog is
        /// cancelled.
        /// </summary>
        private async void ExportEvents()
        {
            ProgressBar progressBar = WPFHelpers.CreateIndeterminateProgressBar();
            try
            {
                IsExporting = true;
                MainWindowVm.ProgressBars.Add(progressBar);

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.DefaultExt = ".txt";
                dlg.Title = "Export events to text file";
                dlg.FileName = "AlroraEvents";
                dlg.Filter = "Text Documents (*.txt)|*.txt";

                if (dlg.ShowDialog() != true)
                    return;

                // Resets paging to the first page, so the export covers all matching alerts and
                // not just the pages from the current one on.
                await QueryForEvents(true, false);

                using (StreamWriter fileWriter = new StreamWriter(new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write)))
                {
                    do
                    {
                        foreach (Alert alert in Events)
                        {
                            // Each alert becomes one tilde-separated line: id, local created time,
                            // severity, event id, text. For example, alert 42 with severity Error
                            // and event 7 gives "42~time~Error~7~text".
                            await fileWriter.WriteLineAsync(string.Format("{0}~{1}~{2}~{3}~{4}\n", alert.AlertId, alert.LocalCreatedDateTime, alert.EventSeverity, alert.EventId, alert.AlertText));
                        }

                        // A page under 1000 alerts, the request's MaxCount, is the last one, so no
                        // further forward query is sent.
                        if (Events.Count < 1000)
                            break;
                        // QueryForEvents always assigns a new list on success. An unchanged
                        // reference means it returned early, because of a null response, an error
                        // or another query in flight, so the loop stops instead of writing the
                        // same page again.
                        List<Alert> previousEvents = Events;
                        await QueryForEvents(false, true);
                        if (ReferenceEquals(Events, previousEvents))
                            break;
                    } while (true);
                }
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
            finally
            {
                // The reload is not awaited. The continuation runs on the UI synchronization
                // context whatever the reload's outcome, so the progress bar is removed and
                // IsExporting cleared even if that query fails.
                QueryForEvents(true, false).ContinueWith(r =>
                                                         {
                                                             MainWindowVm.ProgressBars.Remove(progressBar);
                                                             IsExporting = false;
                                                         }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
}
