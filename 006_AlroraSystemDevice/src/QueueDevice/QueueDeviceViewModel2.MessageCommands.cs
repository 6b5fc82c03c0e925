/*
 * Provides the commands of the queue device view model that act on queried messages. They copy
 * history, cells or rows to the clipboard, queue a file or an edited copy, bulk reprocess or
 * purge, and filter by keyword or by column. Each ICommand property creates its RelayCommand on
 * first read and caches it in a backing field, pairing an execute handler with a can-execute
 * check. Handlers read SelectedMessage or SelectedMessages and the query parameter properties, and
 * the search handlers end by calling QueryForMessagesAsync. Queueing goes through the owner
 * channel with this device's key, and caught exceptions are shown through DisplayErrorDialog.
 */
using Aviad.WPF.Controls;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        /// <summary>
        /// Reports whether the first entry of the query history holds the same request as the
        /// current parameters, comparing twelve fields with ==. It returns false when there is no
        /// history or the history is empty.
        /// </summary>
        private bool IsPreviousQueryFound()
        {
            if (_queryHistory == null)
                return false;
            var prev = _queryHistory.FirstOrDefault();
            if (prev == null)
                return false;
            // Only these twelve fields are compared, so a parameter outside them cannot make the
            // two queries count as different here.
            var parms = GetQueryParameters();
            return
                prev.queryRequest.AccountNumber == parms.AccountNumber &&
                prev.queryRequest.CorrelationKey == parms.CorrelationKey &&
                prev.queryRequest.EndRange == parms.EndRange &&
                prev.queryRequest.ExamId == parms.ExamId &&
                prev.queryRequest.FreeText == parms.FreeText &&
                prev.queryRequest.Keywords == parms.Keywords &&
                prev.queryRequest.MessageId == parms.MessageId &&
                prev.queryRequest.MessageIdentifier == parms.MessageIdentifier &&
                prev.queryRequest.MessageType == parms.MessageType &&
                prev.queryRequest.PatientId == parms.PatientId &&
                prev.queryRequest.QueueType == parms.QueueType &&
                prev.queryRequest.StartRange == parms.StartRange;
        }

        /// <summary>
        /// Runs the query routine with false, where the keyword and filter commands pass true.
        /// </summary>
        private void btnCancelQuery_Click()
        {
            QueryForMessagesAsync(false);
        }

        #region CopyProcessingHistoryCommand

        /// <summary>
        /// Created on first read and then cached, so every read of the property returns the same
        /// command instance.
        /// </summary>
        public ICommand CopyProcessingHistoryCommand => _copyProcessingHistoryCommand ?? (_copyProcessingHistoryCommand = new RelayCommand(CopyProcessingHistoryExecute, CopyProcessingHistoryCanExecute));

        /// <summary>
        /// Formats the selected message's processing history as text, writing a "Run # n" line per
        /// run. For each event it writes a line with the device name and time, then a line with the
        /// event message, each ending in CRLF. For example, a run with grouping 2 and one event
        /// gives three lines.
        /// </summary>
        private void CopyProcessingHistory()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The cast throws if the selection is not a Message, and a null selection fails at
                // the loop; either exception ends in the error dialog below.
                var msg = (Message)this.SelectedMessage;
                foreach (var runs in msg.ProcessingHistory)
                {
                    sb.AppendFormat("Run # {0}\r\n", runs.Grouping);
                    foreach (var he in runs.Events)
                    {
                        sb.AppendFormat("{0} @ {1}:\r\n{2}\r\n", he.DeviceName, he.DateTime, he.Message);
                    }
                }
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion

        #region ToggleQueryDirectionCommand

        public ICommand ToggleQueryDirectionCommand => _toggleQueryDirectionCommand ?? (_toggleQueryDirectionCommand = new RelayCommand(ToggleQueryDirectionExecute, ToggleQueryDirectionCanExecute));

        #endregion

        #region ToggleQueryCountCommand

        public ICommand ToggleQueryCountCommand => _toggleQueryCountCommand ?? (_toggleQueryCountCommand = new RelayCommand(ToggleQueryCountExecute, ToggleQueryCountCanExecute));

        #endregion

        #region CopyCellCommand

        public ICommand CopyCellCommand => _copyCellCommand ?? (_copyCellCommand = new RelayCommand(CopyCellExecute, CopyCellCanExecute));

        /// <summary>
        /// The parameter is expected to be the context menu, whose PlacementTarget is the grid cell
        /// it was opened on. Any other sender or target makes the command do nothing.
        /// </summary>
        private void CopyCellExecute(object sender)
        {
            var menu = sender as ContextMenu;
            if (menu == null)
                return;

            var cell = menu.PlacementTarget as DataGridCell;
            if (cell == null)
                return;

            // Assumes the cell shows a TextBlock; any other cell content makes this cast throw.
            Clipboard.SetText(((TextBlock)cell.Content).Text);
        }

        #endregion

        #region CopyRowCommand

        /// <summary>
        /// Shares its can-execute check with the copy cell command.
        /// </summary>
        public ICommand CopyRowCommand => _copyRowCommand ?? (_copyRowCommand = new RelayCommand(CopyRowExecute, CopyCellCanExecute));

        /// <summary>
        /// Writes each selected message as fields followed by tabs. Local created time, latency and
        /// queue type are always written, then each optional column whose Config flag is set, in
        /// this fixed order.
        /// </summary>
        private void CopyRowExecute(object sender)
        {
            var sb = new StringBuilder();
            foreach (var msg in SelectedMessages)
            {
                sb.Append(msg.CreatedDateTime.ToLocalTime() + "\t" + msg.MessageLatency + "\t" + msg.QueueType + "\t");
                if (Config.ShowDBKeyColumn)
                    sb.Append(msg.MessageId + "\t");
                if (Config.ShowCorrIdColumn)
                    sb.Append(msg.CorrelationKey + "\t");
                if (Config.ShowMessageIdColumn)
                    sb.Append(msg.MessageIdentifier + "\t");
                if (Config.ShowMessageTypeColumn)
                    sb.Append(msg.MessageType + "\t");
                if (Config.ShowMessageDateColumn)
                    sb.Append(msg.ModifiedDateTime + "\t");
                if (Config.ShowPatientIdColumn)
                    sb.Append(msg.PatientId + "\t");
                if (Config.ShowAccountNumberColumn)
                    sb.Append(msg.AccountNumber + "\t");
                if (Config.ShowExamIdColumn)
                    sb.Append(msg.ExamId + "\t");
                if (Config.ShowKeywordsColumn)
                    sb.Append(msg.Keywords + "\t");
                if (Config.ShowSourceColumn)
                    sb.Append(msg.MessageSource + "\t");
                if (Config.ShowSourceUriColumn)
                    sb.Append(msg.SourceUri + "\t");
            }

            // With nothing selected the builder stays empty and the clipboard is left unchanged.
            if (sb.Length > 0)
                Clipboard.SetText(sb.ToString());
        }

        #endregion

        #region ManuallyQueueMessageCommand

        public ICommand ManuallyQueueMessageCommand => _manuallyQueueMessageCommand ?? (_manuallyQueueMessageCommand = new RelayCommand(btnAdd_Click, ManuallyQueueMessageCanExecute));

        /// <summary>
        /// Asks for a file, decodes its bytes into message text and queues a new message for this
        /// device. Cancelling the dialog returns without queuing.
        /// </summary>
        private async void btnAdd_Click(object sender)
        {
            try
            {
            string sourceName;
            var ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == true)
                sourceName = ofd.FileName;
            else
                return;

            var buf = System.IO.File.ReadAllBytes(sourceName);
            // Only the last byte is checked: a single trailing zero is dropped, so a 10-byte file
            // ending in 0 yields 9 bytes to decode.
            if (buf.Length > 0 && buf[buf.Length - 1] == 0)
            {
                var outBuf = new byte[buf.Length - 1];
                Buffer.BlockCopy(buf, 0, outBuf, 0, outBuf.Length);
                buf = outBuf;
            }

            // Decoding uses Encoding.Default, whose code page depends on the runtime and the
            // machine.
            var newMessageString = Encoding.Default.GetString(buf);

            // The context is built from the text alone, and its MessageEntity is what gets queued.
            var mc = Share.MessageContext.CreateFrom(null, newMessageString, false);

            // Awaited inside the try, so a failed queue call reaches the error dialog.
            await _deviceUIParams.OwnerChannel.QueueMessageAsync(DeviceEntity.DeviceKey, mc.MessageEntity);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion

        #region EditAndReprocessSelectedCommand

        /// <summary>
        /// Both edit commands run the same handler and differ only in their can-execute check.
        /// </summary>
        public ICommand EditAndReprocessSelectedCommand => _editAndReprocessSelectedCommand ?? (_editAndReprocessSelectedCommand = new RelayCommand(ViewButton_ClickAsync, EditAndReprocessSelectedCanExecute));

        #endregion

        #region EditAndReprocessSelectedCommand2

        public ICommand EditAndReprocessSelectedCommand2 => _editAndReprocessSelectedCommand2 ?? (_editAndReprocessSelectedCommand2 = new RelayCommand(ViewButton_ClickAsync, EditAndReprocessSelectedCanExecute2));

        /// <summary>
        /// Opens the message dialog in edit mode, centred on the main window, and queues nothing
        /// unless it returns true. Otherwise it builds a new entity from the edited message and
        /// queues it for this device.
        /// </summary>
        private async void ViewButton_ClickAsync(object sender)
        {
            var w = new QueueMessageDialog(this, AllowEdits: true) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
            if (w.ShowDialog() != true)
                return;

            var editMessage = w.MessageViewer.Message;
            var mc = Share.MessageContext.CreateFrom(null, editMessage, false);
            var cm = mc.MessageEntity;
            // The cast needs SelectedMessage to be a Message; it is read after the dialog has
            // closed.
            var m = (Message)SelectedMessage;

            // For non-HL7 messages, the context is first updated from the selected message's
            // entity and then written into the new entity. HL7 messages skip this and keep only
            // what CreateFrom derived from the edited message.
            if (!(editMessage is Core.HL7.HL7Message))
            {
                mc.UpdateMessageContextFromEntity(m);
                mc.UpdateMessageEntityFromContext(cm);
            }

            // Attachments are not part of the edited text, so they are carried over from the
            // selected message, and the copy is queued so it runs again.
            cm.AttachmentDataBytes = m.AttachmentDataBytes;
            cm.AttachmentSize = m.AttachmentSize;
            cm.QueueType = QueueType.Queued;
            // The returned task is awaited so a failure of the queue call is shown to the user.
            try
            {
                await _deviceUIParams.OwnerChannel.QueueMessageAsync(DeviceEntity.DeviceKey, cm);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion

        #region ReprocessSelectedCommand

        public ICommand ReprocessSelectedCommand => _reprocessSelectedCommand ?? (_reprocessSelectedCommand = new RelayCommand(ReprocessSelectedExecute, ReprocessSelectedCanExecute));

        #endregion

        #region ReprocessAllCommand

        public ICommand ReprocessAllCommand => _reprocessAllCommand ?? (_reprocessAllCommand = new RelayCommand(btnReprocessAll_Click, ReprocessAllCanExecute));

        /// <summary>
        /// Asks for confirmation, then bulk reprocesses a single queue type chosen from the query
        /// parameter or the selection.
        /// </summary>
        private void btnReprocessAll_Click(object sender)
        {
            var bulkReprocessType = QueryParameterQueueType;

            // The All view holds messages of every queue type, so the bulk reprocess targets the
            // queue type of the selected message; with nothing selected it stays All.
            if (bulkReprocessType == QueueType.All && SelectedMessage != null)
            {
                bulkReprocessType = ((Message)SelectedMessage).QueueType;
            }

            // The question is the menu header with every "..." removed and "?" added, so a header
            // ending in Date Range "X"... reads Date Range "X"?.
            var d = new YesDialog();
            d.MessageText = ReprocessAllHeader.Replace("...", "") + "?";
            d.Title = "Reprocess?";
            var r = d.ShowDialog();
            if (r == true)
            {
                // Nothing is reprocessed unless the dialog returns true.
                ReprocessAllMessages(bulkReprocessType);
            }
        }

        /// <summary>
        /// The queue named follows the same rule as the bulk reprocess target. The date part is the
        /// range name with underscores turned into spaces (A_B becomes A B). For Custom it is the
        /// two dates as yyyy-MM-dd HH:mm joined by " -&gt; ".
        /// </summary>
        public string ReprocessAllHeader => string.Format("Bulk Reprocess Messages in Queue \"{0}\", Date Range \"{1}\"...",
                    (QueryParameterQueueType != QueueType.All ? QueryParameterQueueType : (SelectedMessage != null ? ((Message)SelectedMessage).QueueType : QueryParameterQueueType)),
                    (QueryParameterDateRange != DateRangesWithCustomAndAll.Custom ? QueryParameterDateRange.ToString().Replace('_', ' ') : (CustomStartDate.ToString("yyyy-MM-dd HH:mm") + " -> " + CustomEndDate.ToString("yyyy-MM-dd HH:mm"))));

        #endregion

        #region PurgeSelectedCommand

        public ICommand PurgeSelectedCommand => _purgeSelectedCommand ?? (_purgeSelectedCommand = new RelayCommand(btnDelete_ClickAsync, btnDelete_CanExecute));

        /// <summary>
        /// A real change raises PropertyChanged and asks WPF to re-query every command's
        /// can-execute state; setting the same value does nothing.
        /// </summary>
        public bool IsPurging
        {
            get { return _isPurging; }
            set
            {
                if (_isPurging != value)
                {
                    _isPurging = value;
                    RaisePropertyChanged("IsPurging");
                    InvalidateRequerySuggested();
                }
            }
        }
        #endregion

        #region PurgeAllCommand

        public ICommand PurgeAllCommand => _purgeAllCommand ?? (_purgeAllCommand = new RelayCommand(btnDeleteAll_ClickAsync, btnDeleteAll_CanExecute));

        #endregion

        #region ComplexPurgeCommand

        public ICommand ComplexPurgeCommand => _complexPurgeCommand ?? (_complexPurgeCommand = new RelayCommand(btnPurgeMessages_Click, ComplexPurgeCanExecute));

        /// <summary>
        /// Opens the purge window modally with this view model and ignores its result.
        /// </summary>
        private void btnPurgeMessages_Click(object sender)
        {
            var w = new PurgeMessages(this);
            w.ShowDialog();
        }
        #endregion

        #region QueryKeywordCommand

        public ICommand QueryKeywordCommand => _queryKeywordCommand ?? (_queryKeywordCommand = new RelayCommand(QueryKeywordExecute, QueryKeywordCanExecute));

        /// <summary>
        /// Searches by the selected message's keywords. With no parameter they are used unchanged;
        /// otherwise each space becomes AND for "and" and OR for any other value, so "a b" with
        /// "or" becomes "a OR b". Keyword search is then turned on and the query runs.
        /// </summary>
        private void QueryKeywordExecute(object sender)
        {
            var m = this.SelectedMessage as Message;
            if (m == null)
                return;
            if(sender == null)
                this.QueryParameterKeywords = m.Keywords;
            else
            {
                var andor = sender.ToString();
                this.QueryParameterKeywords = m.Keywords.Replace(" ", andor == "and" ? " AND " : " OR ");
            }
            this.QueryParameterIsKeywordSearch = true;
            QueryForMessagesAsync(true);
        }

        /// <summary>
        /// Builds a new list on each read. It is empty when no Message is selected or the keywords
        /// are null or blank. It has two items, joined by AND and by OR, when the trimmed keywords
        /// contain a space, and otherwise one item with no parameter. The "and" and "or" parameters
        /// are the values QueryKeywordExecute tests.
        /// </summary>
        public List<MenuItem> KeywordQueryItems
        {
            get
            {
                var x = new List<MenuItem>();
                var m = this.SelectedMessage as Message;
                if (m == null)
                    return x;
                var kwcontent = m.Keywords;
                if (kwcontent == null)
                    return x;
                var kw = m.Keywords.Trim();
                if (string.IsNullOrEmpty(kw))
                    return x;
                if (kw.Contains(" "))
                {
                    x.Add(new MenuItem { Header = kw.Replace(" ", " AND "), Command = QueryKeywordCommand, CommandParameter = "and" });
                    x.Add(new MenuItem { Header = kw.Replace(" ", " OR "), Command = QueryKeywordCommand, CommandParameter = "or" });
                    return x;
                }
                x.Add(new MenuItem { Header = kw, Command = QueryKeywordCommand });
                return x;
            }
        }
        #endregion

        #region FilterExistingCommand

        public ICommand FilterExistingCommand => _filterExistingCommand ?? (_filterExistingCommand = new RelayCommand(FilterExistingExecute, FilterExistingCanExecute));

        /// <summary>
        /// Puts the clicked cell's text into the TextBox found in that column's header and reruns
        /// the query. If any step along the way finds nothing, it returns quietly.
        /// </summary>
        private void FilterExistingExecute(object sender)
        {
            var sc = (sender as ContextMenu);
            if (sc == null)
                return;

            var c = sc.PlacementTarget as DataGridCell;
            if (c == null)
                return;

            var searchText = ((TextBlock)c.Content).Text;
            var colHdr = c.Column.Header as FrameworkElement;
            if (colHdr == null)
                return;

            var txt = colHdr.FindVisualChild<TextBox>();
            if (txt == null)
                return;
            txt.Text = searchText;
            QueryForMessagesAsync(true);
        }


        /// <summary>
        /// Requires the copy cell check, then walks the same path as the execute handler and also
        /// rejects empty cell text. On success it sets FilterExistingHeader to quote the cell text,
        /// so the menu label follows the cell the menu was opened on.
        /// </summary>
        private bool FilterExistingCanExecute(object e)
        {
            if (CopyCellCanExecute(e) == false)
                return false;
            var sender = e as ContextMenu;
            if (sender == null)
                return false;

            var c = sender.PlacementTarget as DataGridCell;
            if (c == null)
                return false;

            var searchText = ((TextBlock)c.Content).Text;
            if (string.IsNullOrEmpty(searchText))
                return false;

            var colHdr = c.Column.Header as FrameworkElement;
            if (colHdr == null)
                return false;

            var txt = colHdr.FindVisualChild<TextBox>();
            if (txt == null)
                return false;
            FilterExistingHeader = $"Filter Existing Query With \"{((TextBlock)c.Content).Text}\"";
            return true;
        }


        /// <summary>
        /// Falls back to the plain label while no text has been set. A set raises PropertyChanged
        /// only when the value differs.
        /// </summary>
        public string FilterExistingHeader
        {
            get
            {
                return string.IsNullOrEmpty(_filterExistingHeader) ? "Filter Existing Query With" : _filterExistingHeader;
            }
            set
            {
                if (_filterExistingHeader != value)
                {
                    _filterExistingHeader = value;
                    RaisePropertyChanged("FilterExistingHeader");
                }
            }
        }
        #endregion

        #region NewFilteredQueryCommand

        /// <summary>
        /// Cached like the other commands, pairing the new filtered query handler with its own
        /// check.
        /// </summary>
        public ICommand NewFilteredQueryCommand => _newFilteredQueryCommand ?? (_newFilteredQueryCommand = new RelayCommand(ExecuteNewFilteredQueryCommand, NewFilteredQueryCommandCanExecute));
        #endregion
    }
}
