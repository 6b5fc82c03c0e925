/*
 * Supports the queue message grid: resetting the query from a cell's context menu, copying
 * messages back into this queue, exporting messages to a file, and turning the query parameter
 * properties into a MessageQueryRequest. Each command is created on first read and cached in its
 * backing field. The date range and queue type setters rerun QueryForMessagesAsync themselves, and
 * the keyword-search flag only takes effect when GetQueryParameters next builds a request.
 * IsExportOrCopyInProgress is set before a copy or export starts and cleared once its awaited work
 * returns. Groups builds a new group, tab and queue tree from the owner channel's group queues on
 * every read.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alrora.Core;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : Alrora.Core.ViewModelBase, Alrora.Core.IQueueDeviceUI
    {
        #region Private Methods =========================================================

        /// <summary>
        /// Resets every query filter except the date range, writes the clicked cell's text into the
        /// TextBox found in that column's header, and then runs a new query. The parameter is the
        /// ContextMenu; its PlacementTarget is the grid cell that was right-clicked.
        /// </summary>
        private void RunNewFilteredQuery(object e)
        {
            System.Windows.Controls.DataGridCell cell = (e as System.Windows.Controls.ContextMenu)?.PlacementTarget as System.Windows.Controls.DataGridCell;
            if (cell == null) return;
            // The direct cast relies on CanRunNewFilteredQuery having already confirmed, through
            // IsTextCellContextMenu, that the cell content is a TextBlock.
            string cellText = ((System.Windows.Controls.TextBlock) cell.Content).Text;
            // A header that is not a FrameworkElement, such as a plain string, has no visual tree
            // to search, so the method stops here without resetting anything.
            if (!(cell.Column.Header is System.Windows.FrameworkElement header)) return;
            System.Windows.Controls.TextBox headerTextBox = Alrora.Core.WPFHelpers.FindVisualChild<System.Windows.Controls.TextBox>(header);
            if (headerTextBox == null) return;

            // Empty strings work as "no filter" because GetQueryParameters skips every empty or
            // whitespace parameter.
            QueryParameterCorrId = "";
            QueryParameterDBKey = "";
            QueryParameterExamId = "";
            QueryParameterIsKeywordSearch = true;
            QueryParameterKeywords = "";
            QueryParameterMessageId = "";
            QueryParameterMessageType = "";
            QueryParameterPatientId = "";
            QueryParameterAccountNumber = "";
            // Assigning All through the property runs a query of its own when the queue type was
            // something else, and that query starts before the header text below is written.
            QueryParameterQueueType = Alrora.Core.QueueType.All;

            headerTextBox.Text = cellText;
            QueryForMessagesAsync(true, false, null);
        }

        /// <summary>
        /// Applies the same checks as RunNewFilteredQuery and also requires non-empty cell text. As
        /// a side effect it sets NewQueryHeader to the menu caption: a cell reading ADT gives New
        /// Filtered Query Using "ADT". The caption therefore follows whichever cell the menu was
        /// last evaluated for.
        /// </summary>
        private bool CanRunNewFilteredQuery(object e)
        {
            if (!IsTextCellContextMenu(e)) return false;
            System.Windows.Controls.ContextMenu menu = e as System.Windows.Controls.ContextMenu;
            if (menu == null) return false;
            System.Windows.Controls.DataGridCell cell = menu.PlacementTarget as System.Windows.Controls.DataGridCell;
            if (cell == null) return false;
            string cellText = ((System.Windows.Controls.TextBlock) cell.Content).Text;
            if (string.IsNullOrEmpty(cellText)) return false;
            if (!(cell.Column.Header is System.Windows.FrameworkElement header)) return false;
            System.Windows.Controls.TextBox headerTextBox = Alrora.Core.WPFHelpers.FindVisualChild<System.Windows.Controls.TextBox>(header);
            if (headerTextBox == null) return false;
            NewQueryHeader = string.Format("New Filtered Query Using \"{0}\"", ((System.Windows.Controls.TextBlock) cell.Content).Text);
            return true;
        }

        #endregion Private Methods

        #region Public Commands =========================================================

        public System.Windows.Input.ICommand NewDefaultQueryCommand
        {
            // Built once and cached. The inline can-execute accepts only a ContextMenu whose
            // PlacementTarget is a DataGridCell holding a TextBlock, the same test that
            // IsTextCellContextMenu applies.
            get => _newDefaultQueryCommand ?? (_newDefaultQueryCommand = new Alrora.Core.RelayCommand(
                ExecuteNewDefaultQuery, (parameter) =>
                {
                    if (parameter == null) return false;
                    if (!(parameter is System.Windows.Controls.ContextMenu)) return false;
                    System.Windows.Controls.ContextMenu menu = parameter as System.Windows.Controls.ContextMenu;
                    if (menu?.PlacementTarget == null) return false;
                    System.Windows.Controls.DataGridCell cell = menu.PlacementTarget as System.Windows.Controls.DataGridCell;
                    if (cell == null) return false;
                    if (!(cell.Content is System.Windows.Controls.TextBlock)) return false;
                    return true;
                }));
        }

        /// <summary>
        /// Carries out the same filter reset as RunNewFilteredQuery but does not copy any cell
        /// text, so the new query runs with only the date range and the cleared filters.
        /// </summary>
        private void ExecuteNewDefaultQuery(object e)
        {
            System.Windows.Controls.DataGridCell cell = (e as System.Windows.Controls.ContextMenu)?.PlacementTarget as System.Windows.Controls.DataGridCell;
            if (cell == null) return;

            QueryParameterCorrId = "";
            QueryParameterDBKey = "";
            QueryParameterExamId = "";
            QueryParameterIsKeywordSearch = true;
            QueryParameterKeywords = "";
            QueryParameterMessageId = "";
            QueryParameterMessageType = "";
            QueryParameterPatientId = "";
            QueryParameterAccountNumber = "";
            QueryParameterQueueType = Alrora.Core.QueueType.All;

            QueryForMessagesAsync(true, false, null);
        }

        #endregion Public Commands

        #region Public Properties

        public string NewQueryHeader
        {
            // An empty or null backing value reads as the caption without the quoted cell text, so
            // the menu still shows a label before any can-execute check has run.
            get => !string.IsNullOrEmpty(_newQueryHeader) ? _newQueryHeader : "New Filtered Query Using";
            set
            {
                if (_newQueryHeader != value)
                {
                    _newQueryHeader = value;
                    base.RaisePropertyChanged(nameof(NewQueryHeader));
                }
            }
        }

        /// <summary>
        /// Returns true only when every link holds: a non-null ContextMenu, a non-null
        /// PlacementTarget that is a DataGridCell, and a TextBlock as that cell's content.
        /// </summary>
        private bool IsTextCellContextMenu(object e)
        {
            if (e == null) return false;
            if (!(e is System.Windows.Controls.ContextMenu)) return false;
            System.Windows.Controls.ContextMenu menu = e as System.Windows.Controls.ContextMenu;
            if (menu?.PlacementTarget == null) return false;
            System.Windows.Controls.DataGridCell cell = menu.PlacementTarget as System.Windows.Controls.DataGridCell;
            if (cell == null) return false;
            if (!(cell.Content is System.Windows.Controls.TextBlock)) return false;
            return true;
        }

        #endregion Public Properties

        #region Public Properties

        /// <summary>
        /// Raises a change notification only when the value actually changes. Repeated sets to the
        /// same value are ignored.
        /// </summary>
        public bool IsExportOrCopyInProgress
        {
            get => _isExportOrCopyInProgress;
            set
            {
                if (_isExportOrCopyInProgress != value)
                {
                    _isExportOrCopyInProgress = value;
                    base.RaisePropertyChanged(nameof(IsExportOrCopyInProgress));
                }
            }
        }

        #endregion Public Properties

        #region Public Commands

        /// <summary>
        /// Builds the tree of group, tab and queue entries from scratch on every read. A null or
        /// empty queue list from the owner channel gives an empty list rather than null.
        /// </summary>
        public System.Collections.Generic.List<GroupContainer> Groups
        {
            get
            {
                System.Collections.Generic.List<GroupContainer> groups = new System.Collections.Generic.List<GroupContainer>();
                System.Collections.Generic.List<Alrora.Core.IDeviceUIParams> queues = _deviceUIParams.OwnerChannel.GetGroupQueues();

                if (queues == null) return groups;
                if (!queues.Any()) return groups;

                Alrora.Core.IClientChannel previousChannel = null;

                // Counts how many queues in a row share the same OwnerChannel instance, compared
                // by reference. Three consecutive queues of channel X are named "X", "X [1]" and
                // "X [2]".
                int duplicateCount = 0;
                // The filter keeps only queues that have a non-empty device key and an owner
                // channel. Ordering by group name is what lets the loop count
                // consecutive queues of the same channel. The delegates are built once and reused
                // on later reads.
                if (_queueFilter == null) _queueFilter = (queue) => queue.DeviceKey != System.Guid.Empty && queue.OwnerChannel != null;
                if (_groupNameSelector == null) _groupNameSelector = (queue) => queue.OwnerChannel.GroupName;
                // OrderBy is a stable sort, so queues with the same group name keep the order
                // GetGroupQueues returned them in. Queues of one channel are numbered as
                // duplicates only if they sit next to each other in that order.
                foreach (Alrora.Core.IDeviceUIParams queue in queues.Where(_queueFilter).OrderBy(_groupNameSelector))
                {
                    if (queue.OwnerChannel == null) continue;
                    if (previousChannel == queue.OwnerChannel) duplicateCount++;
                    else duplicateCount = 0;

                    // The queue this view model displays gets no entry of its own. It still
                    // updates the count and previousChannel, so later queues on the same channel
                    // keep their numbering.
                    if (queue.DeviceKey != _deviceUIParams.DeviceKey)
                    {
                        // Groups are matched by GroupName. The first queue of a group adds a new
                        // GroupContainer, taken from AddWithReturn, and later queues of that group
                        // reuse it.
                        GroupContainer group = groups.FirstOrDefault(candidate => candidate.Name == queue.OwnerChannel.GroupName)
                                               ?? groups.AddWithReturn(new GroupContainer
                                                                       {
                                                                           Name = queue.OwnerChannel.GroupName
                                                                       });

                        // Tabs are matched by TabName within the current group only, so the same
                        // tab name under two groups produces two separate tabs.
                        TabContainer tab = group.Children.FirstOrDefault(candidate => candidate.Name == queue.OwnerChannel.TabName)
                                           ?? group.Children.AddWithReturn(new TabContainer
                                                                           {
                                                                               Name = queue.OwnerChannel.TabName
                                                                           });

                        // Each leaf stores the queue's DeviceKey as Key and this view model as
                        // DataContext. Its name gets the bracketed suffix only when duplicateCount
                        // is above zero.
                        tab.Children.Add(new QueueInfoContainer
                                         {
                                             Name = queue.OwnerChannel.ChannelName + (duplicateCount > 0 ? string.Format(" [{0}]", duplicateCount) : ""),
                                             Key = queue.DeviceKey,
                                             DataContext = this
                                         });
                    }

                    previousChannel = queue.OwnerChannel;
                }

                return groups;
            }
        }

        public System.Windows.Input.ICommand CopySelectedToQueueCommand
        {
            // Enabled only for a non-null IList with at least one item, so an empty selection
            // disables the copy.
            get => _copySelectedToQueueCommand ?? (_copySelectedToQueueCommand = new Alrora.Core.RelayCommand(CopySelectedToQueue, parameter =>
                                                                   {
                                                                       if (parameter == null) return false;
                                                                       System.Collections.IList items = parameter as System.Collections.IList;
                                                                       if (items == null) return false;
                                                                       if (items.Count <= 0) return false;
                                                                       return true;
                                                                   }));
        }

        /// <summary>
        /// The parameter must be an IList of queue messages. A row of any other type throws an
        /// invalid cast inside the foreach.
        /// </summary>
        private async void CopySelectedToQueue(object parameter)
        {

            // Set before the keys are gathered. Clearing it depends on the awaited copy returning.
            IsExportOrCopyInProgress = true;
            System.Collections.Generic.List<long> keys = new System.Collections.Generic.List<long>();

            System.Collections.IList items = (System.Collections.IList) parameter;

            // Each item must be an Alrora.Queue.Entity.Message; the foreach casts every element to
            // that type.
            foreach (Alrora.Queue.Entity.Message message in items) keys.Add(message.MessageId);


            // The selected messages are copied into this same queue, where they are processed again.
            await _host.CopyMessagesToQueueAsync(_deviceUIParams.DeviceKey, keys, _deviceUIParams.DeviceKey);
            // The count reported is the number of ids sent, not a number returned by the host.
            int copiedCount = keys.Count;
            IsExportOrCopyInProgress = false;

            // The wording follows the count: 1 gives "1 message was", and 3 gives "3 messages
            // were".
            if (copiedCount > 0)
            {
                Alrora.Core.MessageDialog.Show(copiedCount + (copiedCount != 1 ? " messages were" : " message was") + " successfully copied to the queue.\n\nReprocessing is asynchronous and may take a few seconds depending upon the current size of the queue.", "Copy Message(s)", false, MessageDialogStyle.Ok);
            }
        }

        public System.Windows.Input.ICommand CopyAllInQueryToQueueCommand
        {
            // Unlike the selected copy, this check accepts an empty list. In that case copiedCount
            // is zero and no dialog is shown.
            get => _copyAllInQueryToQueueCommand ?? (_copyAllInQueryToQueueCommand = new Alrora.Core.RelayCommand(CopyAllInQueryToQueue, parameter =>
                                                                   {
                                                                       if (parameter == null) return false;
                                                                       if (!(parameter is System.Collections.IList)) return false;
                                                                       return true;
                                                                   }));
        }

        private async void CopyAllInQueryToQueue(object parameter)
        {
            IsExportOrCopyInProgress = true;

            System.Collections.Generic.List<long> keys = new System.Collections.Generic.List<long>();
            System.Collections.IList items = (System.Collections.IList) parameter;
            foreach (Alrora.Queue.Entity.Message message in items) keys.Add(message.MessageId);


            // Unlike the selected copy, the server re-runs the current query from
            // GetQueryParameters. The passed rows only give the count shown.
            await _host.CopyMessagesToQueueAsync(GetQueryParameters(), _deviceUIParams.DeviceKey);
            int copiedCount = keys.Count;
            IsExportOrCopyInProgress = false;

            if (copiedCount > 0)
            {
                Alrora.Core.MessageDialog.Show(copiedCount + (copiedCount != 1 ? " messages were" : " message was") + " successfully copied to the queue.\n\nReprocessing is asynchronous and may take a few seconds depending upon the current size of the queue.", "Copy Message(s)", false, MessageDialogStyle.Ok);
            }
        }

        public System.Windows.Input.ICommand ExportSelectedToHl7SpyCommand
        {
            get => _exportSelectedToHl7SpyCommand ?? (_exportSelectedToHl7SpyCommand = new Alrora.Core.RelayCommand(ExportSelectedToHl7Spy, CanOpenInHL7Spy));
        }

        /// <summary>
        /// Builds a path on the user's desktop named from the channel name and a timestamp down to
        /// the minute, passed through CleanFileName. Two exports from the same channel within the
        /// same minute get the same path.
        /// </summary>
        private void ExportSelectedToFile(object e)
        {

            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory),
                                                     Alrora.Core.FileUtility.CleanFileName(string.Format("{0}_{1}.txt", _deviceUIParams.OwnerChannel.ChannelName, System.DateTime.Now.ToString("yyyyMMddHHmm")), ""));
            // The last flag is true only when the command parameter's text is exactly "1", for
            // example CommandParameter="1". A null or any other parameter gives false. The viewer
            // flag is always false on this path.
            ExportSelectedMessages(filePath, false, e != null && e.ToString() == "1");
        }

        public System.Windows.Input.ICommand ExportSelectedToFileCommand
        {
            get => _exportSelectedToFileCommand ?? (_exportSelectedToFileCommand = new Alrora.Core.RelayCommand(ExportSelectedToFile, CanExportSelectedMessages));
        }

        /// <summary>
        /// An empty or null file name falls back to a new temporary file from Path.GetTempFileName.
        /// The path and both flags then go to ExportAllMessages.
        /// </summary>
        private async void ExportSelectedMessages(string fileName, bool openInViewer, bool option)
        {
            string filePath = fileName;

            IsExportOrCopyInProgress = true;

            if (string.IsNullOrEmpty(filePath))
            {
                filePath = System.IO.Path.GetTempFileName();
            }

            System.Collections.Generic.List<long> keys = new System.Collections.Generic.List<long>();
            // The rows come from the selected messages, not from the command parameter.
            System.Collections.IList items = (System.Collections.IList) this.SelectedMessages;
            // The cast of SelectedMessages to IList and the per-item cast to Message both throw if
            // the selection holds anything else.
            foreach (Alrora.Queue.Entity.Message message in items) keys.Add(message.MessageId);

            ExportAllMessages(filePath, openInViewer, option);
            IsExportOrCopyInProgress = false;
        }

        public System.Windows.Input.ICommand ExportQueryToFileCommand
        {
            get => _exportQueryToFileCommand ?? (_exportQueryToFileCommand = new Alrora.Core.RelayCommand(ExportQueryToFile, CanExport));
        }

        /// <summary>
        /// Builds the same desktop path as ExportSelectedToFile, but exports the results of the
        /// whole current query instead of the selection.
        /// </summary>
        private void ExportQueryToFile(object e)
        {

            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory),
                                                     Alrora.Core.FileUtility.CleanFileName(string.Format("{0}_{1}.txt", _deviceUIParams.OwnerChannel.ChannelName, System.DateTime.Now.ToString("yyyyMMddHHmm")), ""));
            // Uses the same rule as ExportSelectedToFile: only a parameter whose text is "1" sets
            // the last flag.
            ExportQueryMessages(filePath, false, e != null && e.ToString() == "1");
        }

        public System.Windows.Input.ICommand ExportQueryToHl7SpyCommand
        {
            get => _exportQueryToHl7SpyCommand ?? (_exportQueryToHl7SpyCommand = new Alrora.Core.RelayCommand(ExportQueryToHl7Spy, CanSendToHL7Spy));
        }

        private void ExportQueryMessages(string fileName, bool openInViewer, bool option)
        {
            string filePath = fileName;

            fq = false;
            // Enum names use underscores for spaces, so Last_7_Days prints as "Last 7 Days".
            // Custom ranges print both bounds to the minute instead.
            string dateRange = QueryParameterDateRange.ToString().Replace("_", " ");
            if (QueryParameterDateRange == Alrora.Share.DateRangesWithCustomAndAll.Custom)
            {
                dateRange = CustomStartDate.ToString("yyyy-MM-dd HH:mm") + " -> " + CustomEndDate.ToString("yyyy-MM-dd HH:mm");
            }

            string description = string.Format("Queue:\t{0}\nDates:\t{1}", QueryParameterQueueType, dateRange);
            if (!string.IsNullOrWhiteSpace(QueryParameterCorrId))
            {
                description += string.Format("\nCorrelation Id:\t{0}", QueryParameterCorrId);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterDBKey))
            {
                description += string.Format("\nDBKey Id:\t{0}", QueryParameterDBKey);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterExamId))
            {
                description += string.Format("\nExam Id:\t{0}", QueryParameterExamId);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterKeywords))
            {
                description += string.Format("\nKeywords:\t{0}", QueryParameterKeywords);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterMessageId))
            {
                description += string.Format("\nMessage Id:\t{0}", QueryParameterMessageId);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterMessageType))
            {
                description += string.Format("\nMessage Type:\t{0}", QueryParameterMessageType);
            }

            if (!string.IsNullOrWhiteSpace(QueryParameterPatientId))
            {
                description += string.Format("\nPatient Id:\t{0}", QueryParameterPatientId);
            }

            // As in ExportSelectedMessages, an empty path falls back to a temporary file.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = System.IO.Path.GetTempFileName();
            }

            // The export runs on a thread-pool task, and OnExportQueryCompleted runs as its
            // continuation whether the task succeeds or faults.
            Task.Run(async () =>
                     {
                         // This flag is set from the thread-pool task, not the caller's thread.
                         IsExportOrCopyInProgress = true;
                         // The fetched query results replace SelectedMessages, and
                         // ExportAllMessages is then handed the same path and flags.
                         SelectedMessages = await GetMessagesAsync(0, 0);
                         // The export is handed to Dispatch rather than called directly on the
                         // pool thread.
                         Dispatch(() => ExportAllMessages(filePath, openInViewer, option));
                         IsExportOrCopyInProgress = false;
                     }).ContinueWith(OnExportQueryCompleted);
        }

        #endregion Public Commands

        #region Public Methods

        public Alrora.Share.MessageQueryRequest GetQueryParameters()
        {
            // A page size of zero or less falls back to 100 rows. The request always asks for the
            // results themselves.
            Alrora.Share.MessageQueryRequest request = new Alrora.Share.MessageQueryRequest
                                                          {
                                                              DeviceKey = _deviceUIParams.DeviceKey,
                                                              Count = Config.QueuePageSize <= 0 ? 100 : Config.QueuePageSize,
                                                              SortOrder = IsSortedDescending ? Alrora.Share.SortOrder.Descending : Alrora.Share.SortOrder.Ascending,
                                                              QueryOptions = Alrora.Share.QueryOptions.IncludeResults
                                                          };

            // The DBKey text must parse as an int to become MessageId. Input such as "12a", or a
            // number beyond int range such as "3000000000", fails TryParse and quietly adds no
            // filter.
            if (!string.IsNullOrWhiteSpace(QueryParameterDBKey) && int.TryParse(QueryParameterDBKey, out int dbKey)) request.MessageId = dbKey;
            // The correlation id is applied only when it parses as a Guid. Any other text is
            // ignored rather than reported.
            if (!string.IsNullOrWhiteSpace(QueryParameterCorrId) && System.Guid.TryParse(QueryParameterCorrId, out System.Guid correlationKey)) request.CorrelationKey = correlationKey;
            // Unlike the fields below, the message identifier is passed as typed, with no Trim.
            if (!string.IsNullOrWhiteSpace(QueryParameterMessageId)) request.MessageIdentifier = QueryParameterMessageId;
            if (!string.IsNullOrWhiteSpace(QueryParameterMessageType)) request.MessageType = QueryParameterMessageType.Trim();
            if (!string.IsNullOrWhiteSpace(QueryParameterPatientId)) request.PatientId = QueryParameterPatientId.Trim();
            if (!string.IsNullOrWhiteSpace(QueryParameterAccountNumber)) request.AccountNumber = QueryParameterAccountNumber.Trim();
            if (!string.IsNullOrWhiteSpace(QueryParameterExamId)) request.ExamId = QueryParameterExamId.Trim();
            // One text box feeds two request fields. The keyword flag picks Keywords or FreeText,
            // so exactly one of them is set and never both.
            if (!string.IsNullOrWhiteSpace(QueryParameterKeywords))
            {
                if (QueryParameterIsKeywordSearch)
                {
                    request.Keywords = QueryParameterKeywords.Trim();
                }
                else
                {
                    request.FreeText = QueryParameterKeywords.Trim();
                }
            }

            // All is sent as a null QueueType. Any other value is passed through as the filter.
            if (QueryParameterQueueType == Alrora.Core.QueueType.All)
            {
                request.QueueType = null;
            }
            else
            {
                request.QueueType = QueryParameterQueueType;
            }

            // Preset ranges count today as day one and start at local midnight, then convert to
            // UTC. Last_7_Days starts six days before today's midnight, and Last_2_Days starts at
            // yesterday's midnight. Only Custom sets EndRange. All, and any value without a case,
            // leave StartRange as the initializer set it.
            switch (QueryParameterDateRange)
            {
                case Alrora.Share.DateRangesWithCustomAndAll.All:
                    request.StartRange = null;
                    break;
                case Alrora.Share.DateRangesWithCustomAndAll.Today:
                    request.StartRange = DateTime.Now.Date.ToUniversalTime();
                    break;
                case Alrora.Share.DateRangesWithCustomAndAll.Last_2_Days:
                    request.StartRange = DateTime.Now.Date.AddDays(-1).ToUniversalTime();
                    break;
                case Alrora.Share.DateRangesWithCustomAndAll.Last_7_Days:
                    request.StartRange = DateTime.Now.Date.AddDays(-6).ToUniversalTime();
                    break;
                case Alrora.Share.DateRangesWithCustomAndAll.Last_30_Days:
                    request.StartRange = DateTime.Now.Date.AddDays(-29).ToUniversalTime();
                    break;
                case Alrora.Share.DateRangesWithCustomAndAll.Custom:
                    // The custom dates are built with DateTimeKind.Unspecified, and
                    // ToUniversalTime treats that kind as local time.
                    request.StartRange = CustomStartDate.ToUniversalTime();
                    request.EndRange = CustomEndDate.ToUniversalTime();
                    break;
            }

            return request;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Set by the QueryParameterDateRange setter: Visible for Custom, Collapsed for every other
        /// range.
        /// </summary>
        public System.Windows.Visibility CustomDatePickerVisibility
        {
            get => _customDatePickerVisibility;
            set
            {
                if (_customDatePickerVisibility != value)
                {
                    _customDatePickerVisibility = value;
                    base.RaisePropertyChanged(nameof(CustomDatePickerVisibility));
                }
            }
        }

        public System.DateTime CustomStartDate
        {
            get
            {
                // MinValue counts as "not set". The first read fills in the time one day ago, cut
                // to the minute, so 10:37:52 becomes 10:37:00 yesterday. Setting MinValue brings
                // the default back on the next read.
                if (_customStartDate == System.DateTime.MinValue)
                {
                    System.DateTime start = DateTime.Now.AddDays(-1);
                    _customStartDate = new System.DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0, 0);
                }

                return _customStartDate;
            }
            set
            {
                if (_customStartDate != value)
                {
                    _customStartDate = value;
                    base.RaisePropertyChanged(nameof(CustomStartDate));
                }
            }
        }

        public System.DateTime CustomEndDate
        {
            get
            {
                // Uses the same MinValue rule as CustomStartDate. The default is the current time
                // cut to the minute, which gives a one-day span when neither date has been set.
                if (_customEndDate == System.DateTime.MinValue)
                {
                    System.DateTime end = DateTime.Now;
                    _customEndDate = new System.DateTime(end.Year, end.Month, end.Day, end.Hour, end.Minute, 0, 0);
                }

                return _customEndDate;
            }
            set
            {
                if (_customEndDate != value)
                {
                    _customEndDate = value;
                    base.RaisePropertyChanged(nameof(CustomEndDate));
                }
            }
        }

        /// <summary>
        /// A change updates the custom picker's visibility and immediately reruns the query.
        /// Setting the same value does neither.
        /// </summary>
        public Alrora.Share.DateRangesWithCustomAndAll QueryParameterDateRange
        {
            get => _queryParameterDateRange;
            set
            {
                if (_queryParameterDateRange != value)
                {
                    _queryParameterDateRange = value;
                    base.RaisePropertyChanged(nameof(QueryParameterDateRange));
                    CustomDatePickerVisibility = _queryParameterDateRange == Alrora.Share.DateRangesWithCustomAndAll.Custom
                                                     ? System.Windows.Visibility.Visible
                                                     : System.Windows.Visibility.Collapsed;

                    QueryForMessagesAsync(true, false, null);
                }
            }
        }

        /// <summary>
        /// A change also raises a notification for ReprocessAllHeader, which depends on the queue
        /// type, and then reruns the query.
        /// </summary>
        public Alrora.Core.QueueType QueryParameterQueueType
        {
            get => _queryParameterQueueType;
            set
            {
                if (_queryParameterQueueType != value)
                {
                    _queryParameterQueueType = value;
                    base.RaisePropertyChanged(nameof(QueryParameterQueueType));
                    base.RaisePropertyChanged(nameof(ReprocessAllHeader));
                    QueryForMessagesAsync(true, false, null);
                }
            }
        }

        #endregion Public Properties

        #region Public Properties

        /// <summary>
        /// Unlike the date range and queue type, changing this flag starts no query. It only
        /// decides, on the next GetQueryParameters call, whether the keyword text goes to Keywords
        /// or FreeText.
        /// </summary>
        public bool QueryParameterIsKeywordSearch
        {
            get => _queryParameterIsKeywordSearch;
            set
            {
                if (_queryParameterIsKeywordSearch != value)
                {
                    _queryParameterIsKeywordSearch = value;
                    base.RaisePropertyChanged(nameof(QueryParameterIsKeywordSearch));
                }
            }
        }

        #endregion Public Properties
    }
}
