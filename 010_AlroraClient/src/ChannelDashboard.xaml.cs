/*
 * Code-behind for a dashboard grid of channels that drives hover read-outs on each row's speed
 * chart, click-drag time spans and column sorting. Mouse moves over a chart map the pointer's X
 * position to an entry in the row view model's SpeedStats and push the hovered entry, a label
 * offset and a hover flag back into that view model. While a chart is hovered, the handler listens
 * for changes to that collection and recomputes the read-out under the pointer, detaching on mouse
 * leave. Pressing the left button stores a start time in m_RangeStart that later hovers measure
 * against, and releasing clears it. Sorting replaces the server view's sort with a per-column
 * comparer that keeps summary and system channels at the top in either direction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.MicroCharts;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
	public partial class Dashboard : UserControl
	{
		/// <summary>
		/// Measurement time of the statistic hovered when the left button went down;
		/// DateTime.MinValue means no range is being measured, which makes SetTime report a span of
		/// 0.
		/// </summary>
		private DateTime m_RangeStart;
		
		public Dashboard()
		{
			InitializeComponent();
		}
        
        void Channel_OnSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if(ChannelsGrid.SelectedItem != null)
            {
               ScrollIntoView(ChannelsGrid.SelectedItem as ChannelStatisticVm);
            }
        }

        /// <summary>
        /// Queued at Background priority so the grid scrolls after pending layout and render work
        /// has run, not in the middle of the selection change; a null or non-ChannelStatisticVm
        /// item is ignored.
        /// </summary>
        public void ScrollIntoView( ChannelStatisticVm channelStatisticVm )
        {
            if (channelStatisticVm != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                                                  ChannelsGrid.ScrollIntoView(channelStatisticVm)),
                                       DispatcherPriority.Background);
            }
        }

	    void RealTimeChart_OnMouseMove(object sender, MouseEventArgs e)
		{
			var chart = sender as MicroXYChart;

			if (chart == null)
				return;
			
			var mousePos = e.MouseDevice.GetPosition(chart);

			SetTime(chart, mousePos);
		}
		
		/// <summary>
		/// Turns a pointer position into a hovered statistic. Example: ActualWidth 200, X 50, 9
		/// samples: percent 0.25, idx 8, idxLocation 2, the statistic read is SpeedStats[1], and
		/// the offset is 200 * 2/8 = 50, under the cap of 160. Any exception, such as a wrong
		/// DataContext type or an empty SpeedStats, is swallowed so hovering never raises.
		/// </summary>
		void SetTime(MicroXYChart chart, Point pos)
		{
			try
			{
				var percent = pos.X / chart.ActualWidth;

				var vm = ((ChannelStatisticVm)chart.DataContext);
				var idx = vm.SpeedStats.Count - 1;
				// Rounds to the nearest sample position; AwayFromZero sends an exact half, e.g.
				// 2.5, up to 3.
				var idxLocation = (int)Math.Round(idx * percent, 0, MidpointRounding.AwayFromZero);
				
				// The statistic shown is the one before the rounded position, clamped so position
				// 0 still reads the first entry.
				var stats = vm.SpeedStats[Math.Max(idxLocation - 1, 0)];

				var offSet = chart.ActualWidth*((double)idxLocation/(double)idx);

				// Capped 40 pixels short of the right edge so the label placed at this offset
				// stays within the chart.
				vm.ChartOffset = Math.Min(offSet, chart.ActualWidth - 40);
				vm.HoveredStatistic = stats;
				vm.IsChartHovered = true;
				// Removing before adding keeps exactly one subscription even though this runs on
				// every mouse move; without the removal each move would attach another handler and
				// refresh the read-out many times per change.
				vm.SpeedStats.CollectionChanged -= StatsChanged;
				vm.SpeedStats.CollectionChanged += StatsChanged;

				// While a range is active this is the whole-second distance from the press to the
				// hovered sample, truncated and made positive, so dragging either way works.
				// Example: start 10:00:00, hovered 10:01:30.7 gives 90.
				vm.ChartTimeSpan = m_RangeStart != DateTime.MinValue ? Math.Abs(((int) vm.HoveredStatistic.MeasurementDateTime.Subtract(m_RangeStart).TotalSeconds)) : 0;
			}
			catch { }
		}

        /// <summary>
        /// Keeps the hover read-out current when new samples arrive while the pointer rests still.
        /// It locates the chart from the element under the mouse, not from the sender, and stops if
        /// the pointer is over nothing or the helper finds no MicroXYChart.
        /// </summary>
        void StatsChanged(object sender, EventArgs e)
        {
            var directlyOver = Mouse.DirectlyOver as FrameworkElement;

            if (directlyOver == null)
                return;

            var chart = WPFHelpers.GetParentOfType(directlyOver, typeof (MicroXYChart)) as MicroXYChart;

            if (chart == null)
                return;

            // Deferred through the dispatcher so SetTime reads the collection after the current
            // change notification has finished, using the pointer position at that later moment.
            Dispatcher.BeginInvoke(new Action(() =>
                                    SetTime(chart, Mouse.GetPosition(chart)))
                                            );
        }

		/// <summary>
		/// Clears the hover flag and detaches StatsChanged so further collection changes no longer
		/// refresh a chart the pointer has left; errors are ignored as in SetTime.
		/// </summary>
		void RealTimeChart_OnMouseLeave(object sender, MouseEventArgs e)
		{
			try
			{
				var chart = sender as MicroXYChart;

				if (chart == null)
					return;

				var vm = ((ChannelStatisticVm) chart.DataContext);
				vm.IsChartHovered = false;
				vm.SpeedStats.CollectionChanged -= StatsChanged;
			}
			catch { }
		}

		/// <summary>
		/// Starts a range at the statistic last set by SetTime, so it relies on a mouse move over
		/// this chart having run first.
		/// </summary>
		void RealTimeChart_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            var chart = sender as MicroXYChart;

            if (chart == null)
                return;

            var vm = ((ChannelStatisticVm)chart.DataContext);
			m_RangeStart = vm.HoveredStatistic.MeasurementDateTime;
		}

		/// <summary>
		/// Ends the range; the next SetTime then reports a span of 0.
		/// </summary>
		void RealTimeChart_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
            m_RangeStart = DateTime.MinValue;
		}

        /// <summary>
        /// Replaces the DataGrid's built-in sort with a custom comparer chosen by the column's
        /// DisplayIndex, so reordering columns changes which comparer a column gets.
        /// </summary>
        void ChannelsGrid_OnSorting(object sender, DataGridSortingEventArgs e)
        {
            var dataGridColumn = e.Column;

            // Toggles the direction before building the comparer: Ascending becomes Descending,
            // while Descending or no direction (the first click) becomes Ascending, so
            // SortDirection.Value below always has a value.
            dataGridColumn.SortDirection = (e.Column.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;

            var serverVm = DataContext as ServerVm;

            if (serverVm == null)
            {
                return;
            }

            // Stays null for display indexes with no case here, e.g. 0.
            IComparer sortFunc = null;

            switch (e.Column.DisplayIndex)
            {
                // Name
                case 1:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => String.Compare(x.ChannelStatistic.ChannelName, y.ChannelStatistic.ChannelName, StringComparison.InvariantCultureIgnoreCase));
                    break;

                // State
                case 2:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value, (x, y) =>
                    {
                        // Appending "paused" orders a paused channel right after unpaused channels
                        // of the same state code, e.g. "Running" before "Runningpaused".
                        var xS = x.ChannelStatistic.ActualStateTypeCode;
                        var yS = y.ChannelStatistic.ActualStateTypeCode;

                        if(x.IsPaused)
                        {
                            xS += "paused";
                        }
                        if(y.IsPaused)
                        {
                            yS += "paused";
                        }
                        
                        return String.Compare(xS, yS, StringComparison.InvariantCultureIgnoreCase);
                    });
                    break;

                // Server
                case 3:
                    // Ordered by the machine name of the server behind each row's tab group.
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => String.Compare(x.Tab.Group.GroupEntity.ApplicationServer.MachineName,
                                                                                y.Tab.Group.GroupEntity.ApplicationServer.MachineName,
                                                                                StringComparison.InvariantCultureIgnoreCase));
                    break;

                // Group
                case 4:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => String.Compare(x.Tab.Group.GroupEntity.Name, y.Tab.Group.GroupEntity.Name,
                                                                                StringComparison.InvariantCultureIgnoreCase));
                    break;

                // Tab
                case 5:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => String.Compare(x.Tab.TabEntity.Name, y.Tab.TabEntity.Name,
                                                                                StringComparison.InvariantCultureIgnoreCase));
                    break;

                // Err
                case 6:
                    // Channels with no statistic sort before those with one (in ascending order);
                    // two without compare equal.
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x,y) =>
                                                       {
                                                           if(x.ChannelStatistic != null && y.ChannelStatistic != null)
                                                           {
                                                               return x.ChannelStatistic.ErrorCountLast30Min.CompareTo(y.ChannelStatistic.ErrorCountLast30Min);
                                                           }

                                                           if(x.ChannelStatistic == null && y.ChannelStatistic == null)
                                                           {
                                                               return 0;
                                                           }

                                                           return x.ChannelStatistic == null ? -1 : 1;
                                                       });
                    break;

                // Queued
                case 7:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.Queued.CompareTo(y.Statistic.Queued));
                    break;

                // Processed
                case 8:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.Processed.CompareTo(y.Statistic.Processed));
                    break;

                // Errored
                case 9:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.Errored.CompareTo(y.Statistic.Errored));
                    break;

                // Filtered
                case 10:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.Filtered.CompareTo(y.Statistic.Filtered));
                    break;

                // Total
                case 11:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.TotalMessages.CompareTo(y.Statistic.TotalMessages));
                    break;

                // Speed
                case 12:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) => x.Statistic.ProcessSpeed.CompareTo(y.Statistic.ProcessSpeed));
                    break;

                // Last Queued
                case 13:
                    // A missing date counts as earlier than any date, so channels that never
                    // queued come first in ascending order; the same rule holds for the next two
                    // date columns.
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) =>
                                                           {
                                                               DateTime? nullDate = null;

                                                               var xDate = x.Statistic.LastQueuedDateTime; var yDate = y.Statistic.LastQueuedDateTime;

                                                               if (xDate != nullDate && yDate != nullDate)
                                                               {
                                                                   return xDate.Value.CompareTo(yDate.Value);   
                                                               }

                                                               if (xDate != nullDate)
                                                                                           return 1;

                                                               if (yDate != nullDate)
                                                                                           return -1;

                                                                               return 0; 
                                                           });
                    break;

                // Last Processed
                case 14:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) =>
                                                           {
                                                               DateTime? nullDate = null;

                                                               var xDate = x.Statistic.LastProcessedDateTime; var yDate = y.Statistic.LastProcessedDateTime;

                                                               if (xDate != nullDate && yDate != nullDate)
                                                               {
                                                                   return xDate.Value.CompareTo(yDate.Value);   
                                                               }

                                                               if (xDate != nullDate)
                                                                                           return 1;

                                                               if (yDate != nullDate)
                                                                                           return -1;

                                                               return 0; 
                                                           });
                    break;

                // Last Errored
                case 15:
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) =>
                                                       {
                                                           DateTime? nullDate = null;

                                                           var xDate = x.Statistic.LastErroredDateTime; var yDate = y.Statistic.LastErroredDateTime;

                                                           if (xDate != nullDate && yDate != nullDate)
                                                           {
                                                               return xDate.Value.CompareTo(yDate.Value);   
                                                           }

                                                           if (xDate != nullDate)
                                                                                       return 1;

                                                           if (yDate != nullDate)
                                                                                       return -1;

                                                           return 0; 
                                                       });
                    break;

                // Last Error
                case 16:
                    // Missing statistics sort first, as in the error count column; LastError
                    // strings compare by invariant culture, ignoring case.
                    sortFunc = new ChannelSortComparer(e.Column.SortDirection.Value,
                                                       (x, y) =>
                                                       {
                                                           if (x.ChannelStatistic != null && y.ChannelStatistic != null)
                                                           {
                                                               return String.Compare(x.ChannelStatistic.LastError, y.ChannelStatistic.LastError, StringComparison.InvariantCultureIgnoreCase);
                                                           }

                                                           if (x.ChannelStatistic == null && y.ChannelStatistic == null)
                                                           {
                                                               return 0;
                                                           }

                                                           return x.ChannelStatistic == null ? -1 : 1;

                                                       });
                    break;
            }

            // When a comparer was chosen it becomes the ListCollectionView's CustomSort, which
            // makes the view re-sort; the cast requires DashboardChannelsView to be a
            // ListCollectionView. Only then is the event marked handled, so columns without a
            // comparer fall back to the grid's own sorting.
            if (sortFunc == null)
                return;

            ((ListCollectionView)serverVm.DashboardChannelsView).CustomSort = sortFunc;

            e.Handled = true;
        }

        /// <summary>
        /// Starts each selected channel one after another, awaiting each before the next. The
        /// selection is copied with ToList first so it can change during the awaits without
        /// breaking the loop, and a failure on one channel is ignored so the rest are still
        /// started.
        /// </summary>
        private async void StartSelectedChannels_Click(object sender, RoutedEventArgs e)
        {
            foreach(var entity in ChannelsGrid.SelectedItems.Cast<ChannelStatisticVm>().ToList())
            {
                try
                {
                    await entity.StartChannelAsync();    
                }
                catch {}
            }
        }

        /// <summary>
        /// Same sequence as the start handler: copy the selection, stop each channel in turn, and
        /// let a failure on one channel leave the others to continue.
        /// </summary>
        private async void StopSelectedChannels_Click(object sender, RoutedEventArgs e)
        {
            foreach(var entity in ChannelsGrid.SelectedItems.Cast<ChannelStatisticVm>().ToList())
            {
                try
                {
                    await entity.StopChannelAsync();    
                }
                catch{}
            }
        }

        /// <summary>
        /// Wraps a per-column comparison with the sort direction and the rule that summary and
        /// system channels come first.
        /// </summary>
        class ChannelSortComparer : System.Collections.IComparer
        {
            private readonly ListSortDirection m_ListSortDir;
            /// <summary>
            /// Compares in ascending terms; Compare swaps its arguments to get descending order, so
            /// these functions never look at the direction.
            /// </summary>
            private readonly Func<ChannelStatisticVm, ChannelStatisticVm, int> m_CompareFunc;

            public ChannelSortComparer(ListSortDirection direction, Func<ChannelStatisticVm, ChannelStatisticVm, int> compareFunc)
            {
                m_ListSortDir = direction;
                m_CompareFunc = compareFunc;
            }

            /// <summary>
            /// For descending order the arguments are swapped, which reverses every result of
            /// m_CompareFunc. The pinned-row checks multiply by mult to cancel that swap: ascending
            /// with x a summary gives -1 (x first); descending with y a summary has a = y and gives
            /// 1 (y first). Summary or system rows therefore stay at the top in both directions.
            /// </summary>
            public int Compare(object x, object y)
            {
                var a = m_ListSortDir == ListSortDirection.Ascending ? x as ChannelStatisticVm : y as ChannelStatisticVm;
                var b = m_ListSortDir == ListSortDirection.Ascending ? y as ChannelStatisticVm : x as ChannelStatisticVm;

                var mult = m_ListSortDir == ListSortDirection.Ascending ? 1 : -1;

                // An item that is not a ChannelStatisticVm compares equal to anything.
                if(a == null || b == null)
                {
                    return 0;
                }

                if(a.IsSummaryChannel || a.IsSystemEntity)
                {
                    return -1*mult;
                }

                if(b.IsSummaryChannel || b.IsSystemEntity)
                {
                    return 1*mult;
                }

                return m_CompareFunc.Invoke(a, b);
            }
        }
    }
}
