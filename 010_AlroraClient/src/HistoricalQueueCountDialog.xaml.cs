/*
 * Shows one device's historical queue statistics in a data grid and keeps a running total of the
 * Count column. Changing the statistics type, the preset range or, while the custom pickers are
 * shown, either custom date re-runs GetQueueStatsAsync. That method resolves the device view model
 * through the ServerMethodsProvider, asks the server for a table covering the chosen range in UTC,
 * totals every row and publishes the table as StatsView. Selecting grid cells replaces that total
 * with the sum over the selected rows. Each settable property raises a change notification only
 * when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for HistoricalQueueCountDialog.xaml
    /// </summary>
    public partial class HistoricalQueueCountDialog : WindowBase
    {
        /// <summary>
        /// Device whose statistics are queried; set only by the two-argument constructor, so a
        /// dialog built with the parameterless one keeps Guid.Empty here.
        /// </summary>
        private readonly Guid m_DeviceKey;
        /// <summary>
        /// Used to look up the device view model on every query; when only the parameterless
        /// constructor ran it stays null, and a later query then throws and ends in the error
        /// dialog.
        /// </summary>
        private readonly ServerMethodsProvider m_ServerMethodsProvider;
        /// <summary>
        /// True from the start of a query until it finishes or fails; GetQueueStatsAsync checks it
        /// to refuse a second concurrent query.
        /// </summary>
        private bool m_IsQuerying;
        private DataView m_StatsView;
        private StatisticsType m_SelectedStatsView;
        private List<DateRangesWithCustom> m_DateStampRanges;
        private DateTime m_CustomDateRangeStart;
        private DateTime m_CustomDateRangeEnd;
        private Visibility m_CustomDateRangeVisibility;
        private DateRangesWithCustom m_FilterDateStamp;
        private string m_SumOfSelected;

        public HistoricalQueueCountDialog()
        {
            // The default custom range runs from midnight 60 days ago to midnight of tomorrow, so
            // all of today is included; the pickers start hidden.
            m_CustomDateRangeStart = DateTime.Now.Date.AddDays(-60);
            m_CustomDateRangeEnd = DateTime.Now.AddDays(1).Date;
            m_CustomDateRangeVisibility = Visibility.Collapsed;
            InitializeComponent();
            // The window binds to its own properties.
            DataContext = this;
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets the default range and builds the UI
        /// before the device and provider are stored and the first query starts.
        /// </summary>
        public HistoricalQueueCountDialog(Guid deviceKey, ServerMethodsProvider serverMethodsProvider)
            : this()
        {
            m_DeviceKey = deviceKey;
            m_ServerMethodsProvider = serverMethodsProvider;
            // Not awaited: the constructor returns before the server answers, and results arrive
            // later through StatsView and SumOfSelected.
            GetQueueStatsAsync();
        }

        public bool IsQuerying
        {
            get
            {
                return m_IsQuerying;
            }
            set
            {
                if (m_IsQuerying != value)
                {
                    m_IsQuerying = value;
                    RaisePropertyChanged("IsQuerying");
                }
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and every failure has to be caught
        /// inside; the catch resets IsQuerying and shows the error.
        /// </summary>
        private async void GetQueueStatsAsync()
        {
            try
            {
                // A request made while one is in flight is dropped rather than queued, so a
                // setting changed mid-query does not by itself start a fresh query.
                if (IsQuerying)
                {
                    return;
                }

                IsQuerying = true;
                // Clearing the view empties the grid while waiting; on failure it stays empty.
                StatsView = null;

                // These defaults cover today from midnight up to now and stay in force for any
                // filter value not matched below.
                DateTime start = DateTime.Now.Date;
                DateTime end = DateTime.Now;

                switch (FilterDateStamp)
                {
                    // Preset ranges count back from the current time, not from midnight:
                    // Last_2_Days starts exactly 48 hours before now.
                    case DateRangesWithCustom.Last_2_Days:
                        {
                            start = DateTime.Now.AddDays(-2);
                            break;
                        }
                    case DateRangesWithCustom.Last_7_Days:
                        {
                            start = DateTime.Now.AddDays(-7);
                            break;
                        }
                    case DateRangesWithCustom.Last_30_Days:
                        {
                            start = DateTime.Now.AddDays(-30);
                            break;
                        }
                    // Custom takes both ends from the pickers, which by default run up to midnight
                    // of tomorrow.
                    case DateRangesWithCustom.Custom:
                        {
                            start = CustomDateRangeStart;
                            end = CustomDateRangeEnd;
                            break;
                        }
                    default:
                        break;
                }

                // A device the provider no longer knows becomes an exception, handled by the catch
                // like any server error.
                var delivveryVm = m_ServerMethodsProvider.FindDeviceVm(m_DeviceKey);
                if (delivveryVm == null)
                {
                    throw new Exception("Device lookup failed");
                }

                // Both ends are sent in UTC; the repository key comes from the group that owns the
                // tab of the device's channel.
                var hqData = await delivveryVm.Channel.Server.Proxy.GetStatisticAsync(delivveryVm.Channel.Tab.Group.GroupEntity.RepositoryKey, SelectedStatsView,
                                                                               m_DeviceKey, start.ToUniversalTime(),
                                                                               end.ToUniversalTime());

                // Add up the queue count
                long sum = 0;
                // Convert.ToInt64 accepts any numeric Count column type; a DBNull or non-numeric
                // value throws and ends in the error dialog.
                for (int i = 0; i < hqData.Rows.Count; i++)
				{
                    sum += Convert.ToInt64(hqData.Rows[i]["Count"]);
                }

                // The '#,#' format groups digits by the current culture, e.g. 1234567 becomes
                // 1,234,567 in en-US, and a total of 0 formats as an empty string.
                SumOfSelected = sum.ToString("#,#");

                StatsView = hqData.DefaultView;
                // Cleared only after the view is published; the catch clears it on failure.
                IsQuerying = false;
            }
            catch (Exception ex)
            {
                IsQuerying = false;
                DisplayErrorDialog(ex);
            }
        }

        public DataView StatsView
        {
            get
            {
                return m_StatsView;
            }
            set
            {
                if (m_StatsView != value)
                {
                    m_StatsView = value;
                    RaisePropertyChanged("StatsView");
                }
            }
        }

        public StatisticsType SelectedStatsView
        {
            get
            {
                return m_SelectedStatsView;
            }
            set
            {
                if (m_SelectedStatsView != value)
                {
                    m_SelectedStatsView = value;
                    RaisePropertyChanged("SelectedStatsView");
                    // A new statistics type re-queries with the current date range.
                    GetQueueStatsAsync();
                }
            }
        }

        public List<DateRangesWithCustom> DateStampRanges
        {
            get
            {
                // Built on first read from every value of the enum, then reused.
                if (m_DateStampRanges == null)
                {
                    m_DateStampRanges = new List<DateRangesWithCustom>();

                    foreach (DateRangesWithCustom item in Enum.GetValues(typeof(DateRangesWithCustom)))
                    {
                        m_DateStampRanges.Add(item);
                    }
                }

                return m_DateStampRanges;
            }
        }

        public DateTime CustomDateRangeStart
        {
            get
            {
                return m_CustomDateRangeStart;
            }
            set
            {
                if (m_CustomDateRangeStart != value)
                {
                    m_CustomDateRangeStart = value;
                    RaisePropertyChanged("CustomDateRangeStart");

                    // A date edited while the custom range is hidden is only stored; it takes
                    // effect on the next query run with Custom selected.
                    if (CustomDateRangeVisibility == Visibility.Visible)
                    {
                        GetQueueStatsAsync();
                    }
                }
            }
        }

        public DateTime CustomDateRangeEnd
        {
            get
            {
                return m_CustomDateRangeEnd;
            }
            set
            {
                if (m_CustomDateRangeEnd != value)
                {
                    m_CustomDateRangeEnd = value;
                    RaisePropertyChanged("CustomDateRangeEnd");

                    // Same rule as the start date: query only while the custom pickers are
                    // visible.
                    if (CustomDateRangeVisibility == Visibility.Visible)
                    {
                        GetQueueStatsAsync();
                    }
                }
            }
        }

        public Visibility CustomDateRangeVisibility
        {
            get
            {
                return m_CustomDateRangeVisibility;
            }
            set
            {
                if (m_CustomDateRangeVisibility != value)
                {
                    m_CustomDateRangeVisibility = value;
                    RaisePropertyChanged("CustomDateRangeVisibility");
                }
            }
        }

        public DateRangesWithCustom FilterDateStamp
        {
            get
            {
                return m_FilterDateStamp;
            }
            set
            {
                if (m_FilterDateStamp != value)
                {
                    m_FilterDateStamp = value;
                    RaisePropertyChanged("FilterDateStamp");

                    // Choosing Custom only reveals the pickers and does not query; a query runs
                    // once a date or the statistics type changes. Any other choice hides the
                    // pickers and queries at once.
                    if (m_FilterDateStamp == DateRangesWithCustom.Custom)
                    {
                        CustomDateRangeVisibility = Visibility.Visible;
                    }
                    else
                    {
                        CustomDateRangeVisibility = Visibility.Collapsed;
                        GetQueueStatsAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Sums Count once per distinct row, however many of its cells are selected. Example: three
        /// cells of a row with Count 10 plus one cell of a row with Count 5 give 15.
        /// </summary>
        private void DataGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var uniqueRows = new HashSet<DataRow>();
            var sum = 0L;
            foreach (DataGridCellInfo dataGridCellInfo in dataGrid.SelectedCells)
            {
                // The cast relies on the grid's items coming from StatsView, whose items are
                // DataRowView.
                var row = ((DataRowView)dataGridCellInfo.Item).Row;
                if (uniqueRows.Contains(row))
                {
                   continue;
                }

                uniqueRows.Add(row);
                sum += Convert.ToInt64(row["Count"]);
            }

            // An empty selection sums to 0, which '#,#' shows as an empty string; this replaces
            // the whole-table total set by the query.
            SumOfSelected = sum.ToString("#,#");
        }

        public string SumOfSelected
        {
            get
            {
                return m_SumOfSelected;
            }

            set
            {
                if (m_SumOfSelected != value)
                {
                    m_SumOfSelected = value;
                    RaisePropertyChanged("SumOfSelected");
                }
            }
        }
    }
}
