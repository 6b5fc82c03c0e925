using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// The query state, paging, selection, reprocess and purge of QueueDeviceViewModel2, and the command
    /// handlers under the names the command properties use.
    /// </summary>
    public partial class QueueDeviceViewModel2
    {
        #region The query history, created on first use

        private List<QueryInfoHolder2> _queryEntries => _queryHistory ?? (_queryHistory = new List<QueryInfoHolder2>());

        #endregion

        #region Query and selection state

        private Message _currentMessage;
        private List<QueryInfoHolder2> _queryHistory;
        private int _queryPage;
        private bool cancelOperation;
        private bool progressBarOn;
        private bool fq;
        private bool _isAggregating;

        private string _queryParameterKeywords;
        private string _queryParameterExamId;
        private string _queryParameterPatientId;
        private string _queryParameterAccountNumber;
        private string _queryParameterMessageType;
        private string _queryParameterMessageId;
        private string _queryParameterCorrId;
        private string _queryParameterDBKey;
        private bool _queryIncludeCount;

        private List<string> _queueData_Keywords;
        private List<string> _queueData_MsgType;
        private List<string> _queueData_DbKey;
        private List<string> _queueData_MsgId;
        private List<string> _queueData_MRN;
        private List<string> _queueData_Account;
        private List<string> _queueData_ExamDoc;
        private List<string> _queueData_CorrId;

        // command and property backing fields
        private RelayCommand _copyProcessingHistoryCommand, _toggleQueryDirectionCommand, _toggleQueryCountCommand, _copyCellCommand, _copyRowCommand, _manuallyQueueMessageCommand, _editAndReprocessSelectedCommand, _editAndReprocessSelectedCommand2, _reprocessSelectedCommand, _reprocessAllCommand, _purgeSelectedCommand, _purgeAllCommand, _complexPurgeCommand, _queryKeywordCommand, _filterExistingCommand, _newFilteredQueryCommand, _newDefaultQueryCommand, _copySelectedToQueueCommand, _copyAllInQueryToQueueCommand, _exportSelectedToHl7SpyCommand, _exportSelectedToFileCommand, _exportQueryToFileCommand, _exportQueryToHl7SpyCommand, _historicalMessageCountCommand, _toggleAggregateModeCommand, _generateSslCertificateCommand, _showHexViewerCommand;
        private bool _isPurging, _isExportOrCopyInProgress, _queryParameterIsKeywordSearch;
        private string _filterExistingHeader, _newQueryHeader;
        private Visibility _customDatePickerVisibility = Visibility.Collapsed;
        private DateTime _customStartDate, _customEndDate;
        private DateRangesWithCustomAndAll _queryParameterDateRange = DateRangesWithCustomAndAll.Today;
        private QueueType _queryParameterQueueType = QueueType.All;
        private Func<IDeviceUIParams, bool> _queueFilter;
        private Func<IDeviceUIParams, string> _groupNameSelector;

        #endregion

        #region Querying and paging

        /// <summary>
        /// The query of this revision is RunQueryAsync (a new query, or the next/previous page of the last one).
        /// </summary>
        public Task QueryForMessagesAsync(bool newQuery = false, bool nextPage = false, MessageQueryRequest request = null)
        {
            return RunQueryAsync(newQuery, nextPage, request);
        }

        private void NextPage()
        {
            RunQueryAsync(false, true);
        }

        private void PreviousPage()
        {
            RunQueryAsync(false, false);
        }

        private async void LoadMoreGenerator()
        {
            bool aggregating = IsAggregating;
            IsAggregating = true;
            await RunQueryAsync(false, true);
            IsAggregating = aggregating;
        }

        private void CancelQuery()
        {
            cancelOperation = true;
            IsQuerying = false;
            NotifyText = string.Empty;
        }

        // the cached page of the current query, and the page before it (which holds the paging position to go on from)
        private bool MatchesQuery(QueryInfoHolder2 holder) => holder.queryPage == _queryPage;
        private bool MatchesNextPage(QueryInfoHolder2 holder) => holder.queryPage == _queryPage;
        private bool MatchesPreviousPage(QueryInfoHolder2 holder) => holder.queryPage == _queryPage;
        private bool MatchesCurrentPage(QueryInfoHolder2 holder) => holder.queryPage == _queryPage;
        private bool MatchesPagingQuery(QueryInfoHolder2 holder) => holder.queryPage == _queryPage - 1;
        private bool MatchesLastPage(QueryInfoHolder2 holder) => holder.queryPage == _queryPage - 1;

        /// <summary>
        /// All messages the current query matches.
        /// </summary>
        private async Task<List<Message>> GetMessagesAsync(int page, int count)
        {
            var request = GetQueryParameters();
            if (count > 0)
                request.Count = count;
            else
                request.Count = int.MaxValue;
            var response = await _host.QueryMessagesAsync(_deviceUIParams, request);
            return response?.Messages.ToList();
        }

        #endregion

        #region Selection and viewers

        private Task FetchQueueData(Message message)
        {
            return GetProcessingHistory(message);
        }

        private Task LoadMessageObjectAsync(Message message)
        {
            return LoadMessageDetailAsync(message);
        }

        private object GetSourceXml(Message message)
        {
            return GetOutboundObject(message);
        }

        private void HandleHistorySelectionChanged(Message message)
        {
            ShowSelectedProcessingHistory(message);
        }

        private void OnCurrentMessagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedProcessingHistory")
                ShowSelectedProcessingHistory(_currentMessage);
        }

        private void GetEventsForMessage(Message message)
        {
            if (message == null)
                return;
            var events = new ProcessingEventCollection();
            var ordered = message.ProcessingHistory.SelectMany(h => h.Events);
            ordered = ProcessingHistorySortedAsc ? ordered.OrderBy(e => e.EventDateTimeUtc) : ordered.OrderByDescending(e => e.EventDateTimeUtc);
            foreach (var processingEvent in ordered)
                events.Add(processingEvent);
            ProcessingHistoryEvents = events;
        }

        private void DiffMessages()
        {
            CompareOriginals(this, null);
        }

        private void DeselectAll()
        {
            SelectedMessage = null;
            _selectedMessages?.Clear();
        }

        private void OpenQueueMessageDialog(ISerializableMessage message)
        {
            if (message == null)
                return;
            new QueueMessageDialog(this, false) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private async Task CopyStringToClipboardAsync(Message message, Func<string> getText)
        {
            if (message == null)
                return;
            await LoadMessageDetailAsync(message);
            Clipboard.SetText(getText() ?? string.Empty);
        }

        private void CopyHandler()
        {
            CopyRowExecute(null);
        }

        #endregion

        #region Reprocess and purge

        private async Task ReprocessMessageAsync(List<Message> messages)
        {
            try
            {
                NotifyText = "Changing Message Status...";
                await _host.ChangeMessageStatusAsync(_deviceUIParams, messages.Select(m => m.MessageId).ToList(), QueueType.Queued);
                await RunQueryAsync(true);
            }
            catch (Exception ex)
            {
                NotifyText = string.Empty;
                DisplayErrorDialog("Failed to re-queue message with exception:\n\n" + ex.GetExceptionChain(false));
            }
        }

        private async void btnDelete_ClickAsync(object parameter)
        {
            if (SelectedMessages == null || !SelectedMessages.Any())
                return;
            var dialog = new YesDialog { MessageText = $"Purge the {SelectedMessages.Count} selected message(s)? This operation cannot be undone!", Title = "Purge?" };
            if (dialog.ShowDialog() != true)
                return;
            await PurgeAllMessagesAsync(SelectedMessages.ToList());
        }

        private bool btnDelete_CanExecute(object parameter) => SelectedMessages != null && SelectedMessages.Any() && CanPurgeSelectedMessages(parameter);

        private async void btnDeleteAll_ClickAsync(object parameter)
        {
            await PurgeQueues();
        }

        private bool btnDeleteAll_CanExecute(object parameter) => CanPurge(parameter);

        #endregion

        #region Command handlers under the names the command properties use

        private void CopyProcessingHistoryExecute(object parameter) => CopyProcessingHistory();
        private bool CopyProcessingHistoryCanExecute(object parameter) => SelectedMessage is Message;
        private void ToggleQueryDirectionExecute(object parameter) => ToggleSortOrder(parameter);
        private bool ToggleQueryDirectionCanExecute(object parameter) => CanToggleSortOrder(parameter);
        private void ToggleQueryCountExecute(object parameter) => ToggleIncludeCount(parameter);
        private bool ToggleQueryCountCanExecute(object parameter) => CanToggleIncludeCount(parameter);
        private bool CopyCellCanExecute(object parameter) => IsTextCellContextMenu(parameter);
        private bool ManuallyQueueMessageCanExecute(object parameter) => DeviceEntity != null && !IsQuerying;
        private bool EditAndReprocessSelectedCanExecute(object parameter) => CanRunOnSingleSelection(parameter);
        private bool EditAndReprocessSelectedCanExecute2(object parameter) => CanRunOnSingleSelectionSecond(parameter);
        private void ReprocessSelectedExecute(object parameter) => ReprocessSelectedMessages(parameter);
        private bool ReprocessSelectedCanExecute(object parameter) => SelectedMessages != null && SelectedMessages.Any() && CanRunQueryAction(parameter);
        private bool ReprocessAllCanExecute(object parameter) => CanRunQueryAction(parameter);
        private bool ComplexPurgeCanExecute(object parameter) => CanPurge(parameter);
        private bool QueryKeywordCanExecute(object parameter) => SelectedMessage is Message m && !string.IsNullOrWhiteSpace(m.Keywords);
        private void ExecuteNewFilteredQueryCommand(object parameter) => RunNewFilteredQuery(parameter);
        private bool NewFilteredQueryCommandCanExecute(object parameter) => CanRunNewFilteredQuery(parameter);

        private void ExportSelectedToHl7Spy(object parameter) => ExportSelectedMessages(null, true, parameter != null && parameter.ToString() == "1");
        private void ExportQueryToHl7Spy(object parameter) => ExportQueryMessages(null, true, parameter != null && parameter.ToString() == "1");
        private void ShowHistoricalMessageCountExecute(object parameter) => ShowHistoricalMessageCount();
        private void ToggleAggregateModeExecute(object parameter) => Aggregate_Click(parameter);
        private void GenerateSslCertificateExecute(object parameter) => GenerateSslCertificate();
        private void ShowHexViewerExecute(object parameter) => ShowHexViewer(parameter);
        private bool HistoricalMessageCountCanExecute(object parameter) => CanRunIdleAction(parameter);
        private bool ToggleAggregateModeCanExecute(object parameter) => CanRunIdleActionSecond(parameter);
        private bool GenerateSslCertificateCanExecute(object parameter) => AlwaysCanExecuteThird(parameter);
        private bool ShowHexViewerCanExecute(object parameter) => parameter is Message;
        private bool HasSelectedMessages() => SelectedMessages != null && SelectedMessages.Any();
        private void BeginPurgeQueues() => PurgeQueues();
        private void OnExportQueryCompleted(Task task) => OnExportOrCopyCompleted(task);
        private void ExportAllMessagesWithDefaults(string exportFile = null, bool viewInHl7Spy = false, bool processedXml = false) => ExportAllMessages(exportFile, viewInHl7Spy, processedXml);
        private void ExportQueryMessagesWithDefaults(string exportFile = null, bool viewInHl7Spy = false, bool processedXml = false) => ExportQueryMessages(exportFile, viewInHl7Spy, processedXml);
        private void RefreshServerChannelList() => RefreshServerChannels();

        #endregion
    }
}
