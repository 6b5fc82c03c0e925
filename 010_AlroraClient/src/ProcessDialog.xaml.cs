/*
 * Lists the server's processes, one per execution group key, lets the user check some and restarts
 * their execution groups through the server proxy. The constructor clears the running-channel
 * filter on every non-system tab, builds the list through AssignGroups and pre-checks the process
 * matching the given key. After that, FilterText pushes edits to those same tabs. Each process
 * holds ProcessGroups for the groups whose tabs have running channels, and each such tab receives
 * its running-channel statistics. Recycling asks for confirmation, hides the dialog during the
 * restarts, then closes it on success or shows it again with the error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ProcessDialog.xaml
    /// </summary>
    public partial class ProcessDialog
    {
        readonly ServerVm m_ServerVm;
        /// <summary>
        /// Key of the process to pre-check; null checks none.
        /// </summary>
        readonly Guid? m_ExecutionGroupKey;

        RelayCommand m_RecycleProcessCommand;
        ObservableCollection<AlroraProcess> m_ProcessStatuses;
        System.Windows.Data.ListCollectionView m_ProcessStatusesView;
        string m_FilterText;

        public ProcessDialog()
        {
            InitializeComponent();
            WPFHelpers.CapWindowAutoSizeHeight(this);
        }

        public ProcessDialog(ServerVm serverVm, Guid? executionGroupKey) : this()
        {
            m_ServerVm = serverVm;
            m_ExecutionGroupKey = executionGroupKey;

            // RunningChannelsFilter is state on the server's shared TabVm objects, so it is reset
            // here and again on Cancel.
            SetFilter(string.Empty);
            AssignGroups();

            if (executionGroupKey != null)
            {
                // AssignGroups adds each key only once, so at most one process matches.
                var p = ProcessStatuses.FirstOrDefault(p2 => p2.ExecutionGroupKey == executionGroupKey.Value);
                if (p != null)
                    p.IsChecked = true;
            }

            DataContext = this;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Resets the filter on the shared tabs so it does not carry over beyond this dialog.
            SetFilter(string.Empty);
            Close();
        }


        #region Recycling

        public ICommand RecycleProcessCommand
        {
            get
            {
                // CanExecute is true while any process is checked. Execute starts RecycleProcess
                // without awaiting it, so its errors are handled inside it.
                return m_RecycleProcessCommand ?? (m_RecycleProcessCommand = new RelayCommand(
                    delegate { RecycleProcess(); },
                    delegate { return ProcessStatuses.Any(ps => ps.IsChecked); }
                    ));
            }
        }

        async Task RecycleProcess()
        {
            // Takes a snapshot of the checked processes so later check changes do not affect the
            // loop.
            var selectedProcs = ProcessStatuses.Where(p => p.IsChecked).ToList();
            if (selectedProcs.Count == 0) return;

            const string yesText = "Recycle the following process(es)? All associated channels will be recycled.";

            // The message lists each process through ToString, for example "Alrora.exe [status]";
            // any result other than true cancels.
            if (new YesDialog
            {
                MessageText = yesText + "\n\n" + selectedProcs.Stringify("\n"),
                Title = "Recycle?"

            }.ShowDialog() != true)
                return;

            // The dialog is hidden while the restarts run, and the main window shows an
            // indeterminate progress bar instead.
            Hide();
            var progressBar = MainWindowVm.CreateIndeterminateProgressBar();
            try
            {
                m_ServerVm.MainWindowVm.ProgressBars.Add(progressBar);

                // Restarts run one after another, and the first exception skips the remaining
                // ones.
                foreach (var proc in selectedProcs)
                {
                    await m_ServerVm.Proxy.RestartExecutionGroupAsync(proc.ExecutionGroupKey);
                }

                m_ServerVm.MainWindowVm.ProgressBars.Remove(progressBar);
            }
            catch (Exception ex)
            {
                // On failure the bar is removed and the dialog reappears with the error, and it
                // stays open so the user can retry.
                m_ServerVm.MainWindowVm.ProgressBars.Remove(progressBar);
                Show();
                DisplayErrorDialog(ex);
                return;
            }

            Close();
        }

        #endregion Recycling

        public ObservableCollection<AlroraProcess> ProcessStatuses
        {
            get { return m_ProcessStatuses ?? (m_ProcessStatuses = new ObservableCollection<AlroraProcess>()); }
        }

        public System.ComponentModel.IEditableCollectionView ProcessStatusesView
        {
            get
            {
                if (m_ProcessStatusesView == null)
                {
                    m_ProcessStatusesView = new System.Windows.Data.ListCollectionView(ProcessStatuses);
                    // Sorting IsChecked in descending order puts checked processes (true) before
                    // unchecked ones.
                    m_ProcessStatusesView.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsChecked", System.ComponentModel.ListSortDirection.Descending));
                }

                return m_ProcessStatusesView;
            }
        }

        public Guid? ExecutionGroupKey
        {
            get { return m_ExecutionGroupKey; }
        }

        /// <summary>
        /// Builds one AlroraProcess for each distinct execution group key found on visible,
        /// non-system tabs. Under each process it lists the groups and tabs that have running
        /// channels.
        /// </summary>
        private void AssignGroups()
        {
            try
            {
                // The statistics carry the state as text, so the enum's name is used for the
                // comparison.
                var runningState = ChannelState.Running.ToString();
                var procGroups = new Dictionary<Guid, string>();

                // The first non-system, non-hidden tab for each key supplies that process's
                // ProcessInfo text; later tabs with the same key are skipped.
                foreach (var tab in m_ServerVm.Groups.SelectMany(g => g.Tabs))
                {
                    if (tab.IsSystemTab || tab.IsHiddenTab || procGroups.ContainsKey(tab.TabEntity.ExecutionGroupKey)) continue;
                    procGroups.Add(tab.TabEntity.ExecutionGroupKey, tab.TabEntity.ProcessInfo);
                }

                foreach (var proc in procGroups)
                {
                    var alroraProcess = ProcessStatuses.AddWithReturn(new AlroraProcess { ProcessStatus = proc.Value, ExecutionGroupKey = proc.Key });

                    // Only groups with running or paused channels are scanned. Within them, hidden
                    // tabs are included, and a tab counts only if at least one channel statistic
                    // is in the running state.
                    foreach (var group in m_ServerVm.Groups
                        .Where(g => g.RunningChannels > 0 || g.PausedChannels > 0)
                        .ToList())
                    {
                        ProcessGroup pg = null;

                        foreach (var tabVm in group.Tabs
                            .Where(t => !t.IsSystemTab && t.TabEntity.ExecutionGroupKey == proc.Key)
                            .ToList())
                        {
                            var channelStats = m_ServerVm.StatsCache.GetTabStatistics(tabVm.TabEntity.ChannelGroupKey)
                                .Where(c => c.ActualStateTypeCode == runningState).ToList();
                            if (!channelStats.Any()) continue;

                            // The ProcessGroup is created lazily, so a group with no qualifying
                            // tab adds nothing to the process.
                            if (pg == null)
                            {
                                pg = alroraProcess.Groups.AddWithReturn(new ProcessGroup { Name = group.GroupEntity.Name });
                            }

                            pg.Tabs.Add(tabVm);

                            // Each tab has a single execution group key, so it gets its list only
                            // under its own process.
                            tabVm.RunningChannelsProcessDialog = channelStats;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with code 5447, and the list may be left partially built.
                m_ServerVm.Logger.ErrorFormat(5447, "Failed to display groups with their associated process (Process Dialog). {0}", ex.GetExceptionChain());
            }
        }

        public string FilterText
        {
            get { return m_FilterText; }
            set
            {
                // Unchanged values return early, so the property is not re-raised and the tabs are
                // not filtered again.
                if (m_FilterText == value) return;
                m_FilterText = value;
                RaisePropertyChanged("FilterText");

                SetFilter(value);
            }
        }

        private void SetFilter(string filter)
        {
            // Gives every non-system tab in every group the same filter text.
            foreach (var group in m_ServerVm.Groups)
            {
                foreach (var tab in group.Tabs.Where(t => !t.IsSystemTab))
                    tab.RunningChannelsFilter = filter;
            }
        }

    }

    /// <summary>
    /// One checkable row per execution group key; IsChecked raises change notifications, which the
    /// checked-first sort and the CanExecute of RecycleProcessCommand read.
    /// </summary>
    public class AlroraProcess : NotifyBase
    {
        List<ProcessGroup> m_Groups;
        bool m_IsChecked;

        public string ProcessStatus { get; set; }
        public Guid ExecutionGroupKey { get; set; }
        public List<ProcessGroup> Groups { get { return m_Groups ?? (m_Groups = new List<ProcessGroup>()); } }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked == value) return;
                m_IsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public override string ToString()
        {
            // Used in the confirmation text; a null status appears as "?".
            return "Alrora.exe [" + (ProcessStatus??"?") + "]";
        }
    }

    public class ProcessGroup
    {
        SafeTracker<TabVm> m_Tabs;

        public string Name { get; set; }
        public Guid ExecutionGroupKey { get; set; }
        /// <summary>
        /// The tab collection is created on first access with the application's dispatcher.
        /// </summary>
        public SafeTracker<TabVm> Tabs { get { return m_Tabs ?? (m_Tabs = new SafeTracker<TabVm>(Application.Current.Dispatcher)); } }

        public override string ToString()
        {
            return Name ?? "?";
        }
    }
}
