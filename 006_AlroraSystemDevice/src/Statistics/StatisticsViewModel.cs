/*
 * Drives a statistics chart for the channels of one channel group. It loads the group's channels
 * from the proxy host and lets the user choose channels, a metric, an event severity and a date
 * range; changing any of these redraws the chart. A redraw runs CreateGraph, then GetData, which
 * fills per-channel caches of statistics and events and only asks the server for time spans
 * outside what is cached. It then calls the selected metric's own CreateGraph and, when asked,
 * ZoomToData to fit the Y axis. The _processing flag makes CreateGraph do nothing while
 * ScheduleReChart or ZoomToData change several properties in a row, and a one-minute timer redraws
 * through the application dispatcher.
 */
using System;
using System.Timers;
using System.Windows.Input;
using Alrora.Core;
using Alrora.SystemDevice.Statistics;
using Alrora.Share;
using Alrora.Queue.Entity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Alrora.Share.Entity;
using System.Linq;
using Alrora.Share.Logger;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using MsgEntity = Alrora.Queue.Entity;
using System.Windows.Media;
using System.Windows.Controls;

namespace Alrora.SystemDevice.Statistics
{
    /// <summary>
    /// Holds the chart, its legend, the caches and every user choice, and exposes them to bindings
    /// and to the metrics, which get this instance passed in.
    /// </summary>
    public class StatisticsViewModel : ViewModelBase
    {
        private readonly StatisticsConfiguration _config;
        private readonly ChartPlotter _plotter;
        private readonly UIElement _legend;
        private bool _processing;
        private readonly IDeviceUIParams _deviceUIParams;
        /// <summary>
        /// Resolved once when the object is built and may be null, which is why GetChannels and
        /// GetData test it before use.
        /// </summary>
        private readonly IProxyHost _proxy = ServiceProvider.GetInstance<IProxyHost>();
        private static Logger _logger = LogManager.GetLogger("StatisticsViewModel");

        public StatisticsViewModel(StatisticsConfiguration config, ChartPlotter plotter, UIElement legend, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUIParams = deviceUIParams;
            _plotter = plotter;
            _legend = legend;

            // The timer is only wired and set to repeat here; nothing in this class starts it, so
            // it fires every 60 seconds only after someone calls RefreshTimer.Start.
            _refreshTimer.Elapsed += RefreshTimerElapsed;
            _refreshTimer.AutoReset = true;
        }

        /// <summary>
        /// Switch to a custom date range that matches the currently visible area of the chart
        /// </summary>
        public void ScheduleReChart()
        {
            // While _processing is true, the DateRange, CustomStartDate and CustomEndDate setters
            // below reach CreateGraph, but it returns at once, so this method changes the range
            // without redrawing anything itself.
            _processing = true;

            DateRange = DateRangesWithCustom.Custom;
            DateTime startDate;
            // Converts the right edge of the visible area back to a date; the cast assumes the
            // main horizontal axis is a HorizontalDateTimeAxis and throws otherwise.
            DateTime endDate = ((HorizontalDateTimeAxis)Plotter.MainHorizontalAxis).ConvertFromDouble(Plotter.Visible.XMax);
            // The left edge is clamped to the earliest allowed date and the right edge below to
            // the latest, so panning far out never asks for data outside that window.
            if (((HorizontalDateTimeAxis)Plotter.MainHorizontalAxis).ConvertFromDouble(Plotter.Visible.XMin) < _minimumPlannedStartDate)
                startDate = _minimumPlannedStartDate;
            else
                startDate = ((HorizontalDateTimeAxis)Plotter.MainHorizontalAxis).ConvertFromDouble(Plotter.Visible.XMin);

            if (endDate > _maximumPlannedEndDate)
                endDate = _maximumPlannedEndDate;

            // round down to 5-minute interval 
            CustomStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, (startDate.Minute / NumMinutesPerPeriod) * NumMinutesPerPeriod, 0);
            // Integer division drops the remainder of the minute, and seconds are set to zero; for
            // example 14:37:42 becomes 37 / 5 * 5 = 35, giving 14:35:00.
            CustomEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endDate.Hour, (endDate.Minute / NumMinutesPerPeriod) * NumMinutesPerPeriod, 0);
            _processing = false;
        }


        /// <summary>
        /// Cached statistics per channel key. After each load every list is sorted by
        /// MeasurementDateTime, which is held in local time, and nothing in this class ever removes
        /// entries.
        /// </summary>
        private readonly Dictionary<Guid, List<MessageStatisticHistory>> _statisticsCache = new Dictionary<Guid, List<MessageStatisticHistory>>();
        /// <summary>
        /// Cached events per channel key; each EventCache keeps separate lists for the Fatal,
        /// Error, Warning and Info severities.
        /// </summary>
        private readonly Dictionary<Guid, EventCache> _eventsCache = new Dictionary<Guid, EventCache>();
        /// <summary>
        /// The interval is in milliseconds, so 60000 means one refresh a minute.
        /// </summary>
        private readonly Timer _refreshTimer = new Timer(60000);
        //This will limit the start and end dates that can be chosen
        private DateTime _minimumPlannedStartDate = System.DateTime.Now.AddDays(-190);
        /// <summary>
        /// Both limits are computed once, when the object is built, and stay fixed for its
        /// lifetime.
        /// </summary>
        private DateTime _maximumPlannedEndDate = System.DateTime.Now.AddDays(1);
        /// <summary>
        /// Statistics points are taken as 5-minute periods; ScheduleReChart snaps dates to this
        /// step.
        /// </summary>
        public const int NumMinutesPerPeriod = 5;
        /// <summary>
        /// ZoomToData multiplies the largest per-period change by this value, 12 = 60 / 5, to put
        /// the Y axis on a per-hour scale.
        /// </summary>
        public const int NumPeriodsPerHour = 12;
        /// <summary>
        /// Starts true, so the first redraws also call ZoomToData.
        /// </summary>
        private bool _autoScaleY = true;
        private Visibility _noDataVisibility = Visibility.Collapsed;

        public Timer RefreshTimer
        {
            get { return _refreshTimer; }
        }

        public IDeviceUIParams DeviceUIParams
        {
            get { return _deviceUIParams; }
        }

        public bool AutoScaleY
        {
            get { return _autoScaleY;}
            set
            {
                if (value == _autoScaleY)
                    return;

                _autoScaleY = value;
                RaisePropertyChanged("AutoScaleY");

                // Turning auto scale on redraws and refits at once; turning it off keeps the
                // current view, and later redraws only clip negative Y.
                if (value)
                    CreateGraph(true);
            }
        }

        public DateTime CurrentStartDate
        {
            // Read live from the plotter each time, so it always shows the visible area rather
            // than the chosen date range.
            get { return ((HorizontalDateTimeAxis)Plotter.MainHorizontalAxis).ConvertFromDouble(Plotter.Visible.XMin); }
        }

        public DateTime CurrentEndDate
        {
            get { return ((HorizontalDateTimeAxis)Plotter.MainHorizontalAxis).ConvertFromDouble(Plotter.Visible.XMax); }
        }

        public StatisticsConfiguration Config
        {
            get { return _config; }
        }

        public ChartPlotter Plotter
        {
            get { return _plotter; }
        }

        public UIElement Legend
        {
            get { return _legend; }
        }

        public string CurrentX
        {
            get
            {
                var transform = _plotter.Transform;
                // The mouse position is taken relative to the plot area and then moved from screen
                // to data coordinates before the X value is read as a date.
                Point pos = Mouse.GetPosition(_plotter.CentralGrid);
                Point pt = pos.ScreenToViewport(transform);
                return String.Format("X: {0}", ((HorizontalDateTimeAxis)_plotter.MainHorizontalAxis).ConvertFromDouble(pt.X));
            }
        }
        public string CurrentY
        {
            get
            {
                var transform = _plotter.Transform;
                Point pos = Mouse.GetPosition(_plotter.CentralGrid);
                Point pt = pos.ScreenToViewport(transform);
                // The "0,0" format adds thousands separators, so 1234.6 shows as "1,235"; a zero
                // or negative Y is shown as "0".
                return String.Format("Y: {0}", pt.Y > 0 ? pt.Y.ToString("0,0") : "0");
            }
        }

        /// <summary>
        /// Raising both names makes the bindings read the two getters again, which re-read the
        /// mouse position.
        /// </summary>
        public void MouseMoved()
        {
            RaisePropertyChanged("CurrentX");
            RaisePropertyChanged("CurrentY");
        }

        private Color[] _lineColors;
        public Color[] LineColors
        {
            get
            {
                // The palette of 21 colors is built on first read and the same array is returned
                // from then on.
                if (_lineColors == null)
                {
                    _lineColors = new Color[]
                                          {
                                              Colors.Blue,
                                              Colors.Red,
                                              Colors.Green,
                                              Colors.Purple,
                                              Colors.Brown,
                                              Colors.Orange,
                                              Colors.Indigo,
                                              Colors.HotPink,
                                              Colors.LimeGreen,
                                              Colors.Gray,
                                              Colors.Aquamarine,
                                              Colors.Azure,
                                              Colors.Beige,
                                              Colors.Chocolate,
                                              Colors.Crimson,
                                              Colors.ForestGreen,
                                              Colors.Turquoise,
                                              Colors.Thistle,
                                              Colors.Silver,
                                              Colors.Sienna,
                                              Colors.Salmon
                                          };
                }
                return _lineColors;
            }
        }

        /// <summary>
        /// Returns the cache dictionary itself, so changes made through this property affect the
        /// data that GetData extends and ZoomToData reads.
        /// </summary>
        public Dictionary<Guid, List<MessageStatisticHistory>> StatisticsCache
        {
            get { return _statisticsCache; }
        }

        public Dictionary<Guid, EventCache> EventsCache
        {
            get { return _eventsCache; }
        }

        /// <summary>
        /// Set by ZoomToData to Visible when no change was found in range and to Collapsed
        /// otherwise.
        /// </summary>
        public Visibility NoDataVisibility
        {
            get { return _noDataVisibility; }
            set
            {
                if (_noDataVisibility == value)
                    return;

                _noDataVisibility = value;
                RaisePropertyChanged("NoDataVisibility");
            }
        }

        DateRangesWithCustom _dateRange;
        public DateRangesWithCustom DateRange
        {
            get { return _dateRange; }
            set
            {
                if (_dateRange == value)
                    return;
                _dateRange = value;
                RaisePropertyChanged("DateRange");
                // Every change of range redraws; the chart is refit only when AutoScaleY is on.
                CreateGraph(AutoScaleY);
            }
        }

        /// <summary>
        /// Defaults to midnight yesterday, paired with midnight today below, so the first custom
        /// range covers one full day.
        /// </summary>
        DateTime _customStartDate = System.DateTime.Now.Date.AddDays(-1);
        public DateTime CustomStartDate
        {
            get { return _customStartDate; }
            set
            {
                var hasChanged = _customStartDate != value;
                if (!hasChanged)
                    return;

                _customStartDate = value;
                RaisePropertyChanged("CustomStartDate");

                CreateGraph(AutoScaleY);
            }
        }

        DateTime _customEndDate = System.DateTime.Now.Date;
        public DateTime CustomEndDate
        {
            get { return _customEndDate; }
            set
            {
                var hasChanged = _customEndDate != value;
                if (!hasChanged)
                    return;

                _customEndDate = value;
                RaisePropertyChanged("CustomEndDate");

                CreateGraph(AutoScaleY);
            }
        }

        private ObservableCollection<StatsChannelWrapper> _channelWrappers;
        public ObservableCollection<StatsChannelWrapper> ChannelWrappers
        {
            get
            {
                if (_channelWrappers == null)
                    _channelWrappers = new ObservableCollection<StatsChannelWrapper>();
                return _channelWrappers;
            }
        }

        /// <summary>
        /// Merges the server's channel list into ChannelWrappers without replacing wrappers that
        /// exist already, so their checked state survives repeated calls.
        /// </summary>
        public void GetChannels()
        {
            try
            {
                if (_proxy != null)
                {
                    var channels = _proxy.GetServerChannels(_deviceUIParams);
                    // Only channels that are not deleted, not summary channels and in the owner
                    // channel's group are shown, added in name order.
                    foreach (var channel in channels.Where(e => !e.IsDeleted && !e.IsSummaryChannel && (_deviceUIParams.OwnerChannel.ChannelGroupKey == e.ChannelGroupKey)).OrderBy(e => e.Name))
                    {
                        // A wrapper is added only when none with the same ChannelKey exists yet,
                        // so calling this again adds no duplicates.
                        if (!ChannelWrappers.Any(e => e.Channel.ChannelKey == channel.ChannelKey))
                            ChannelWrappers.Add(new StatsChannelWrapper { Channel = channel });
                    }

                    // When there is exactly one channel it is selected and checked; adding it
                    // fires SelectedChannelsChanged, which draws the chart.
                    if (ChannelWrappers.Count == 1 && !this.SelectedChannels.Contains(_channelWrappers[0]))
                    {
                        this.SelectedChannels.Add(_channelWrappers[0]);
                        _channelWrappers[0].IsChecked = true;
                    }

                    // Runs backwards so that removing an item does not shift the ones still to be
                    // visited. The test is against the full server list, not the filtered one, so
                    // a wrapper is kept as long as the server still returns its channel.
                    for (var idx = ChannelWrappers.Count - 1; idx >= 0; idx--)
                    {
                        var wrapper = ChannelWrappers[idx];
                        if (!channels.Any(e => e.ChannelKey == wrapper.Channel.ChannelKey))
                            ChannelWrappers.Remove(wrapper);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at info level and the collection is left as it was at that
                // point.
                _logger.InfoFormat("Failed to retrieve owner channel: {0}", ex.ToString());
            }
        }

        private ObservableCollection<StatsChannelWrapper> _selectedChannels;
        public ObservableCollection<StatsChannelWrapper> SelectedChannels
        {
            get 
            {
                if (_selectedChannels == null)
                {
                    _selectedChannels = new ObservableCollection<StatsChannelWrapper>();
                    // The handler is attached only once, when the collection is first created, so
                    // every add or remove of a selection triggers a redraw check.
                    _selectedChannels.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(SelectedChannelsChanged);
                }
                return _selectedChannels;
            }
        }

        private List<string> _eventSeverities;
        /// <summary>
        /// The order here is the order in the picker. The names must match the strings tested in
        /// GetData, where "No Events" turns event loading off.
        /// </summary>
        public List<string> EventSeverities
        {
            get
            {
                if (_eventSeverities == null)
                {
                    _eventSeverities = new List<string>();
                    _eventSeverities.Add("No Events");
                    _eventSeverities.Add("Info");
                    _eventSeverities.Add("Warning");
                    _eventSeverities.Add("Error");
                    _eventSeverities.Add("Fatal");
                }
                return _eventSeverities;
            }
        }

        /// <summary>
        /// With the default "No Events", GetData skips the event queries entirely.
        /// </summary>
        private string _selectedSeverity = "No Events";
        public string SelectedSeverity
        {
            get { return _selectedSeverity; }
            set
            {
                var hasChanged = _selectedSeverity != value;
                if (!hasChanged)
                    return;

                _selectedSeverity = value;
                RaisePropertyChanged("SelectedSeverity");

                CreateGraph(AutoScaleY);
            }
        }

        private List<Metric> _metrics;
        public List<Metric> Metrics
        {
            get
            {
                if (_metrics == null)
                {
                    _metrics = new List<Metric>();
                    _metrics.Add(new MessagesProcessedPerHourMetric(this));
                    // The first read of Metrics also sets SelectedMetric, and its setter calls
                    // CreateGraph.
                    SelectedMetric = _metrics[0];
                }
                return _metrics;
            }
        }

        private Metric _selectedMetric;
        public Metric SelectedMetric
        {
            get { return _selectedMetric; }
            set
            {
                // Compared by reference, so picking the same metric object again does not redraw.
                var hasChanged = !ReferenceEquals(_selectedMetric, value);
                if (!hasChanged)
                    return;

                _selectedMetric = value;
                RaisePropertyChanged("SelectedMetric");

                CreateGraph(AutoScaleY);
            }
        }

        /// <summary>
        /// Extends both caches so they cover startDate to endDate, both in UTC. channelKeys gets
        /// the device keys of each selected ordinary channel, plus the system channel's own key,
        /// and is sent to the server; selectedChannelKeys gets channel keys, which is how the
        /// caches are keyed.
        /// </summary>
        public void GetData(DateTime startDate, DateTime endDate)
        {
            var channelKeys = new List<Guid>();
            var selectedChannelKeys = new List<Guid>();
            foreach (var channelWrapper in SelectedChannels.Where(e => !e.Channel.IsSystemEntity))
            {
                channelWrapper.Channel.Devices.ForEach(e => channelKeys.Add(e.DeviceKey));
                selectedChannelKeys.Add(channelWrapper.Channel.ChannelKey);
            }

            //Always include the Error Channel Statistics - always returned by GetStatsitics regardless of channel
            //selected, but the channel key must be in the list in order to ever be returned by GetStatistics
            var errorChannelWrapper = SelectedChannels.FirstOrDefault(e => e.Channel.IsSystemEntity);
            if (errorChannelWrapper != null)
            {
                channelKeys.Add(errorChannelWrapper.Channel.ChannelKey);
                selectedChannelKeys.Add(errorChannelWrapper.Channel.ChannelKey);
            }

            //Connected?
            var connected = false;
            try
            {
                // Any exception from the check counts as disconnected; then nothing is fetched and
                // the caches stay as they are.
                connected = _proxy.IsServerConnected(_deviceUIParams);
            }
            catch { }

            if (_proxy != null && connected)
            {
                #region get statistics data
                //Get Statistics
                if (_statisticsCache.Count > 0) //if there is cached data then get relevant data, else get all the data
                {
                    // minDate is raised to the latest cached start and maxDate lowered to the
                    // earliest cached end among the selected channels, so the two gap queries
                    // cover the channel with the narrowest span. If A is cached 08:00-12:00 and B
                    // 09:00-11:00, a request for 07:00-13:00 fetches 07:00-09:00 and 11:00-13:00.
                    var minDate = System.DateTime.MinValue;
                    var maxDate = System.DateTime.MaxValue;

                    //foreach channel in the cache get the min date/max date
                    foreach (var key in selectedChannelKeys)
                    {
                        //If we already have data in the channel cache, get the most of data we can get and then get the sliver between
                        //the min/max date and the start/end range of the plot.
                        if (_statisticsCache.ContainsKey(key))
                        {
                            // A cached list is created only together with its first statistic, so
                            // Min and Max never see an empty list here.
                            var localMinDate = _statisticsCache[key].Min(e => e.MeasurementDateTime);
                            var localMaxDate = _statisticsCache[key].Max(e => e.MeasurementDateTime);

                            // Cached times are local, so they are turned back to UTC before they
                            // are used as query bounds.
                            if (localMinDate > minDate)
                                minDate = localMinDate.ToUniversalTime();

                            if (localMaxDate < maxDate)
                                maxDate = localMaxDate.ToUniversalTime();
                        }
                        else //If we don't have data in the channel cache, just get all the data
                        {
                            // One selected channel without cached data causes a fetch of the whole
                            // range for every key. The loop stops there, so the gap queries below
                            // use bounds from the channels checked before it only.
                            var stats = _proxy.GetStatistics(_deviceUIParams, startDate, endDate, channelKeys);
                            LoadStatisticsCache(stats);
                            break;
                            //If we've already checked all the channels, don't bother checking the rest, we need to re-pull everything
                        }
                    }

                    // MinValue here means no channel bound was found, and then no start gap is
                    // fetched. Points that fall on the boundary come back twice but are dropped by
                    // the time check in LoadStatisticsCache.
                    if(minDate != System.DateTime.MinValue && startDate < minDate)
                    {
                        //get min stats
                        var beginStats = _proxy.GetStatistics(_deviceUIParams, startDate, minDate, channelKeys);
                        LoadStatisticsCache(beginStats);
                    }
                    // If the loop stopped at the first channel, maxDate is still MaxValue and this
                    // test is false.
                    if(endDate > maxDate)
                    {
                        //get max stats
                        var endStats = _proxy.GetStatistics(_deviceUIParams, maxDate, endDate, channelKeys);
                        LoadStatisticsCache(endStats);
                    }
                }
                else
                {
                    //get all the stats
                    var stats = _proxy.GetStatistics(_deviceUIParams, startDate, endDate, channelKeys);
                    // With an empty cache the whole requested range is fetched in one call.
                    LoadStatisticsCache(stats);
                }
                #endregion

                #region get event data
                //get events
                if(SelectedSeverity != @"No Events")
                {
                    EventSeverity severity;
                    // Maps the picker text to a severity; "Info" and any text not listed fall to
                    // Info.
                    switch (SelectedSeverity)
                    {
                        case @"Fatal":
                            severity = EventSeverity.Fatal;
                            break;
                        case @"Error":
                            severity = EventSeverity.Error;
                            break;
                        case @"Warning":
                            severity = EventSeverity.Warning;
                            break;
                        default:
                            severity = EventSeverity.Info;
                            break;
                    }

                    // Same gap logic as for statistics, but the bounds come only from the cached
                    // list of the chosen severity.
                    if (_eventsCache.Count > 0) //if there is cached data then get relevant data, else get all the data
                    {
                        var minDate = System.DateTime.MinValue;
                        var maxDate = System.DateTime.MaxValue;

                        //foreach channel in the cache get the min date/max date
                        foreach (var key in selectedChannelKeys)
                        {
                            //If we already have data in the channel cache, get the most of data we can get and then get the sliver between
                            //the min/max date and the start/end range of the plot.
                            if (_eventsCache.ContainsKey(key))
                            {
                                // These stay at MinValue and MaxValue when the channel has no
                                // cached events of this severity, which leaves minDate and maxDate
                                // unchanged and triggers the full fetch below.
                                var localMinDate = System.DateTime.MinValue;
                                var localMaxDate = System.DateTime.MaxValue;

                                switch (severity)
                                {
                                    case EventSeverity.Fatal:
                                        if (_eventsCache[key].Fatal.Count > 0)
                                        {
                                            localMinDate = _eventsCache[key].Fatal.Min(e => e.CreatedDateTime);
                                            localMaxDate = _eventsCache[key].Fatal.Max(e => e.CreatedDateTime);
                                        }
                                        break;
                                    case EventSeverity.Error:
                                        if (_eventsCache[key].Error.Count > 0)
                                        {
                                            localMinDate = _eventsCache[key].Error.Min(e => e.CreatedDateTime);
                                            localMaxDate = _eventsCache[key].Error.Max(e => e.CreatedDateTime);
                                        }
                                        break;
                                    case EventSeverity.Warning:
                                        if (_eventsCache[key].Warning.Count > 0)
                                        {
                                            localMinDate = _eventsCache[key].Warning.Min(e => e.CreatedDateTime);
                                            localMaxDate = _eventsCache[key].Warning.Max(e => e.CreatedDateTime);
                                        }
                                        break;
                                    default:
                                        if (_eventsCache[key].Info.Count > 0)
                                        {
                                            localMinDate = _eventsCache[key].Info.Min(e => e.CreatedDateTime);
                                            localMaxDate = _eventsCache[key].Info.Max(e => e.CreatedDateTime);
                                        }
                                        break;
                                }                                

                                if (localMinDate > minDate)
                                    minDate = localMinDate.ToUniversalTime();

                                if (localMaxDate < maxDate)
                                    maxDate = localMaxDate.ToUniversalTime();

                                // nothing in cache yet, get it
                                if (localMinDate == System.DateTime.MinValue && localMaxDate == System.DateTime.MaxValue)
                                {
                                    // The request carries no channel key; LoadEventCache files
                                    // each returned event under its own ChannelKey. At most 99999
                                    // events are asked for, and the event payload is left out.
                                    var events = _proxy.GetEvents(_deviceUIParams, new EventQueryRequest()
                                    {
                                        StartRange = startDate,
                                        EndRange = endDate,
                                        Count = 99999,
                                        OmitEventData = true,
                                        Severity = severity
                                    }).Events;
                                    // Unlike the branch below, this one does not break, so the
                                    // remaining channels are still checked and may repeat the same
                                    // query.
                                    LoadEventCache(events);
                                }
                            }
                            else //If we don't have data in the channel cache, just get all the data
                            {
                                var events = _proxy.GetEvents(_deviceUIParams, new EventQueryRequest()
                                {
                                    StartRange = startDate,
                                    EndRange = endDate,
                                    Count = 99999,
                                    OmitEventData = true,
                                    Severity = severity
                                }).Events;
                                LoadEventCache(events);
                                break;
                                //If we've already checked all the channels, don't bother checking the rest, we need to re-pull everything
                            }
                        }

                        // Fetches the events before the narrowest cached start, using the same UTC
                        // bounds as the statistics.
                        if (minDate != System.DateTime.MinValue && startDate < minDate)
                        {
                            //get min stats
                            var beginEvents = _proxy.GetEvents(_deviceUIParams, new EventQueryRequest()
                            {
                                StartRange = startDate,
                                EndRange = minDate,
                                Count = 99999,
                                OmitEventData = true,
                                Severity = severity
                            }).Events;
                            LoadEventCache(beginEvents);
                        }
                        // Fetches the events after the narrowest cached end, unless no bound was
                        // found.
                        if (endDate > maxDate)
                        {
                            //get max stats
                            var endEvents = _proxy.GetEvents(_deviceUIParams, new EventQueryRequest()
                            {
                                StartRange = maxDate,
                                EndRange = endDate,
                                Count = 99999,
                                OmitEventData = true,
                                Severity = severity
                            }).Events;
                            LoadEventCache(endEvents);
                        }
                    }
                    else
                    {
                        //get all the stats
                        var events = _proxy.GetEvents(_deviceUIParams, new EventQueryRequest()
                        {
                            StartRange = startDate,
                            EndRange = endDate,
                            Count = 99999,
                            OmitEventData = true,
                            Severity = severity
                        }).Events;
                        LoadEventCache(events);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Does nothing without a plotter or metric, while _processing is set, or with no selected
        /// channels. Otherwise it works out the range, loads data, lets the metric draw, and then
        /// either refits or only clips the view.
        /// </summary>
        public void CreateGraph(bool zoomToData = false)
        {
            try
            {
                if(_plotter != null && SelectedMetric != null && _processing == false && SelectedChannels.Count != 0)
                {
                    // Preset ranges end now and start at midnight; at 14:20, Last_7_Days starts at
                    // midnight six days ago, so today counts as one of the seven days.
                    var endDate = DateTime.Now;
                    var now = endDate;
                    var startDate = new DateTime();

                    switch (DateRange)
                    {
                        case DateRangesWithCustom.Today:
                            startDate = now.Date;
                            break;
                        case DateRangesWithCustom.Last_2_Days:
                            startDate = now.Date.AddDays(-1);
                            break;
                        case DateRangesWithCustom.Last_7_Days:
                            startDate = now.Date.AddDays(-6);
                            break;
                        case DateRangesWithCustom.Last_30_Days:
                            startDate = now.Date.AddDays(-29);
                            break;
                        // The default branch covers Custom and any other value, using the user's
                        // own start and end.
                        default:
                            startDate = CustomStartDate;
                            endDate = CustomEndDate;
                            break;
                    }

                    // always stretch out date range by 1 hour to give some leeway on graph points (before/after)
                    var queryStartDate = startDate.AddMinutes(-60);
                    // The padded query bounds go to GetData in UTC, while the metric draws with
                    // the unpadded local dates.
                    queryStartDate = queryStartDate.ToUniversalTime();
                    var queryEndDate = endDate.AddMinutes(60);
                    GetData(queryStartDate, queryEndDate.ToUniversalTime());

                    SelectedMetric.CreateGraph(startDate, endDate);

                    // When refitting, ZoomToData sets the whole view; otherwise X and the top of Y
                    // are kept and only a bottom edge below zero is raised to 0.
                    if (zoomToData)
                        ZoomToData();
                    else
                    {
                        if (_plotter.Viewport.Visible.YMin < 0)
                        {
                            _plotter.Viewport.Visible = new DataRect(
                                new Point(_plotter.Viewport.Visible.XMin, 0), 
                                new Point(_plotter.Viewport.Visible.XMax, _plotter.Viewport.Visible.YMax));
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception during loading or drawing, including one from a timer-driven
                // refresh, is logged and shown in a modal dialog.
                var errorStr = String.Format("Failed to create graph: {0}", ex);
                _logger.Info(errorStr);

                MessageDialog.Show(errorStr, @"Charting Error", false, MessageDialogStyle.Ok);
            }
        }
         
        /// <summary>
        /// Adds events to the per-channel, per-severity lists, skipping duplicates; a null input
        /// does nothing.
        /// </summary>
        private void LoadEventCache(IEnumerable<EventHistory> events)
        {
            if (events == null)
                return;

            foreach (var evt in events)
            {
                // An event without a channel key is filed under default(Guid), so all such events
                // share one entry.
                if (!_eventsCache.ContainsKey(evt.ChannelKey.GetValueOrDefault()))
                    _eventsCache.Add(evt.ChannelKey.GetValueOrDefault(), new EventCache());

                var channelCache = _eventsCache[evt.ChannelKey.GetValueOrDefault()];

                switch (evt.EventSeverity)
                {
                    case EventSeverity.Fatal:
                        // Duplicates are found by EventHistoryId within the same list; continue
                        // moves on to the next event, so overlapping queries do not store one
                        // event twice.
                        if (channelCache.Fatal.Any(e => e.EventHistoryId == evt.EventHistoryId))
                            continue;

                        channelCache.Fatal.Add(evt);
                        break;

                    case EventSeverity.Error:
                        if (channelCache.Error.Any(e => e.EventHistoryId == evt.EventHistoryId))
                            continue;

                        channelCache.Error.Add(evt);
                        break;

                    case EventSeverity.Warning:
                        if (channelCache.Warning.Any(e => e.EventHistoryId == evt.EventHistoryId))
                            continue;

                        channelCache.Warning.Add(evt);
                        break;

                    case EventSeverity.Info:
                        if (channelCache.Info.Any(e => e.EventHistoryId == evt.EventHistoryId))
                            continue;

                        channelCache.Info.Add(evt);
                        break;

                    // Severities other than the four listed are not cached.
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Files each statistic under the channel that owns its device and re-sorts every list
        /// afterwards; a null input does nothing.
        /// </summary>
        private void LoadStatisticsCache(IEnumerable<MessageStatisticHistory> messageStatistics)
        {
            if (messageStatistics == null)
                return;

            foreach(var stat in messageStatistics)
            {
                //Find the channel that owns the device of this statistic
                var channelWrapper = ChannelWrappers.FirstOrDefault(e => e.Channel.Devices.Any(ath => ath.DeviceKey == stat.DeviceKey));
                if(channelWrapper == null)
                {
                    var systemChannelWrapper = ChannelWrappers.FirstOrDefault(e => e.Channel.IsSystemEntity);
                    if (systemChannelWrapper != null)
                    {
                        //Statistics of devices that belong to no listed channel go to the system channel
                        channelWrapper = systemChannelWrapper;
                    }
                }
                // A statistic with no owning channel and no system channel to fall back to is
                // dropped.
                if (channelWrapper == null)
                    continue;

                if(!_statisticsCache.ContainsKey(channelWrapper.Channel.ChannelKey))
                    _statisticsCache.Add(channelWrapper.Channel.ChannelKey, new List<MessageStatisticHistory>());

                // Converts the object itself to local time, so the cache and the duplicate check
                // below work in local time, matching the local dates ZoomToData filters by.
                stat.MeasurementDateTime = stat.MeasurementDateTime.ToLocalTime();

                //Just double check to make sure we don't load another row for the same date
                var test = _statisticsCache[channelWrapper.Channel.ChannelKey].FirstOrDefault(ath => ath.MeasurementDateTime == stat.MeasurementDateTime);
                // One point per channel and measurement time is kept, and the first one loaded
                // wins.
                if (test != null)
                    continue;

                _statisticsCache[channelWrapper.Channel.ChannelKey].Add(stat);
            }

            //Sort each channel so after we load, everything is in temperal order, good for binary search.
            foreach(var key in _statisticsCache.Keys)
                _statisticsCache[key].Sort((e, ath) => e.MeasurementDateTime.CompareTo(ath.MeasurementDateTime));
        }

        /// <summary>
        /// Reset current view so the view doesn't have any valleys and what not that would hide our data
        /// </summary> 
        public void ZoomToData()
        {
            var max = 0.0;

            var startDate = System.DateTime.MinValue;
            var endDate = DateTime.Now;

            // Set so that CreateGraph stays idle while the view is being replaced.
            _processing = true;

            // only compute if date range requested is Today, Yesterday, LastWeek, LastMonth, or Custom w/ dates
            switch (DateRange)
            {
                case DateRangesWithCustom.Today:
                    startDate = endDate.Date;
                    break;
                case DateRangesWithCustom.Last_2_Days:
                    startDate = endDate.Date.AddDays(-1);
                    break;
                case DateRangesWithCustom.Last_7_Days:
                    startDate = endDate.Date.AddDays(-6);
                    break;
                case DateRangesWithCustom.Last_30_Days:
                    startDate = endDate.Date.AddDays(-29);
                    break;
                case DateRangesWithCustom.Custom:
                    startDate = CustomStartDate;
                    endDate = CustomEndDate;
                    break;
                // With a range value not listed, startDate stays at MinValue and the check below
                // skips the whole refit.
                default:      
                    break;
            }

            if (startDate.Year != System.DateTime.MinValue.Year && endDate.Year != System.DateTime.MinValue.Year)
            {
                var xMin = 0.0;
                var xMax = 0.0;
                xMin = ((HorizontalDateTimeAxis)_plotter.MainHorizontalAxis).ConvertToDouble(startDate);
                xMax = ((HorizontalDateTimeAxis)_plotter.MainHorizontalAxis).ConvertToDouble(endDate);
                foreach (var channel in SelectedChannels)
                {
                    if (_statisticsCache.ContainsKey(channel.Channel.ChannelKey))
                    {
                        MessageStatisticHistory previousStatHistory = null;
                        // The lists are sorted by time, so each point is compared with the one
                        // just before it within the range.
                        foreach (var statHistory in _statisticsCache[channel.Channel.ChannelKey].Where(e => e.MeasurementDateTime >= startDate && e.MeasurementDateTime <= endDate))
                        {
                            if (previousStatHistory != null)
                            {
                                // Each point is compared with the one before it, and the
                                // differences are the per-period amounts used for scaling.
                                var Queued = (statHistory.Queued - previousStatHistory.Queued);
                                var Processed = (statHistory.Processed - previousStatHistory.Processed);
                                var Errors = (statHistory.Errors - previousStatHistory.Errors);
                                var Filtered = (statHistory.Filtered - previousStatHistory.Filtered);

                                if (SelectedMetric is MessagesProcessedPerHourMetric)
                                {
                                    // For the per-hour metric only the series it shows counts; any
                                    // other SelectedQueue text leaves max unchanged.
                                    switch (((MessagesProcessedPerHourMetric) SelectedMetric).SelectedQueue)
                                    {
                                        case "Queued":
                                            max = Math.Max(Queued, max);
                                            break;
                                        case "Processed":
                                            max = Math.Max(Processed, max);
                                            break;
                                        case "Errored":
                                            max = Math.Max(Errors, max);
                                            break;
                                        case "Filtered":
                                            max = Math.Max(Filtered, max);
                                            break;
                                    }
                                }
                                else
                                    max = Math.Max(Math.Max(Math.Max(Queued, Processed), Errors), Filtered);
                            }

                            previousStatHistory = statHistory;
                        }
                    }
                }

                // A zero maximum shows the no-data indicator and uses 100 so the axis still has a
                // usable height.
                if (max == 0)
                {
                    NoDataVisibility = Visibility.Visible;
                    max = 100;
                }
                else
                    NoDataVisibility = Visibility.Collapsed;

                // A largest change of 50 per 5-minute period becomes 600 per hour.
                max *= NumPeriodsPerHour;

                // Leaves 2.5 percent room below zero and 10 percent above the peak; for 600 the Y
                // span is -15 to 660.
                _plotter.Visible = new DataRect(new Point(xMin, max * -.025), new Point(xMax, max + (max * .1)));
                _processing = false;
            }
        }

        public void SelectedChannelsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only redraws while something is still selected, so clearing every channel leaves the
            // last chart on screen.
            if(SelectedChannels.Count > 0)
                CreateGraph(AutoScaleY);
        }

        /// <summary>
        /// Runs on a timer thread, so the redraw is queued on the UI dispatcher instead of being
        /// run here.
        /// </summary>
        private void RefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Action action = () => CreateGraph(AutoScaleY);
            // a custom date range is only refreshed while it reaches into the present or future
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher != null)
            {
                // Preset ranges always refresh, since they end at the current time.
                if ((DateRange == DateRangesWithCustom.Custom && CustomEndDate >= DateTime.Now) || DateRange != DateRangesWithCustom.Custom)
                    dispatcher.BeginInvoke(action);
            }
        }
    }
}
