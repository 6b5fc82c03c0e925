/*
 * Backs the editor for an HL7 branch device, where each branch pairs a condition expression with a
 * destination queue and unmatched messages follow a configured fallback. The constructor loads
 * candidate queues on a background task, then assigns Config on the calling synchronization
 * context, selects the first branch and replays any preview requested before Config existed.
 * Config, collection and viewer events feed two paths: ProcessMessageForUI previews where the
 * current input HL7 message would go, and UpdateValidation writes destination errors into the
 * shared validation list. Destinations merges three fixed system options with the loaded queues so
 * both paths look up keys in one place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using System.ComponentModel;

using Alrora.Core.HL7;
using Alrora.Device;
using Alrora.MessageViewers;
using System.Collections.Specialized;
using Alrora.Share.Expression;


namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Its state stays null-tolerant until the queue load finishes, because Config is only assigned
    /// in that continuation.
    /// </summary>
    public class HL7BranchDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Host services shared with the surrounding device UI: progress bars, validation errors,
        /// the group key and the owning channel.
        /// </summary>
        private readonly IDeviceUIParams m_deviceUIParams;
        /// <summary>
        /// Set when a preview is requested while Config is still null, so the constructor's
        /// continuation can run it once Config is assigned.
        /// </summary>
        private bool m_processPending;

        public HL7BranchDeviceViewModel(HL7BranchDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            m_deviceUIParams = deviceUIParams;

            // The container exposes CommonDestinations and Queues as one sequence, so lookups by
            // DeviceKey find both system options and real queues.
            destinationsContainer = ObservableContainer<DestinationWrapper>.CreateContainer(Dispatcher);
            destinationsContainer.AddCollection(CommonDestinations);
            destinationsContainer.AddCollection(Queues);
  
            config.HL7Branches.CollectionChanged += ConfigChanged;
            config.PropertyChanged += ConfigChanged;
            // Conditions are passed through Config.ReplaceInTable before evaluation, so any change
            // to an in-table re-parses every branch's condition.
            config.InTables.MemberPropertyChanged += delegate { config.HL7Branches.ForEach(e => e.ConditionExpression.ParseExpression()); };

            // The continuation is scheduled on the current synchronization context and runs even
            // if loading failed, because GetQueues catches its own exceptions and the task still
            // completes.
            GetQueues()
                .ContinueWith(task =>
                {
                    Config = config;

                    SelectedBranch = config.HL7Branches.FirstOrDefault();

                    if (m_processPending)
                        ProcessMessageForUI();

                    IsLoaded = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ConfigChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these property names change the routing preview; every other property change is
            // ignored here.
            if (e.PropertyName == "BindingExpression" ||
                e.PropertyName == nameof(HL7Branch.DestinationQueue) ||
                e.PropertyName == nameof(HL7BranchDeviceConfiguration.NoMatchDestination) ||
                e.PropertyName == nameof(HL7Branch.IsEnabled))
            {
                ProcessMessageForUI();
            }
        }

        /// <summary>
        /// Adding or removing branches only revalidates; DeleteBranch refreshes the preview itself.
        /// </summary>
        private void ConfigChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateValidation();
        }

        /// <summary>
        /// Reuses, adds and removes wrappers so Queues mirrors the non-deleted server queues of
        /// other channels in the same group, numbering queues within each channel. The query runs
        /// on the thread pool while an indeterminate progress bar is shown.
        /// </summary>
        public Task GetQueues()
        {
            FrameworkElement progressBar = m_deviceUIParams.ProgressBars.AddWithReturn(WPFHelpers.CreateIndeterminateProgressBar());

            return Task.Run(() =>
            {
                try
                {
                    var groupKey = m_deviceUIParams.GroupKey;
                    var queues = m_deviceUIParams.OwnerChannel.GetServerQueues().Where(q => q.OwnerChannel != m_deviceUIParams.OwnerChannel && q.GroupKey == groupKey && !q.IsDeleted).ToList();

                    Guid lastChannel = Guid.Empty;
                    var index = 1;
                    // Events stay suspended during the bulk update; the finally block resumes them
                    // on the dispatcher even after a failure.
                    Destinations.SuspendEvents();
                    foreach (var queue in queues)
                    {
                        // The index restarts at 1 whenever the channel key changes, so queues from
                        // channels A, A, B get 1, 2, 1; only consecutive queues of a channel are
                        // counted together.
                        if (queue.OwnerChannel.ChannelKey != lastChannel)
                        {
                            index = 1;
                            lastChannel = queue.OwnerChannel.ChannelKey;
                        }
                        else
                            index++;

                        // Existing wrappers are matched by DeviceKey and kept, so bound selections
                        // keep the same object; unknown queues get a new wrapper.
                        var toChange = Queues.FirstOrDefault(q => q.DeviceKey == queue.DeviceKey) ?? Queues.AddWithReturn(new DestinationWrapper { DeviceKey = queue.DeviceKey, OwnerChannel = queue.OwnerChannel });
                        toChange.QueueIndex = index;
                    }

                    // Drops wrappers whose queue is no longer returned; the system options live in
                    // CommonDestinations and are untouched.
                    Queues.Remove(old => queues.All(q => q.DeviceKey != old.DeviceKey));
                }
                catch (Exception ex)
                {
                    // The error is shown and swallowed, so the returned task still completes
                    // normally.
                    DisplayErrorDialog(ex);
                }
                finally
                {
                    DispatchBackground(() =>
                    {
                        Destinations.ResumeEvents();
                        m_deviceUIParams.ProgressBars.Remove(progressBar);
                        UpdateValidation();
                    });
                }
            });
        }

        /// <summary>
        /// Evaluates every enabled branch's condition against the input message and lists each
        /// match with its destination, so several matches all appear. Invalid conditions are listed
        /// with their error. If no line was written, the configured no-match outcome is shown
        /// instead. Without a Config it only records the request.
        /// </summary>
        public void ProcessMessageForUI()
        {
            if (Config == null)
            {
                m_processPending = true;
                return;
            }

            m_processPending = false;
            // Validation runs even when there is no HL7 input message to preview.
            UpdateValidation();

            var msg = InOutViewers.InMessage as HL7Message;
            if (msg == null)
                return;

            HL7PathResolver resolver = new HL7PathResolver() { Resolver = msg };

            // Empty conditions fall back to "ALWAYS" and results are evaluated as booleans.
            ExpressionEvaluator expr = new ExpressionEvaluator() { DefaultExpression = "ALWAYS", IsCondition = true };
            StringBuilder messages = new StringBuilder();
            foreach (var branch in Config.HL7Branches.Where(e => e.IsEnabled))
            {
                // Because an invalid condition also writes a line, it suppresses the no-match text
                // below.
                expr.Expression = Config.ReplaceInTable(branch.ConditionExpression.Expression);
                if (expr.ValidationError != null)
                    messages.AppendLine(expr.Expression + " -> " + expr.ValidationError.Message);
                else if ((bool)expr.Evaluate(resolver))
                {
                    // Real queues show their channel name; system options have no owner channel
                    // and show their QueueName.
                    var queue = Destinations.FirstOrDefault(e => e.DeviceKey == branch.DestinationQueue);
                    string destination;
                    if (queue != null)
                    {
                        if (queue.OwnerChannel != null)
                            destination = queue.OwnerChannel.ChannelName;
                        else
                            destination = queue.QueueName;
                    }
                    else
                        destination = "[Queue Not Found!]";

                    // Shows the default expression for an empty condition so the line is not blank
                    // before the arrow.
                    messages.AppendLine((branch.ConditionExpression.IsEmpty ? branch.ConditionExpression.DefaultExpression : branch.ConditionExpression.Expression) + " -> " + destination);
                }
            }

            // Empty only when no enabled branch matched and none had a validation error.
            if (messages.Length == 0)
            {
                if (Config.NoMatchDestination == HL7BranchDeviceConfiguration.ERRORQUEUE)
                {
                    messages.AppendLine("Not Matched -> Fail");
                }
                else if (Config.NoMatchDestination == HL7BranchDeviceConfiguration.PASSTHROUGHOPTION)
                {
                    messages.AppendLine("Not Matched -> Pass Through");
                }
                else if (Config.NoMatchDestination == HL7BranchDeviceConfiguration.FILTERQUEUE)
                {
                    messages.AppendLine("Not Matched -> Filter");
                }
                else
                {
                    // Any value other than the three system constants is treated as a queue key
                    // and looked up like a branch destination.
                    var queue = Destinations.FirstOrDefault(e => e.DeviceKey == Config.NoMatchDestination);
                    string destination;
                    if (queue != null)
                    {
                        if (queue.OwnerChannel != null)
                            destination = queue.OwnerChannel.ChannelName;
                        else
                            destination = queue.QueueName;
                    }
                    else
                        destination = "[Queue Not Found!]";

                    messages.AppendLine("Not Matched -> " + destination);
                }

            }

            // The output viewer receives this plain-text summary rather than an HL7 message.
            InOutViewers.OutMessage = messages.ToString();
        }


        #region public properties
        public ICommand AddBranchCommand
        {
            get { return addBranchCommand ?? (addBranchCommand = new RelayCommand(AddBranchCommandExecute, e => true)); }
        }
        private RelayCommand addBranchCommand;

        private void AddBranchCommandExecute(object obj)
        {
            AddNewBranch();
        }
        public void AddNewBranch()
        {
            // New branches start enabled; adding one raises CollectionChanged, which runs
            // UpdateValidation for it.
            HL7Branch branch = new HL7Branch() { IsEnabled = true };

            Config.HL7Branches.Add(branch);
            SelectedBranch = branch;
        }
        public ICommand DeleteBranchCommand
        {
            get { return deleteBranchCommand ?? (deleteBranchCommand = new RelayCommand(e => DeleteBranch(SelectedBranch), f => SelectedBranch != null)); }
        }
        private RelayCommand deleteBranchCommand;

        /// <summary>
        /// Removes the branch and selects the one now at its index, or the new last branch. For [a,
        /// b, c], deleting b (i = 1) leaves count 2 &gt; 1, so c is selected; deleting c (i = 2)
        /// selects index Math.Max(1, 1), which is b. The preview is rerun because the removed
        /// branch may have matched.
        /// </summary>
        public void DeleteBranch(HL7Branch branch)
        {
            var i = Config.HL7Branches.IndexOf(branch);
            var v = Config.HL7Branches.Remove(branch);

            if (Config.HL7Branches.Count > 0)
                SelectedBranch = (Config.HL7Branches.Count > i ?
                                        Config.HL7Branches[i] :
                                        Config.HL7Branches[Math.Max(Config.HL7Branches.Count - 1, i - 1)]);
            ProcessMessageForUI();
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set
            {
                if (isLoaded != value)
                {
                    isLoaded = value;
                    RaisePropertyChanged(nameof(IsLoaded));
                }
            }
        }
        private bool isLoaded;

        public HL7BranchDeviceConfiguration Config
        {
            get
            {
                return config;
            }
            set
            {
                if (config != value)
                {
                    config = value;
                    RaisePropertyChanged(nameof(Config));
                }
            }
        }
        private HL7BranchDeviceConfiguration config;

        public SafeObservable<DestinationWrapper> Queues
        {
            get { return queues ?? (queues = SafeObservable<DestinationWrapper>.CreateSafeObservable(Dispatcher)); }
        }
        private SafeObservable<DestinationWrapper> queues;
        
        public ObservableContainer<DestinationWrapper> Destinations
        {
            get { return destinationsContainer; }
        }
        private ObservableContainer<DestinationWrapper> destinationsContainer;


        /// <summary>
        /// Three fixed system options keyed by the configuration constants, created once; a null
        /// OwnerChannel marks them in the preview and name lookups.
        /// </summary>
        ObservableCollection<DestinationWrapper> CommonDestinations => _common ?? (_common = new ObservableCollection<DestinationWrapper>
        {
            new DestinationWrapper { QueueName ="-Filtered Queue-", DeviceKey = HL7BranchDeviceConfiguration.FILTERQUEUE, QueueIndex = 1 },
            new DestinationWrapper { QueueName ="-Error Queue-", DeviceKey = HL7BranchDeviceConfiguration.ERRORQUEUE, QueueIndex = 1 },
            new DestinationWrapper { QueueName ="-Pass Through-", DeviceKey = HL7BranchDeviceConfiguration.PASSTHROUGHOPTION, QueueIndex = 1 },
        });

        ObservableCollection<DestinationWrapper> _common;
        
        /// <summary>
        /// Sorts system destinations first, then by group name, tab sequence and channel sequence;
        /// DeferRefresh applies the sorts in one refresh. It has no filter, so all three system
        /// options can be chosen as the no-match outcome.
        /// </summary>
        public ICollectionView NotMatchedDestinationsView
        {
            get {
                if (m_notMatchedView == null)
                {
                    m_notMatchedView = new ListCollectionView(Destinations);
                    using (m_notMatchedView.DeferRefresh())
                    {

                        m_notMatchedView.SortDescriptions.Add(new SortDescription("IsSystemDestination", ListSortDirection.Descending));
                        m_notMatchedView.SortDescriptions.Add(new SortDescription("OwnerChannel.Tab.Group.GroupEntity.Name", ListSortDirection.Ascending));
                        m_notMatchedView.SortDescriptions.Add(new SortDescription("OwnerChannel.Tab.TabEntity.Sequence", ListSortDirection.Ascending));
                        m_notMatchedView.SortDescriptions.Add(new SortDescription("OwnerChannel.ChannelEntity.Sequence", ListSortDirection.Ascending));
                    }
                }
                return m_notMatchedView;
            }
        }
        ICollectionView m_notMatchedView;

        public ICollectionView DestinationsView
        {
            get
            {
                if (departmentsView == null)
                {
                    departmentsView = new ListCollectionView(Destinations);
                    using (departmentsView.DeferRefresh())
                    {

                        departmentsView.SortDescriptions.Add(new SortDescription("IsSystemDestination", ListSortDirection.Descending));
                        departmentsView.SortDescriptions.Add(new SortDescription("OwnerChannel.Tab.Group.GroupEntity.Name", ListSortDirection.Ascending));
                        departmentsView.SortDescriptions.Add(new SortDescription("OwnerChannel.Tab.TabEntity.Sequence", ListSortDirection.Ascending));
                        departmentsView.SortDescriptions.Add(new SortDescription("OwnerChannel.ChannelEntity.Sequence", ListSortDirection.Ascending));
                    }
                    // Branch destinations exclude the error and filter options, leaving Pass
                    // Through and the real queues.
                    departmentsView.Filter = e => 
                    {
                        var value = ((DestinationWrapper)e).DeviceKey;
                        return value != HL7BranchDeviceConfiguration.ERRORQUEUE && value != HL7BranchDeviceConfiguration.FILTERQUEUE;
                    };
                }
                return departmentsView;
            }
        }
        ICollectionView departmentsView;


        public HL7Branch SelectedBranch
        {
            get { return selectedBranch; }
            set
            {
                if (selectedBranch != value)
                {
                    selectedBranch = value;

                    RaisePropertyChanged(nameof(SelectedBranch));
                }

            }
        }
        private HL7Branch selectedBranch;

        public IDeviceUIParams DeviceUIParams
        {
            get { return m_deviceUIParams; }
        }

        public ICommand EditTableCommand
        {
            get { return editTableCommand ?? (editTableCommand = new RelayCommand(ExecuteEditTableCommand, e => true)); }
        }
        private RelayCommand editTableCommand;

        private void ExecuteEditTableCommand(object obj)
        {
            // Opens a modal dialog over the main window to edit this Config.
            ManageDialog manage = new ManageDialog(Config);

            manage.Owner = System.Windows.Application.Current.MainWindow;
            manage.ShowDialog();
        }

        public InOutViewerProvider InOutViewers
        {
            get
            {
                if (m_inOutViewers == null)
                {
                    // Created on first access with an HL7 input viewer and a text output viewer;
                    // the handler is attached only once.
                    m_inOutViewers = new InOutViewerProvider(new Hl7Viewer(), new TextViewer(), DeviceUIParams, true) { CanDisplayDiffs = false, IsMessageNavigationEnabled = true };
                    m_inOutViewers.MessageChanged += InOutViewers_MessageChanged;
                }
                return m_inOutViewers;
            }
        }
        private InOutViewerProvider m_inOutViewers;
        
        private void InOutViewers_MessageChanged(object sender, MessageChangedEventArgs e)
        {
            // Only input changes rerun the preview; writing OutMessage therefore cannot trigger it
            // again.
            if (e.Viewer != InOutViewers.InViewer)
                return;
            ProcessMessageForUI();
        }
        #endregion

        /// <summary>
        /// Clears the shared errors, then numbers every branch from 1 in list order, disabled ones
        /// included. A branch is reported when its key is Guid.Empty or absent from Destinations,
        /// but IsValidDestination depends only on whether the key was found. All lines go into one
        /// ValidationError joined by newlines, so branches 2 and 3 failing give "Branch 2 has no
        /// destination\nBranch 3 has no destination".
        /// </summary>
        private void UpdateValidation()
        {
            m_deviceUIParams.ValidationErrors.Clear();

            //check if any queues have been deleted
            if (Config != null)
            {
                StringBuilder builder = new StringBuilder();

                int counter = 1;
                foreach (var branch in Config.HL7Branches)
                {
                    var dest = Destinations.FirstOrDefault(e => e.DeviceKey == branch.DestinationQueue);
                    if (dest == null || branch.DestinationQueue == Guid.Empty)
                    {
                        builder.AppendFormat("{0}Branch {1} has no destination", builder.Length > 0 ? "\n" : "", counter);
                    }

                    branch.IsValidDestination = dest != null;
                    counter++;
                }

                if (builder.Length > 0)
                    m_deviceUIParams.ValidationErrors.Add(new ValidationError(new DataErrorValidationRule(), this) { ErrorContent = builder.ToString() });
            }
        }
    }
}
