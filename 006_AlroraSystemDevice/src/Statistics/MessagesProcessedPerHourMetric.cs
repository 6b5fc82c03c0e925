/*
 * Plots a per-hour rate of queued, processed, errored or filtered messages for each selected
 * channel on the view model's plotter, overlaid with vertical lines that mark channel events of
 * the chosen severities. The constructor sets up the date-time horizontal axis and the legend's
 * radio buttons; each radio click toggles a button and calls CreateGraph again with the view
 * model's current date range. CreateGraph first updates the event lines, then builds one line
 * series per selected channel from getData, which turns pairs of cached measurements into rate
 * points and inserts zero points over gaps. Event lines stay on the plotter between calls and are
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Metric = Alrora.SystemDevice.Statistics.Metric;

namespace Alrora.SystemDevice.Statistics
{
    public sealed class MessagesProcessedPerHourMetric : Metric
    {
        /// <summary>
        /// Shared view model that holds the plotter, the legend, the channel lists, the statistics
        /// and event caches, and the current date range.
        /// </summary>
        private readonly StatisticsViewModel mStatisticsVM;

        /// <summary>
        /// The four radio buttons are created in AddLegendCombo, so the constructor must run it
        /// before CreateGraph reads their IsChecked values.
        /// </summary>
        private RadioButton queued;
        private RadioButton processed;
        private RadioButton error;
        private RadioButton filtered;

        /// <summary>
        /// Holds the label of the series drawn by the last CreateGraph call, or an empty string
        /// when no option is checked.
        /// </summary>
        private string selectedQueue;

        public string SelectedQueue
        {
            get { return selectedQueue; }
            private set { selectedQueue = value; }
        }

        public MessagesProcessedPerHourMetric(StatisticsViewModel vm)
        {
            mStatisticsVM = vm;
            
            Name = "Messages Processing Rate";
            VerticalAxisTitle = "Messages/hour";
            HorizontalAxisTitle = "Date / Time";

            // CreateGraph and getData's mapping cast MainHorizontalAxis to HorizontalDateTimeAxis,
            // so this assignment must come before any graph is drawn.
            var axis = new HorizontalDateTimeAxis();
            vm.Plotter.MainHorizontalAxis = axis;
            var vertical = vm.Plotter.MainVerticalAxis as VerticalAxis;

            if (vertical != null)
            {
                // Positive ticks get a group separator, so 12500 shows as "12,500" where the
                // culture uses commas; zero and negative ticks use the plain "0" format, so 0
                // shows as "0".
                Func<LabelTickInfo<double>, string> formatter = e =>
                {
                    if (e.Tick <= 0)
                        return e.Tick.ToString("0");
                    return e.Tick.ToString("0,0");
                };

                vertical.LabelProvider = new GenericLabelProvider<double> { CustomFormatter = formatter };
                vertical.AxisControl.IsStaticAxis = true;
            }

            vm.Plotter.Legend.HorizontalAlignment = HorizontalAlignment.Left;
            // The 140-unit left margin moves the legend to the right of the plot's left edge while
            // keeping it left-aligned.
            vm.Plotter.Legend.Margin = new Thickness(140, 0, 0, 0);

            AddLegendCombo();
        }


        /// <summary>
        /// Create graph..
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public override void CreateGraph(DateTime startDate, DateTime endDate)
        {
            // Clear plotter first if exist.
            mStatisticsVM.Plotter.Children.RemoveAll(typeof(LineGraph));

            #region Event lines

            // Widens the range by five minutes on each side; getData widens it by another hour
            // when it filters the cache. Vertical event lines are not removed above, so they
            // persist across calls and are hidden or shown below.
            startDate = startDate.AddMinutes(-5);
            endDate = endDate.AddMinutes(5);
            
            // Despite its name, this list holds the severities to show. Each level includes all
            // more severe ones, so "Warning" yields Fatal, Error and Warning. An unmatched
            // SelectedSeverity leaves it empty, which hides every event line and skips adding new
            // ones.
            var toRemoveSeverities = new List<EventSeverity>();
            switch (mStatisticsVM.SelectedSeverity)
            {
                case "Fatal":
                    toRemoveSeverities.Add(EventSeverity.Fatal);
                    break;

                case "Error":
                    toRemoveSeverities.Add(EventSeverity.Fatal);
                    toRemoveSeverities.Add(EventSeverity.Error);
                    break;

                case "Warning":
                    toRemoveSeverities.Add(EventSeverity.Fatal);
                    toRemoveSeverities.Add(EventSeverity.Error);
                    toRemoveSeverities.Add(EventSeverity.Warning);
                    break;

                case "Info":
                    toRemoveSeverities.Add(EventSeverity.Fatal);
                    toRemoveSeverities.Add(EventSeverity.Error);
                    toRemoveSeverities.Add(EventSeverity.Warning);
                    toRemoveSeverities.Add(EventSeverity.Info);
                    break;
            }

            // If any selected channel is a system entity, events from every channel are drawn, not
            // only those of the selected channels.
            var isSystemChannel = mStatisticsVM.SelectedChannels.Any(s => s.Channel.IsSystemEntity);

            foreach (var control in mStatisticsVM.Plotter.Children)
            {
                var line = control as VerticalLine;
                if (line != null)
                {
                    var eventHistoryItem = line.Tag as EventHistory;
                    if (eventHistoryItem != null)
                    {
                        // Hides an existing line if its channel is not selected, if a system
                        // channel is selected, or if its severity is not in the list. In the
                        // system-channel case, lines for the shown severities are made visible
                        // again further down.
                        if (!mStatisticsVM.SelectedChannels.Any(s => s.Channel.ChannelKey == eventHistoryItem.ChannelKey) ||
                            isSystemChannel || !toRemoveSeverities.Contains(eventHistoryItem.EventSeverity))
                            line.Visibility = Visibility.Collapsed;
                    }
                }
            }
            
            if (toRemoveSeverities.Count > 0)
            {
                // Starts from all channel wrappers and narrows to the selected ones unless a
                // system channel is selected.
                var channels = mStatisticsVM.ChannelWrappers.ToList();
                if (!isSystemChannel)
                    channels = mStatisticsVM.SelectedChannels.ToList();
                
                foreach (var wrapper in channels)
                {
                    if (mStatisticsVM.EventsCache.ContainsKey(wrapper.Channel.ChannelKey))
                    {
                        // Collects the cached event lists for this channel in the same cumulative
                        // order as the severity list above.
                        var events = new List<List<EventHistory>>();
                        switch (mStatisticsVM.SelectedSeverity)
                        {
                            case "Fatal":
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Fatal);
                                break;

                            case "Error":
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Fatal);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Error);
                                break;

                            case "Warning":
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Fatal);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Error);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Warning);
                                break;

                            case "Info":
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Fatal);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Error);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Warning);
                                events.Add(mStatisticsVM.EventsCache[wrapper.Channel.ChannelKey].Info);
                                break;
                        }

                        foreach (var eventHistories in events)
                        {
                            foreach (var eventHistory in eventHistories)
                            {
                                EventHistory history = eventHistory;
                                // The Tag comparison is by reference, so a line is reused only
                                // when the cache still holds the same EventHistory instance;
                                // otherwise a new line is added.
                                var line = mStatisticsVM.Plotter.Children.FirstOrDefault
                                    (e => e is VerticalLine && ((VerticalLine)e).Tag == history)
                                           as VerticalLine;
                                if (line == null)
                                {
                                    // New lines start at 0.4 opacity and sit at the event's local
                                    // creation time, converted to the axis's double scale.
                                    line = new VerticalLine
                                    {
                                        StrokeThickness = 1,
                                        Opacity = 0.4,
                                        Value = ((HorizontalDateTimeAxis)mStatisticsVM.Plotter.MainHorizontalAxis).ConvertToDouble(history.CreatedDateTime.ToLocalTime()),
                                        Tag = history
                                    };

                                    ToolTipService.SetInitialShowDelay(line, 0);

                                    // Hovering makes the line fully opaque. The tooltip is built
                                    // lazily on the first hover while ToolTip is still null,
                                    // through a dispatcher call that fetches the event details
                                    // from the proxy host.
                                    line.MouseMove += ((o, args) =>
                                    {
                                        line.Opacity = 1;
                                        if (Application.Current.Dispatcher != null)
                                        {
                                            if (line.ToolTip == null)
                                            {
                                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                                {
                                                    var proxyHost = ServiceProvider.GetInstance<IProxyHost>();
                                                    if (proxyHost != null)
                                                    {
                                                        try
                                                        {
                                                            // The tooltip shows the local time and at most the
                                                            // first 500 characters of the details. Any failure
                                                            // is swallowed and leaves ToolTip null, so a later
                                                            // hover tries the fetch again.
                                                            var item = (EventHistory)line.Tag;
                                                            var details = proxyHost.GetEventData(mStatisticsVM.DeviceUIParams, item.EventHistoryId);
                                                            var text = string.Format("{0} : {1}", item.CreatedDateTime.ToLocalTime(),
                                                                details.Substring(0, Math.Min(details.Length, 500)));
                                                            ToolTip toolTip = new ToolTip { Content = text };
                                                            ToolTipService.SetInitialShowDelay(toolTip, 0);
                                                            ToolTipService.SetBetweenShowDelay(toolTip, 0);
                                                            line.ToolTip = toolTip;
                                                            toolTip.IsOpen = true;
                                                        }
                                                        catch { }
                                                    }
                                                }));
                                            }
                                        }
                                    });

                                    // Leaving the line restores the dim opacity and closes any
                                    // open tooltip; the tooltip itself is kept for later hovers.
                                    line.MouseLeave += ((o, args) =>
                                    {
                                        line.Opacity = 0.4;
                                        if (line.ToolTip != null)
                                        {
                                            ((ToolTip)line.ToolTip).IsOpen = false;
                                        }
                                    });

                                    // Error and Fatal share dark red. Any other severity leaves
                                    // Stroke at the VerticalLine default.
                                    switch (eventHistory.EventSeverity)
                                    {
                                        case EventSeverity.Error:
                                        case EventSeverity.Fatal:
                                            line.Stroke = Brushes.DarkRed;
                                            break;
                                        case EventSeverity.Warning:
                                            line.Stroke = Brushes.Orange;
                                            break;
                                        case EventSeverity.Info:
                                            line.Stroke = Brushes.DarkGreen;
                                            break;
                                    }

                                    mStatisticsVM.Plotter.Children.Add(line);
                                }
                                else
                                {
                                    line.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }


            #endregion

            // Each selected channel gets at most one series. The first checked option in the order
            // Queued, Processed, Errored, Filtered decides the counter used, and with none checked
            // no series is drawn.
            foreach (var wrapper in mStatisticsVM.SelectedChannels)
            {
                string label = string.Empty;
                EnumerableDataSource<MessageStatisticItem> dataSource = null;

                if (queued.IsChecked != null && queued.IsChecked == true)
                {
                    // Each point is the change in the counter between two consecutive measurements
                    // times 12, dated at the later one. For example, Queued going from 100 to 125
                    // plots 300.
                    dataSource = new EnumerableDataSource<MessageStatisticItem>
                        (getData((a, b) =>
                        {
                            return new MessageStatisticItem
                            {
                                DateTime = b.MeasurementDateTime,
                                Value = (b.Queued - a.Queued) * 12
                            };
                        }, wrapper, startDate, endDate));
                    label = "Queued";
                }
                else if (processed.IsChecked != null && processed.IsChecked == true)
                {
                    dataSource = new EnumerableDataSource<MessageStatisticItem>
                        (getData((a, b) =>
                        {
                            return new MessageStatisticItem
                            {
                                DateTime = b.MeasurementDateTime,
                                Value = (b.Processed - a.Processed) * 12
                            };
                        }, wrapper, startDate, endDate));
                    label = "Processed";
                }
                else if (error.IsChecked != null && error.IsChecked == true)
                {
                    dataSource = new EnumerableDataSource<MessageStatisticItem>
                        (getData((a, b) =>
                        {
                            return new MessageStatisticItem
                            {
                                DateTime = b.MeasurementDateTime,
                                Value = (b.Errors - a.Errors) * 12
                            };
                        }, wrapper, startDate, endDate));
                    label = "Errored";
                }
                else if (filtered.IsChecked != null && filtered.IsChecked == true)
                {
                    dataSource = new EnumerableDataSource<MessageStatisticItem>
                        (getData((a, b) =>
                        {
                            return new MessageStatisticItem
                            {
                                DateTime = b.MeasurementDateTime,
                                Value = (b.Filtered - a.Filtered) * 12
                            };
                        }, wrapper, startDate, endDate));
                    label = "Filtered";
                }

                // Set for every channel, so the last channel's label remains. With no selected
                // channels it keeps its previous value.
                SelectedQueue = label;

                if (dataSource != null)
                {
                    // The X mapping also depends on MainHorizontalAxis being the date-time axis
                    // set in the constructor.
                    dataSource.SetXMapping(item => ((HorizontalDateTimeAxis)mStatisticsVM.Plotter.MainHorizontalAxis).ConvertToDouble(item.DateTime));
                    dataSource.SetYMapping(item => item.Value);

                    // The channel's position in ChannelWrappers picks its color from LineColors,
                    // and a random color is used past the end of that array. A selected wrapper
                    // that is not in ChannelWrappers gets no series.
                    int index = mStatisticsVM.ChannelWrappers.IndexOf(wrapper);
                    if (index >= 0)
                    {
                        mStatisticsVM.Plotter.AddLineGraph(dataSource,
                            index < mStatisticsVM.LineColors.Length ? mStatisticsVM.LineColors[index] : ColorHelper.RandomColor,
                            1,
                            wrapper.Channel.Name + " : " + label);
                    }
                }
            }
        }


        /// <summary>
        /// Get MsgCount for Correct Spikes on Graph (From Cache)
        /// </summary>
        /// <param name="mapFunction"></param>
        /// <param name="wrapper"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private IEnumerable<MessageStatisticItem> getData(Func<MessageStatisticHistory, MessageStatisticHistory, MessageStatisticItem> mapFunction, 
            StatsChannelWrapper wrapper, DateTime startDate, DateTime endDate)
        {
            // Lazy iterator: the cache is read only when the plotter enumerates the data source. A
            // channel with no cache entry, or with fewer than two entries in range, yields
            // nothing.
            if (mStatisticsVM.StatisticsCache.ContainsKey(wrapper.Channel.ChannelKey))
            {
                MessageStatisticHistory prev = null;
                // Keeps measurements within an hour beyond each end of the widened range, so the
                // first visible delta has a predecessor. Entries are paired in the cache's own
                // order, since nothing here sorts them.
                var stats = mStatisticsVM.StatisticsCache[wrapper.Channel.ChannelKey].Where(s =>
                    s.MeasurementDateTime >= startDate.AddMinutes(-60) &&
                    s.MeasurementDateTime <= endDate.AddMinutes(60));

                foreach (var newStat in stats)
                {
                    if (prev != null)
                    {
                        // A gap of more than six minutes between measurements inserts points with
                        // the default Value 0, so the line drops to zero instead of drawing a
                        // straight line across the gap.
                        if ((newStat.MeasurementDateTime - prev.MeasurementDateTime).TotalMinutes > 6)
                        {
                            // For example, with measurements at 10:00 and 10:20, zero points are
                            // yielded at 10:05 and 10:15, followed by the rate point at 10:20.
                            DateTime displayStartDate = newStat.MeasurementDateTime.AddMinutes(-5);
                            DateTime displayEndDate = prev.MeasurementDateTime.AddMinutes(5);
                            // If the gap is under ten minutes, the two padding times cross, for
                            // example 10:05 and 10:03 for an 8-minute gap. The assignment below
                            // sets both to the later padding time, so only one zero point is
                            // yielded.
                            if (displayEndDate > displayStartDate)
                            {
                                // overlapping: use a single point.
                                displayStartDate = displayEndDate = displayStartDate.AddMinutes((displayEndDate - displayStartDate).TotalMinutes);
                            }

                            yield return new MessageStatisticItem { DateTime = displayEndDate.ToLocalTime() };
                            if (displayStartDate != displayEndDate)
                                yield return new MessageStatisticItem { DateTime = displayStartDate.ToLocalTime() };
                        }

                        // The first measurement only becomes prev, so every rate point needs a
                        // preceding measurement.
                        yield return mapFunction(prev, newStat);
                    }

                    prev = newStat;
                }
            }
        }


        /// <summary>
        /// Creates optins for showing Msgs - Queued, Processed, Errored...
        /// </summary>
        private void AddLegendCombo()
        {
            // Throws if the legend is not a Border. If no element named LegendStackPanel is found,
            // the buttons are created and wired but never shown.
            var stackPanel = ((Border)mStatisticsVM.Legend).FindName("LegendStackPanel") as StackPanel;

            queued = new RadioButton
            {
                IsChecked = false,
                Content = "Queued",
                Margin = new Thickness(8, 0, 0, 0)
            };
            queued.PreviewMouseLeftButtonDown += itemSelected;

            // Processed is checked at start, so the first graph shows processed rates.
            processed = new RadioButton
            {
                IsChecked = true,
                Content = "Processed",
                Margin = new Thickness(8, 0, 0, 0)
            };
            processed.PreviewMouseLeftButtonDown += itemSelected;

            error = new RadioButton
            {
                IsChecked = false,
                Content = "Errored",
                Margin = new Thickness(8, 0, 0, 0)
            };
            error.PreviewMouseLeftButtonDown += itemSelected;

            filtered = new RadioButton
            {
                IsChecked = false,
                Content = "Filtered",
                Margin = new Thickness(8, 0, 0, 4)
            };
            filtered.PreviewMouseLeftButtonDown += itemSelected;

            if (stackPanel != null)
            {
                // Inserting each button at index 2 in reverse order leaves Queued, Processed,
                // Errored, Filtered at positions 2 to 5. The panel must already hold at least two
                // children, or Insert throws.
                stackPanel.Children.Insert(2, filtered);
                stackPanel.Children.Insert(2, error);
                stackPanel.Children.Insert(2, processed);
                stackPanel.Children.Insert(2, queued);
            }
        }


        /// <summary>
        /// Handles Switching between options .... Processed, Errored, Queued
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemSelected(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the button's own click handling, so checking
            // is done by hand below. Clicking the checked option unchecks it and leaves no series
            // drawn.
            e.Handled = true;

            var item = sender as RadioButton;
            if (item != null && item.IsChecked != null)
            {
                // Setting IsChecked to true on a WPF RadioButton unchecks the others in its group,
                // which keeps at most one option checked.
                item.IsChecked = !item.IsChecked.Value;

                // The graph is rebuilt for the view model's current range and then zoomed to fit
                // the new data.
                CreateGraph(mStatisticsVM.CurrentStartDate, mStatisticsVM.CurrentEndDate);
                mStatisticsVM.ZoomToData();
            }
        }


        /// <summary>
        /// Point type for the data source. Gap points leave Value at 0, and rate points carry the
        /// scaled counter change.
        /// </summary>
        private class MessageStatisticItem
        {
            public DateTime DateTime { get; set; }

            public long Value { get; set; }
        }
    }
}
