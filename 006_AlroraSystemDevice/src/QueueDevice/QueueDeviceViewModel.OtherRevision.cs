/*
 * A WPF view model for a queue device's message browser. It turns the query filter properties into
 * a MessageQueryRequest and pages through server results via IProxyHost, caching each page in
 * _queryQueue. It loads the selected message's details lazily to fill the paired inbound and
 * outbound viewers, the processing-history events and the attachments. Commands reprocess, purge,
 * copy to other queues, export to files, queue messages by hand, build a certificate and copy rows
 * to the clipboard. The static _processingQuery flag and _cancelOperation coordinate long-running
 * work; GetServerChannels must run before anything reads Devices or DeviceEntity, and
 * LoadDefaultMessages runs the first query.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Documents;
using Alrora.Share.Entity;
using Alrora.Queue.Entity;
using System.Threading;
using System.Collections;
using System.Diagnostics;
using System.Windows.Threading;
using System.Collections.Generic;
using Alrora.Core.HL7;
using Alrora.Core;
using Ionic.Zlib;
using Alrora.MessageViewers.EmailViewer;
using Alrora.MessageViewers;
using System.Collections.ObjectModel;
using Alrora.Share;
using Microsoft.Win32;

namespace Alrora.SystemDevice.QueueDevice
{
    public class QueueDeviceViewModel : ViewModelBase, IQueueDeviceUI
    {
        #region Member Variables and ctor

        /// <summary>
        /// Static, so one logger serves every instance. Within this class it records only failures
        /// of GetServerChannels; other errors are written through DeviceUIParams.Logger.
        /// </summary>
        private readonly static ILogger _logWriter = Logger.LogManager.GetLogger("QueueDeviceViewModel");
        private readonly string _diffRoot = typeof(DiffInfo).ToString();
        /// <summary>
        /// Cache of fetched pages, one QueryInfoHolder per zero-based page number, each holding the
        /// request sent and the response received. It stays null until the first query returns a
        /// result, which is how LoadDefaultMessages tells whether a query has run. A new query
        /// clears it, and paging, purge refresh and the total-count toggle all read from it.
        /// </summary>
        private List<QueryInfoHolder> _queryQueue;
        private bool _isSortedDescending = true;
        /// <summary>
        /// Zero-based number of the page on screen. QueryForMessagesAsync moves it one step per
        /// page command and uses it as the key into _queryQueue.
        /// </summary>
        private int _currentQueryPage;
        private readonly IDeviceUIParams _deviceUIParams;
        private readonly QueueDeviceConfiguration _config;
        private readonly IProxyHost _proxyHost;
        private List<Channel> _channels;
        /// <summary>
        /// Static, so the flag is shared by every instance in the process. While an export or copy
        /// in any queue view has it set, the copy and export commands of all views report that they
        /// cannot run.
        /// </summary>
        private static bool _processingQuery;
        /// <summary>
        /// Set only by CancelOperationCommand and polled between items by the manual-queueing and
        /// query-export loops. Those loops put it back to false when they end, so the next
        /// operation starts uncancelled.
        /// </summary>
        private bool _cancelOperation;
        private bool _processingHistorySortedAsc = true;
        private int? _messageRetentionInDays;
        private int _inheritedMessageRetention;
        private bool _isDefaultMessageRetention;
        private RelayCommand _cancelOperationCommand;
        private IList _selectedMessages;
        private string _outboundMessageTitle;
        private string _inboundMessageTitle;
        private FrameworkElement _outboundMessageViewer;
        private FrameworkElement _inboundMessageViewer;
        private List<ISerializableMessage> _messages;
        private string _pagingText;
        private ProcessingEventCollection _processingHistoryEvents;
        private Visibility _notifyVisibility;
        private string _operationStatusText = string.Empty;
        private Visibility _operationStatusVisibility = Visibility.Collapsed;
        private string _notifyText;
        private ProcessingEvent _event;
        private bool _isMessageViewerEnabled = true;
        private int _currentMessageIndex;
        private Message _currentMessage;
        private bool _isQuerying;
        private bool _isMessageSelected = true;
        private RelayCommand _runMessageQueryCommand;
        private RelayCommand _nextPageCommand;
        private RelayCommand _prevPageCommand;
        private RelayCommand _alroraSettingsCommand;
        private RelayCommand _copyCellCommand;
        private RelayCommand _copyRowCommand;
        private RelayCommand _manualQueueCommand;
        private RelayCommand _editAndReprocessSelectedCommand;
        private RelayCommand _editAndReprocessSelectedCommand2;
        private RelayCommand _reprocessSelectedCommand;
        private RelayCommand _reprocessAllCommand;
        private RelayCommand _purgeSelectedCommand;
        private RelayCommand _purgeAllCommand;
        private RelayCommand _complexPurgeCommand;
        private RelayCommand _queryKeywordCommand;
        private RelayCommand _filterExistingCommand;
        private string _filterExistingHeader;
        private RelayCommand _newFilteredQueryCommand;
        private RelayCommand _newDefaultQueryCommand;
        private string _newQueryHeader;
        private RelayCommand _copySelectedToQueueCommand;
        private RelayCommand _copyAllInQueryToQueueCommand;
        private RelayCommand _exportSelectedToHl7SpyCommand;
        private RelayCommand _exportSelectedToFileCommand;
        private RelayCommand _exportQueryToFileCommand;
        private RelayCommand _exportQueryToHl7SpyCommand;
        private Visibility _customDatePickerVisibility = Visibility.Collapsed;
        private DateTime _customStartDate = DateTime.Now.AddDays(-1);
        private DateTime _customEndDate = DateTime.Now;
        private DateRangesWithCustomAndAll _queryParameterDateRange = DateRangesWithCustomAndAll.Today;
        private QueueType _queryParameterQueueType = QueueType.All;
        private bool _queryParameterIsKeywordSearch = true;
        private string _queryParameterKeywords;
        private string _queryParameterExamId;
        private string _queryParameterPatientId;
        private string _queryParameterAccountNumber;
        private string _queryParameterMessageType;
        private string _queryParameterMessageId;
        private string _queryParameterCorrId;
        private string _queryParameterDBKey;
        private bool _queryIncludeCount;
        private List<string> _messageAttachmentNames;
        /// <summary>
        /// Position of the attachment last chosen. MessageAttachmentNames reuses it to select the
        /// same slot when another message is shown, and falls back to the first attachment when the
        /// new list is shorter.
        /// </summary>
        private int _selectedMessageAttachmentIndex;
        private string _selectedMessageAttachment;
        private FrameworkElement _attachmentViewer;
        private RelayCommand _historicalMessageCountCommand;
        private bool _isAggregating;
        private RelayCommand _aggregateModeToggleCommand;
        private RelayCommand _sslCertGenCommand;
        private RelayCommand _copyProcessingHistoryCommand;
        private ObservableCollection<Device> _devices;
        private Device _deviceEntity;

        /// <summary>
        /// Only stores its inputs and resolves IProxyHost once; it contacts no server. A caller
        /// must run GetServerChannels to fill Devices and DeviceEntity, and LoadDefaultMessages to
        /// run the first query. Methods that need _proxyHost check it for null and throw with a
        /// message, which their catch blocks turn into dialogs.
        /// </summary>
        public QueueDeviceViewModel(QueueDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _deviceUIParams = deviceUIParams;
            _config = config;
            _proxyHost = ServiceProvider.GetInstance<IProxyHost>();
        }

        /// <summary>
        /// Fetches the server's channel list, then picks out the owner channel by ChannelKey and
        /// this device by DeviceKey. Devices supplies device names for the processing history, and
        /// DeviceEntity supplies the key used when queueing messages, so both stay unset until this
        /// succeeds. A null list or a missing channel returns without touching them, and any
        /// exception is logged rather than shown.
        /// </summary>
        public void GetServerChannels()
        {
            try
            {
                _channels = _proxyHost.GetServerChannels(_deviceUIParams);
                if (_channels == null)
                    return;

                var thisChannelEntity = _channels.FirstOrDefault(e => e.ChannelKey == _deviceUIParams.OwnerChannel.ChannelKey);
                if (thisChannelEntity != null)
                {
                    Devices = thisChannelEntity.Devices;

                    // DeviceEntity.DeviceKey is what QueueMessage and EditAndReprocessSelected
                    // queue to, so a device not found here leaves those paths without a target.
                    DeviceEntity = Devices.FirstOrDefault(e => e.DeviceKey == _deviceUIParams.DeviceKey);
                }
            }
            catch (Exception ex)
            {
                _logWriter.ErrorFormat(5365, "Error getting server channels. {0}", ex.Message);
            }
        }

        #endregion

        #region Public Properties and Commands
        /// <summary>
        /// This is used to enumerate the channel queues for the copy-to queue context menu
        /// </summary>
        public List<Channel> Channels
        {
            get { return _channels; }
        }
        /// <summary>
        /// This is the write logger
        /// </summary>
        public ILogger LogWriter
        {
            get { return _logWriter; }
        }
        /// <summary>
        /// Indicates that the current operation has been cancelled
        /// </summary>
        public bool CancelOperation
        {
            get { return _cancelOperation; }
        }
        /// <summary>
        /// This is the message queue parameters
        /// </summary>
        public IDeviceUIParams DeviceUIParams
        {
            get { return _deviceUIParams; }
        }

        public int? MessageRetentionInDays
        {
            get { return _messageRetentionInDays; }
            set
            {
                if (_messageRetentionInDays != value)
                {
                    _messageRetentionInDays = value;
                    RaisePropertyChanged(false, "MessageRetentionInDays");
                }
            }
        }

        public int InheritedMessageRetentionInDays
        {
            get { return _inheritedMessageRetention; }
            set
            {
                if (_inheritedMessageRetention != value)
                {
                    _inheritedMessageRetention = value;
                    RaisePropertyChanged(false, "InheritedMessageRetentionInDays");
                }
            }
        }

        public bool IsDefaultMessageRetention
        {
            get { return _isDefaultMessageRetention; }
            set
            {
                if (_isDefaultMessageRetention != value)
                {
                    _isDefaultMessageRetention = value;
                    RaisePropertyChanged(false, "IsDefaultMessageRetention");
                }
            }
        }

        /// <summary>
        /// The setter has no equality check: assigning either value, even the current one, starts a
        /// fresh query from page 0, so the list is re-sorted by the server. GetQueryParameters
        /// reads this flag for SortOrder.
        /// </summary>
        public bool IsSortedDescending
        {
            get { return _isSortedDescending; }
            set
            {
                _isSortedDescending = value;
                QueryForMessagesAsync(true, false);
            }
        }

        /// <summary>
        /// Pushes the chosen order onto every currently selected message. A message selected later
        /// gets the order from UpdateProcessingHistory, which copies this value onto the message
        /// being shown.
        /// </summary>
        public bool ProcessingHistorySortedAsc
        {
            get { return _processingHistorySortedAsc; }
            set
            {
                _processingHistorySortedAsc = value;
                SelectedMessages.Cast<Message>().ForEach(e => { e.ProcessingHistorySortAsc = _processingHistorySortedAsc; });
            }
        }

        /// <summary>
        /// Setting non-empty text also shows the status area, and setting null or empty hides it,
        /// so callers only manage the text. The export and manual-queue paths clear it with
        /// string.Empty when they are done.
        /// </summary>
        public string OperationStatusText
        {
            get { return _operationStatusText; }
            set
            {
                if (_operationStatusText != value)
                {
                    _operationStatusText = value;
                    RaisePropertyChanged("OperationStatusText");
                    OperationStatusVisibility = string.IsNullOrEmpty(_operationStatusText) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }
        public Visibility OperationStatusVisibility
        {
            get { return _operationStatusVisibility; }
            set
            {
                if (_operationStatusVisibility != value)
                {
                    _operationStatusVisibility = value;
                    RaisePropertyChanged("OperationStatusVisibility");
                }
            }
        }
        /// <summary>
        /// Cancels the current operation
        /// </summary>
        public ICommand CancelOperationCommand
        {
            // Always enabled. It only raises the flag, and a running loop stops at its next check,
            // after the current message or page. If no operation is running, the flag stays set
            // and the next export or manual-queue run stops at its first check.
            get { return _cancelOperationCommand ?? (_cancelOperationCommand = new RelayCommand(e => { _cancelOperation = true; }, e => true)); }
        }

        public QueueDeviceConfiguration Config
        {
            get { return _config; }
        }

        public ObservableCollection<Device> Devices
        {
            get { return _devices; }
            internal set { _devices = value; }
        }

        public Device DeviceEntity
        {
            get { return _deviceEntity; }
            internal set { _deviceEntity = value; }
        }

        /// <summary>
        /// Runs the two-message comparison first, then enables the viewers only for zero, one or
        /// two selected rows. For example, selecting three rows runs no comparison and disables the
        /// viewers.
        /// </summary>
        public IList SelectedMessages
        {
            get { return _selectedMessages; }
            set
            {
                _selectedMessages = value;
                CompareSelectedMessages();
                IsMessageViewerEnabled = _selectedMessages.Count <= 2;
                RaisePropertyChanged("SelectedMessages");
            }
        }
        /// <summary>
        /// Disables the message viewing and comparion controls when more than 2 messages are selected
        /// </summary>
        public bool IsMessageViewerEnabled
        {
            get { return _isMessageViewerEnabled; }
            set
            {
                if (_isMessageViewerEnabled != value)
                {
                    _isMessageViewerEnabled = value;
                    RaisePropertyChanged("IsMessageViewerEnabled");
                }
            }
        }

        public string OutboundMessageTitle
        {
            get { return _outboundMessageTitle; }
            set
            {
                if (_outboundMessageTitle != value)
                {
                    _outboundMessageTitle = value;
                    RaisePropertyChanged("OutboundMessageTitle");
                }
            }
        }

        public string InboundMessageTitle
        {
            get { return _inboundMessageTitle; }
            set
            {
                if (_inboundMessageTitle != value)
                {
                    _inboundMessageTitle = value;
                    RaisePropertyChanged("InboundMessageTitle");
                }
            }
        }

        /// <summary>
        /// Setting null does not drop an existing viewer: it only clears the viewer's Message and
        /// returns without a change notification, so the same control is reused later. Assigning a
        /// different viewer disposes the old one first and makes the new one read-only.
        /// </summary>
        public FrameworkElement InboundMessageViewer
        {
            get { return _inboundMessageViewer; }
            set
            {
                if (!Equals(_inboundMessageViewer, value))
                {
                    if (value == null && _inboundMessageViewer != null)
                    {
                        ((IMessageViewer)_inboundMessageViewer).Message = null;
                        return;
                    }

                    if (_inboundMessageViewer != null)
                        ((IMessageViewer)_inboundMessageViewer).Dispose();

                    _inboundMessageViewer = value;

                    if (value != null)
                        ((IMessageViewer)_inboundMessageViewer).IsReadOnly = true;

                    RaisePropertyChanged("InboundMessageViewer");
                }
            }
        }

        /// <summary>
        /// Follows the same rules as InboundMessageViewer. Null clears the current viewer's message
        /// and keeps the control; a new viewer disposes the old one and is made read-only.
        /// </summary>
        public FrameworkElement OutboundMessageViewer
        {
            get { return _outboundMessageViewer; }
            set
            {
                if (!Equals(_outboundMessageViewer, value))
                {
                    if (value == null && _outboundMessageViewer != null)
                    {
                        ((IMessageViewer)_outboundMessageViewer).Message = null;
                        return;
                    }

                    if (_outboundMessageViewer != null)
                        ((IMessageViewer)_outboundMessageViewer).Dispose();

                    _outboundMessageViewer = value;

                    if (value != null)
                        ((IMessageViewer)_outboundMessageViewer).IsReadOnly = true;

                    RaisePropertyChanged("OutboundMessageViewer");
                }
            }
        }

        /// <summary>
        /// Only a reference check, so a caller must assign a new list for a refresh to be raised;
        /// QueryForMessagesAsync builds a fresh list each time it fetches. A null list raises the
        /// change but leaves the notify banner as it was, while an empty list shows "No Results".
        /// </summary>
        public List<ISerializableMessage> Messages
        {
            get { return _messages; }
            set
            {
                var old = _messages;
                if (ReferenceEquals(old, value)) return;

                _messages = value;
                RaisePropertyChanged("Messages");
                if (value == null)
                    return;

                if (Messages.Count > 0)
                    NotifyVisibility = System.Windows.Visibility.Collapsed;
                else
                {
                    NotifyText = "No Results";
                    NotifyVisibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public string PagingText
        {
            get { return _pagingText; }
            set
            {
                if (_pagingText != value)
                {
                    _pagingText = value;
                    RaisePropertyChanged("PagingText");
                }
            }
        }
        /// <summary>
        /// This sets the inbound message viewer
        /// </summary>
        private object SelectedMessageObject
        {
            // Write-only. Assigning an object lets MessageViewerFactory either reuse the current
            // inbound viewer or build one suited to the object. It hides the inbound pane when
            // that viewer is an EmailViewer, then re-links both panes through SynchViewers.
            set
            {
                InboundMessageViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)this.InboundMessageViewer, value);
                InboundMessageViewerVisible = !(InboundMessageViewer is EmailViewer);
                SynchViewers();
            }
        }

        private bool _inboundMessageViewerVisible = true;
        /// <summary>
        /// Hides the inbound message viewer for emails (only outbound is shown)
        /// </summary>
        public bool InboundMessageViewerVisible
        {
            get { return _inboundMessageViewerVisible; }
            set
            {
                if (_inboundMessageViewerVisible != value)
                {
                    _inboundMessageViewerVisible = value;
                    RaisePropertyChanged("InboundMessageViewerVisible");
                }
            }
        }

        /// <summary>
        /// This sets the outbound message viewer
        /// </summary>
        private object SelectedOutboundMessageObject
        {
            // Outbound counterpart of SelectedMessageObject. It also calls SynchViewers, so
            // whichever side is assigned last completes the comparison set-up.
            set
            {
                OutboundMessageViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)this.OutboundMessageViewer, value);
                SynchViewers();
            }
        }

        /// <summary>
        /// Cross-links the two panes so each compares against the other's message and mirrors the
        /// other's selection. It does nothing until both viewers exist, which is why both object
        /// setters call it.
        /// </summary>
        private void SynchViewers()
        {
            var inboundMessageViewer = this.InboundMessageViewer as IMessageViewer;
            var outboundMessageViewer = this.OutboundMessageViewer as IMessageViewer;

            if (inboundMessageViewer == null || outboundMessageViewer == null)
                return;

            var compareHL7 = inboundMessageViewer as HL7MessageViewer;
            if (compareHL7 != null)
                compareHL7.HighlightOnlyDeleted = true;

            outboundMessageViewer.CompareTo = inboundMessageViewer.Message;
            inboundMessageViewer.CompareTo = outboundMessageViewer.Message;

            outboundMessageViewer.SynchronizeSelectionWith = inboundMessageViewer;
            inboundMessageViewer.SynchronizeSelectionWith = outboundMessageViewer;
        }

        /// <summary>
        /// Only a reference check. A non-empty collection selects its first event, and null or
        /// empty clears the selection, so the event pane never keeps an event from another message.
        /// </summary>
        public ProcessingEventCollection ProcessingHistoryEvents
        {
            get { return _processingHistoryEvents; }
            set
            {
                var old = _processingHistoryEvents;
                if (ReferenceEquals(old, value)) return;

                _processingHistoryEvents = value;

                RaisePropertyChanged("ProcessingHistoryEvents");

                if (_processingHistoryEvents != null && _processingHistoryEvents.Count > 0)
                    SelectedEvent = _processingHistoryEvents[0];
                else
                    SelectedEvent = null;
            }
        }

        public Visibility NotifyVisibility
        {
            get { return _notifyVisibility; }
            set
            {
                if (_notifyVisibility != value)
                {
                    _notifyVisibility = value;
                    RaisePropertyChanged("NotifyVisibility");
                }
            }
        }

        public string NotifyText
        {
            get { return _notifyText; }
            set
            {
                if (_notifyText != value)
                {
                    _notifyText = value;
                    RaisePropertyChanged("NotifyText");
                }
            }
        }

        public ProcessingEvent SelectedEvent
        {
            get { return _event; }
            set
            {
                ProcessingEvent old = _event;
                if (ReferenceEquals(old, value)) return;

                _event = value;
                RaisePropertyChanged("SelectedEvent");
            }
        }

        /// <summary>
        /// Index into Messages. Changing it selects the message at that position; an index at or
        /// past the end raises the change but selects nothing.
        /// </summary>
        public int MessageIndex
        {
            get { return _currentMessageIndex; }
            set
            {
                int old = _currentMessageIndex;
                if (old == value) return;

                _currentMessageIndex = value;
                RaisePropertyChanged("MessageIndex");

                if (_currentMessageIndex < Messages.Count)
                {
                    var m = Messages[_currentMessageIndex];

                    SelectedMessage = m;
                }
            }
        }

        /// <summary>
        /// The central selection point. It detaches the change handler from the old message and
        /// clears that message's selected history, then stores the new message; anything that is
        /// not a Message becomes null. It then syncs MessageIndex and loads history, viewers and
        /// attachments on the UI thread.
        /// </summary>
        public ISerializableMessage SelectedMessage
        {
            get { return _currentMessage; }
            set
            {
                if (ReferenceEquals(_currentMessage, value))
                    return;

                var old = _currentMessage;

                if (old != null)
                {
                    ((INotifyPropertyChanged)_currentMessage).PropertyChanged -= this.OnSelectedMessageProcessingHistoryChanged;
                    _currentMessage.SelectedProcessingHistory = null;
                }

                // Example: Messages holds A, B and C, and C is assigned. _currentMessage becomes C
                // and MessageIndex becomes 2. The MessageIndex setter's own assignment of C then
                // returns at the reference check, which ends the recursion.
                _currentMessage = value as Message;

                if (Messages != null && _currentMessage != null)
                    this.MessageIndex = this.Messages.IndexOf(_currentMessage);

                // The update work assigns viewer controls, so it is queued with BeginInvoke when
                // this setter runs off the UI thread. On the UI thread it runs before the setter
                // returns.
                if (Dispatcher.Thread != Thread.CurrentThread)
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateProcessingHistory();
                        UpdateAttachmentsCollection();
                    }), new object[0]);
                else
                {
                    UpdateProcessingHistory();
                    UpdateAttachmentsCollection();
                }

                // The bulk-reprocess menu text uses the selected message's queue type, so it is
                // refreshed on every selection.
                RaisePropertyChanged("ReprocessAllHeader");
            }
        }

        public bool IsQuerying
        {
            get { return _isQuerying; }
            set
            {
                if (_isQuerying != value)
                {
                    _isQuerying = value;
                    RaisePropertyChanged("IsQuerying");
                }
            }
        }

        public bool IsMessageSelected
        {
            get { return _isMessageSelected; }
            set
            {
                if (_isMessageSelected != value)
                {
                    _isMessageSelected = value;
                    RaisePropertyChanged("IsMessageSelected");
                }
            }
        }

        public ICommand RunMessageQueryCommand
        {
            // Disabled while IsQuerying is set. An overlapping call to QueryForMessagesAsync would
            // only update the banner anyway.
            get { return _runMessageQueryCommand ?? (_runMessageQueryCommand = new RelayCommand(e => { QueryForMessagesAsync(true, false); }, e => !IsQuerying)); }
        }

        public ICommand NextPageCommand
        {
            get { return _nextPageCommand ?? (_nextPageCommand = new RelayCommand(e => { QueryNextPage(); }, e => true)); }
        }

        /// <summary>
        /// Next page: QueryForMessagesAsync serves it from _queryQueue when it is cached; otherwise
        /// it asks the server, using the paging id of the page before it.
        /// </summary>
        private void QueryNextPage()
        {
            QueryForMessagesAsync(false, true);
        }

        public ICommand PrevPageCommand
        {
            get { return _prevPageCommand ?? (_prevPageCommand = new RelayCommand(e => { QueryPreviousPage(); }, e => true)); }
        }

        /// <summary>
        /// Previous page: steps _currentQueryPage back by one. From page 0 it stays at 0 and
        /// fetches that page again.
        /// </summary>
        private void QueryPreviousPage()
        {
            QueryForMessagesAsync(false, false);
        }

        public ICommand ShowQueueSettingsCommand
        {
            get { return _alroraSettingsCommand ?? (_alroraSettingsCommand = new RelayCommand(ShowQueueSettings, e => true)); }
        }

        QueueSettings _queueSettings = null;
        /// <summary>
        /// Keeps a single settings window per view model. The window is built on first use with the
        /// clicked Button (null for any other parameter), with the app-starting cursor shown while
        /// it is built. Later calls show it again if it is hidden and bring it to the front.
        /// </summary>
        private void ShowQueueSettings(object e)
        {
            if (_queueSettings == null)
            {
                var button = e as Button;
                Mouse.OverrideCursor = Cursors.AppStarting;
                _queueSettings = new QueueSettings(this, button);
                Mouse.OverrideCursor = null;
            }

            if (!_queueSettings.IsVisible)
                _queueSettings.Show();

            _queueSettings.Activate();
        }

        public ICommand CopyCellCommand
        {
            get { return _copyCellCommand ?? (_copyCellCommand = new RelayCommand(this.CopyCell, this.CanPerformMenuCommand)); }
        }

        /// <summary>
        /// Copies the visible text of the grid cell the context menu opened on.
        /// CanPerformMenuCommand already requires that cell's content to be a TextBlock, so the
        /// cast holds whenever the command is enabled.
        /// </summary>
        private void CopyCell(object o)
        {
            var menu = o as ContextMenu;
            var target = menu == null ? null : menu.PlacementTarget as DataGridCell;

            if (target != null)
                Clipboard.SetText(((TextBlock)target.Content).Text);
        }

        public ICommand CopyRowCommand
        {
            get { return _copyRowCommand ?? (_copyRowCommand = new RelayCommand(this.CopyRow, this.CanPerformMenuCommand)); }
        }

        /// <summary>
        /// Builds tab-separated text for every selected row. Creation time, latency and queue type
        /// are always written; each optional column follows in a fixed order only when its Config
        /// switch is on. The DB key column writes MessageId, the same field GetQueryParameters
        /// fills from the DB key filter. Nothing reaches the clipboard when no rows are selected.
        /// </summary>
        private void CopyRow(object o)
        {
            var sb = new StringBuilder();
            foreach (Message message in SelectedMessages.Cast<Message>())
            {
                sb.Append(message.LocalCreatedDateTime + "\t" + message.MessageLatency + "\t" + message.QueueType + "\t");

                if (Config.ShowDBKeyColumn)
                    sb.Append(message.MessageId + "\t");

                if (Config.ShowCorrIdColumn)
                    sb.Append(message.CorrelationKey + "\t");

                if (Config.ShowMessageIdColumn)
                    sb.Append(message.MessageIdentifier + "\t");

                if (Config.ShowMessageTypeColumn)
                    sb.Append(message.MessageType + "\t");

                if (Config.ShowMessageDateColumn)
                    sb.Append(message.ModifiedDateTime + "\t");

                if (Config.ShowPatientIdColumn)
                    sb.Append(message.PatientId + "\t");

                if (Config.ShowAccountNumberColumn)
                    sb.Append(message.AccountNumber + "\t");

                if (Config.ShowExamIdColumn)
                    sb.Append(message.ExamId + "\t");

                if (Config.ShowKeywordsColumn)
                    sb.Append(message.Keywords + "\t");

                if (Config.ShowSourceColumn)
                    sb.Append(message.MessageSource + "\t");

                if (Config.ShowSourceUriColumn)
                    sb.Append(message.SourceUri + "\t");
            }

            if (sb.Length > 0)
                Clipboard.SetText(sb.ToString());
        }

        public ICommand ManuallyQueueMessageCommand
        {
            get { return _manualQueueCommand ?? (_manualQueueCommand = new RelayCommand(this.ManuallyQueueMessage, e => true)); }
        }

        /// <summary>
        /// Opens the queue dialog modally; a cancel or a closed dialog ends here. A dialog holding
        /// a list of messages has them queued on a background task, and this method returns at
        /// once. Otherwise the dialog's single Message, if any, is queued on the UI thread.
        /// </summary>
        private void ManuallyQueueMessage(object e)
        {
            Task task = null;
            Action action = null;

            var dlg = new QueueMessageDialog(this, false);
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var res = dlg.ShowDialog();
            if (!res.GetValueOrDefault() || !res.HasValue) return;

            #region Queue Messages

            if (dlg.Messages != null && dlg.Messages.Count > 0)
            {
                if (action == null)
                    action = new Action(() => 
                    {
                        int count = 0;
                        foreach (IMessage msg in dlg.Messages)
                        {
                            // Each entry is wrapped as an HL7Message built from its raw Data
                            // before it is queued.
                            QueueMessage(new HL7Message(msg.Data));
                            // Progress is shown every tenth message: with 25 messages the status
                            // reads 10/25 and then 20/25, and the last five pass without an
                            // update. The cancel check comes after the queueing, so a cancel still
                            // lets the current message through.
                            if (++count % 10 == 0)
                                OperationStatusText = string.Format("Queueing...{0}/{1}", count, dlg.Messages.Count);

                            if (_cancelOperation)
                                break;
                        }
                    });

                task = new Task(action);
                // The continuation runs whether the loop finished, was cancelled or threw. It
                // clears the status line, resets the cancel flag and releases the dialog's
                // streams. On failure it shows the flattened error on the UI thread through
                // Dispatcher.
                task.ContinueWith((t) =>
                {
                    this.OperationStatusText = string.Empty;
                    _cancelOperation = false;
                    dlg.CloseStreams();
                    if (t.Exception != null)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageDialog.Show(
                                string.Format("Queueing operation failed: {0}",
                                    t.Exception.Flatten().Message), "Operation Failed");
                        }));
                    }
                });
                
                task.Start();
                return;
            }
            #endregion

            #region Queue a single message

            // Single-message path: a null Message means the dialog produced nothing to queue. The
            // app-starting cursor is restored in finally, even when queueing throws.
            if (dlg.Message == null)
                return;

            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                QueueMessage(dlg.Message);
            }
            catch (Exception ex)
            {
                MessageDialog.Show(string.Format("Queueing operation failed: {0}", ex.Message), "Operation Failed");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            #endregion
        }

        /// <summary>
        /// Wraps the object in a new Message entity through MessageContext.CreateFrom, tags its
        /// source as manual input and queues it on the owner channel for DeviceEntity.
        /// GetServerChannels must have set DeviceEntity first.
        /// </summary>
        void QueueMessage(object o)
        {
            Message entity = MessageContext.CreateFrom(null, o);

            entity.MessageSource = "Manual Input";
            DeviceUIParams.OwnerChannel.QueueMessage(DeviceEntity.DeviceKey, entity);
        }

        public ICommand EditAndReprocessSelectedCommand
        {
            // Context-menu variant: it needs a text grid cell as its parameter and exactly one
            // selected row. The second command below allows the same edit from other controls and
            // checks only for a single selection.
            get { return _editAndReprocessSelectedCommand ?? (_editAndReprocessSelectedCommand = new RelayCommand(this.EditAndReprocessSelected, e => { return CanPerformMenuCommand(e) && SelectedMessages.Count == 1; })); }
        }

        public ICommand EditAndReprocessSelectedCommand2
        {
            get { return _editAndReprocessSelectedCommand2 ?? (_editAndReprocessSelectedCommand2 = new RelayCommand(this.EditAndReprocessSelected, e => SelectedMessages != null && SelectedMessages.Count == 1)); }
        }

        /// <summary>
        /// Opens the dialog in edit mode on the selected message. After OK, the edited object taken
        /// from the dialog's viewer becomes a new entity, which is queued to this device.
        /// </summary>
        private void EditAndReprocessSelected(object o)
        {
            var dlg = new QueueMessageDialog(this, true) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var res = dlg.ShowDialog();

            if (!res.GetValueOrDefault() || !res.HasValue) return;

            var editedObject = ((IMessageViewer)dlg.MessageViewer).Message;
            var ctx = MessageContext.CreateFrom(null, editedObject, false);
            var editedMessage = ctx.MessageEntity;
            var oldMessage = (Message)SelectedMessage;

            // HL7 objects are queued as edited. For other types, the message context is first
            // filled from the old message entity and then applied to the edited entity.
            if (!(editedObject is HL7Message))
            {
                ctx.UpdateMessageContextFromEntity(oldMessage);
                ctx.UpdateMessageEntityFromContext(editedMessage);
            }

            // The attachment bytes and size come from the original message, because the edited
            // entity is built from the viewer's object alone.
            editedMessage.AttachmentDataBytes = oldMessage.AttachmentDataBytes;
            editedMessage.AttachmentSize = oldMessage.AttachmentSize;
            editedMessage.QueueType = QueueType.Error; // force the edited message to be re-queued
            DeviceUIParams.OwnerChannel.QueueMessage(DeviceEntity.DeviceKey, editedMessage);
        }

        public ICommand ReprocessSelectedCommand
        {
            // Uses the context-menu check, so it is enabled only when invoked from a text grid
            // cell.
            get { return _reprocessSelectedCommand ?? (_reprocessSelectedCommand = new RelayCommand(this.ReprocessSelectedMessages, this.CanPerformMenuCommand)); }
        }

        private void ReprocessSelectedMessages(object o)
        {
            ReprocessMessages(SelectedMessages);
        }

        public ICommand ReprocessAllCommand
        {
            get { return _reprocessAllCommand ?? (_reprocessAllCommand = new RelayCommand(this.ReprocessAllMessages, this.CanReprocessAllMessages)); }
        }

        /// <summary>
        /// Asks for confirmation using the menu header text without its trailing dots, for example:
        /// Bulk Reprocess Messages in Queue "Error", Date Range "Today"? On Yes it calls the bulk
        /// overload.
        /// </summary>
        private void ReprocessAllMessages(object o)
        {
            var reprocessAllMessages = new YesDialog() { MessageText = ReprocessAllHeader.Replace("...", "") + "?" };
            reprocessAllMessages.Title = "Reprocess?";

            var result = reprocessAllMessages.ShowDialog();
            if (result.GetValueOrDefault() && result.HasValue)
                ReprocessAllMessages(QueueType.Error);
        }

        private bool CanReprocessAllMessages(object o)
        {
            return true;
        }

        /// <summary>
        /// Describes what a bulk reprocess would cover. Underscores in the date-range name become
        /// spaces, and CustomDates is replaced by both bounds to the millisecond. The queue type
        /// comes from the selected message when one is selected, otherwise from the query filter,
        /// which matches what ReprocessAllMessages(QueueType) sends.
        /// </summary>
        public string ReprocessAllHeader
        {
            get
            {
                string dateRange = this.QueryParameterDateRange.ToString().Replace('_', ' ');
                if (this.QueryParameterDateRange == DateRangesWithCustomAndAll.CustomDates)
                    dateRange = CustomStartDate.ToString("yyyy-MM-dd HH:mm:ss.fff") + " -> " + CustomEndDate.ToString("yyyy-MM-dd HH:mm:ss.fff");

                var queueType = this.QueryParameterQueueType;
                var selectedMessage = this.SelectedMessage as Message;
                if (selectedMessage != null)
                    queueType = selectedMessage.QueueType;

                return string.Format("Bulk Reprocess Messages in Queue \"{0}\", Date Range \"{1}\"...", queueType, dateRange);
            }
        }

        public ICommand PurgeSelectedCommand
        {
            // Enabled regardless of what is selected.
            get { return _purgeSelectedCommand ?? (_purgeSelectedCommand = new RelayCommand(this.PurgeSelectedMessages, e => true)); }
        }

        /// <summary>
        /// The returned task is not awaited. Failures are handled inside PurgeMessagesAsync, which
        /// logs them and shows its own dialog.
        /// </summary>
        private void PurgeSelectedMessages(object o)
        {
            PurgeMessagesAsync(SelectedMessages);
        }

        public ICommand PurgeAllCommand
        {
            get { return _purgeAllCommand ?? (_purgeAllCommand = new RelayCommand(e => { PurgeAllMessagesAsync(); }, e => true)); }
        }

        /// <summary>
        /// Purges all messages from the queue and resets the statistics
        /// </summary>
        /// <returns></returns>
        private async Task PurgeAllMessagesAsync()
        {
            try
            {
                var yes = new YesDialog();
                yes.MessageText = "Warning! This will purge all messages from the queue and reset the statistics counters. This operation cannot be undone! Continue?";
                yes.Title = "Purge?";

                var result = yes.ShowDialog();
                if (!result.GetValueOrDefault() || !result.HasValue) return;

                // If the channel is running and this device is Started, purging requires pausing
                // the device first. The user may decline, which ends the purge; after pausing,
                // restart records that the device must be started again once the purge call
                // returns.
                var state = this.DeviceUIParams.OwnerChannel.GetDeviceState(this.DeviceUIParams.DeviceKey);
                var restart = false;
                if (this.DeviceUIParams.OwnerChannel.IsChannelRunning && state == DeviceState.Started)
                {
                    result = MessageDialog.ShowFormat("Pause?", false, MessageDialogStyle.OKCancel,
                                     "This channel is currently running. The queue device must be paused before purging can continue. Continue?", new object[0]);
                    
                    if (!result.GetValueOrDefault() || !result.HasValue) return;

                    await this.DeviceUIParams.OwnerChannel.SetDeviceStateAsync(this.DeviceUIParams.DeviceKey, DeviceState.Paused);
                    restart = true;
                }

                this.NotifyText = "Purge in progress...";
                this.NotifyVisibility = Visibility.Visible;
                // Purges all queue types with an age of 0 days. The restart flag passes the resume
                // on to the overload below, which starts the device again even when the purge
                // fails.
                await this.PurgeMessagesAsync(new List<QueueType>() { QueueType.All }, 0, restart);
            }
            catch (Exception ex)
            {
                this.DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// This is the current selected messages purge command
        /// </summary>
        /// <returns></returns>
        public async Task PurgeMessagesAsync(IList messages)
        {
            try
            {
                if (_proxyHost == null)
                    throw new Exception("Unable to locate the IProxyHost provider.");

                // Purges by the MessageId of each selected row, then starts a new query from page
                // 0 so the purged rows disappear. Any failure, including a missing proxy host, is
                // logged and shown as "Purge Failed".
                var ids = messages.Cast<Message>().Select(e => e.MessageId).ToList();
                await this._proxyHost.PurgeMessageListAsync(this.DeviceUIParams, ids);

                await QueryForMessagesAsync(true, false);
            }
            catch (Exception ex)
            {
                var msg = "Failed to purge messages:\n\n" + ex.GetExceptionChain();
                DeviceUIParams.Logger.Write(EventSeverity.Error, 5234, msg);
                MessageDialog.Show(msg, "Purge Failed");
            }
        }

        /// <summary>
        /// Purges an entire queue based on date and status
        /// </summary>
        public async Task PurgeMessagesAsync(List<QueueType> statuses, int olderThanXDays, bool shouldRestartQueue)
        {
            try
            {
                // The purge error is held instead of thrown at once, so a device paused by
                // PurgeAllMessagesAsync is started again before the error surfaces. The rethrow
                // then reaches the outer catch, which logs it and shows the dialog.
                Exception purgeError = null;
                try
                {
                    await this._proxyHost.PurgeMessagesAsync(this.DeviceUIParams, statuses, olderThanXDays);
                }
                catch (Exception purgeEx)
                {
                    purgeError = purgeEx;
                }
                if (shouldRestartQueue)
                    await this.DeviceUIParams.OwnerChannel.SetDeviceStateAsync(this.DeviceUIParams.DeviceKey, DeviceState.Started);
                if (purgeError != null)
                    throw purgeError;

                // Re-runs the filters from the request of the most recently stored page as a new
                // query. QueryForMessagesAsync clears that request's paging id, so the list
                // restarts at page 0. With no stored page, nothing is re-queried.
                var arr = this._queryQueue.LastOrDefault();
                if (arr != null)
                    await QueryForMessagesAsync(true, false, arr.queryRequest);
            }
            catch (Exception ex)
            {
                var msg = "Purge failed with the following exception:\n\n" + ex.GetExceptionChain();
                DeviceUIParams.Logger.Write(EventSeverity.Error, 5235, msg);
                MessageDialog.Show(msg, "Purge Failed");
            }
        }

        public ICommand ComplexPurgeCommand
        {
            get { return _complexPurgeCommand ?? (_complexPurgeCommand = new RelayCommand(this.ComplexPurgeMessages, e => true)); }
        }

        private void ComplexPurgeMessages(object e)
        {
            // Shows the purge dialog modally, passing it this view model, and ignores its result.
            var dlg = new PurgeMessages(this);
            dlg.ShowDialog();
        }

        public ICommand QueryKeywordCommand
        {
            get { return _queryKeywordCommand ?? (_queryKeywordCommand = new RelayCommand(this.QueryKeyword, e => true)); }
        }

        /// <summary>
        /// Searches by the selected message's keywords. With the parameter "and", spaces become "
        /// AND "; any other non-null parameter gives " OR "; null keeps the keywords as they are.
        /// For example, "ADT A01" with "or" gives "ADT OR A01". Keyword mode is then forced on and
        /// a new query starts.
        /// </summary>
        private void QueryKeyword(object o)
        {
            var selectedMessage = this.SelectedMessage as Message;
            if (selectedMessage == null)
                return;

            if (o != null)
            {
                var terms = o.ToString();
                this.QueryParameterKeywords = selectedMessage.Keywords.Replace(" ", terms == "and" ? " AND " : " OR ");
            }
            else
            {
                this.QueryParameterKeywords = selectedMessage.Keywords;
            }

            this.QueryParameterIsKeywordSearch = true;
            this.QueryForMessagesAsync(true, false);
        }

        /// <summary>
        /// Builds the keyword context-menu entries afresh on each read. Null or blank keywords give
        /// no entries, and a single word gives one entry with a null parameter. Text with spaces
        /// gives an AND entry and an OR entry: "x y" gives "x AND y" and "x OR y". The switch only
        /// separates out the null case.
        /// </summary>
        public List<MenuItem> KeywordQueryItems
        {
            get
            {
                var kwItems = new List<MenuItem>();
                var selectedMessage = this.SelectedMessage as Message;

                if (selectedMessage != null)
                {
                    switch (selectedMessage.Keywords)
                    {
                        default:
                            var text = selectedMessage.Keywords.Trim();
                            if (!string.IsNullOrEmpty(text))
                            {
                                if (text.Contains(" "))
                                {
                                    kwItems.Add(new MenuItem { Header = text.Replace(" ", " AND "), Command = QueryKeywordCommand, CommandParameter = "and" });
                                    kwItems.Add(new MenuItem { Header = text.Replace(" ", " OR "), Command = QueryKeywordCommand, CommandParameter = "or" });
                                }
                                else
                                    kwItems.Add(new MenuItem { Header = text, Command = QueryKeywordCommand });
                            }
                            break;
                        case null:
                            break;
                    }
                }

                return kwItems;
            }
        }

        public ICommand FilterExistingCommand
        {
            get { return _filterExistingCommand ?? (_filterExistingCommand = new RelayCommand(this.FilterExisting, this.CanFilterExisting)); }
        }

        /// <summary>
        /// Writes the clicked cell's text into the filter TextBox found in that column's header,
        /// then re-runs the query from page 0 with the other filter properties unchanged. It
        /// returns quietly if the menu, cell, header or TextBox is missing.
        /// </summary>
        private void FilterExisting(object o)
        {
            var menu = o as ContextMenu;
            if (menu == null) return;

            var target = menu.PlacementTarget as DataGridCell;
            if (target == null) return;

            var title = ((TextBlock)target.Content).Text;

            var filterHeader = target.Column.Header as FrameworkElement;
            if (filterHeader == null) return;

            var textBox = WPFHelpers.FindVisualChild<TextBox>(filterHeader);
            if (textBox == null) return;

            textBox.Text = title;

            this.QueryForMessagesAsync(true, false);
        }

        /// <summary>
        /// Besides deciding whether the command can run, this sets FilterExistingHeader to name the
        /// clicked value, so the menu label changes each time WPF re-evaluates CanExecute. It
        /// requires non-empty cell text and a column header that contains a TextBox.
        /// </summary>
        private bool CanFilterExisting(object e)
        {
            if (this.CanPerformMenuCommand(e) == false)
                return false;

            var menu = e as ContextMenu;
            var target = menu == null ? null : menu.PlacementTarget as DataGridCell;
            var val = target == null ? null : ((TextBlock)target.Content).Text;
            if (string.IsNullOrEmpty(val))
                return false;

            var filterHeader = target.Column.Header as FrameworkElement;
            if (filterHeader == null)
                return false;

            var textBox = WPFHelpers.FindVisualChild<TextBox>(filterHeader);
            if (textBox == null)
                return false;

            this.FilterExistingHeader = string.Format("Filter Existing Query With \"{0}\"", ((TextBlock)target.Content).Text);
            return true;
        }

        public string FilterExistingHeader
        {
            // Falls back to the generic label until CanFilterExisting has stored a label naming a
            // value.
            get { return !string.IsNullOrEmpty(_filterExistingHeader) ? _filterExistingHeader : "Filter Existing Query With"; }
            set
            {
                if (_filterExistingHeader != value)
                {
                    _filterExistingHeader = value;
                    RaisePropertyChanged("FilterExistingHeader");
                }
            }
        }

        public ICommand NewFilteredQueryCommand
        {
            get { return _newFilteredQueryCommand ?? (_newFilteredQueryCommand = new RelayCommand(this.NewFilteredQuery, this.CanNewFilteredQuery)); }
        }

        /// <summary>
        /// Works like FilterExisting, but first empties every text filter and forces keyword mode
        /// and queue type All, keeping only the date range. Only then does it put the cell value
        /// into the header TextBox.
        /// </summary>
        private void NewFilteredQuery(object o)
        {
            var menu = o as ContextMenu;
            if (menu == null) return;

            var target = menu.PlacementTarget as DataGridCell;
            if (target == null) return;

            var title = ((TextBlock)target.Content).Text;

            var filterHeader = target.Column.Header as FrameworkElement;
            if (filterHeader == null) return;

            var textBox = WPFHelpers.FindVisualChild<TextBox>(filterHeader);
            if (textBox == null) return;

            this.QueryParameterCorrId = "";
            this.QueryParameterDBKey = "";
            this.QueryParameterExamId = "";
            this.QueryParameterIsKeywordSearch = true;
            this.QueryParameterKeywords = "";
            this.QueryParameterMessageId = "";
            this.QueryParameterMessageType = "";
            this.QueryParameterPatientId = "";
            this.QueryParameterAccountNumber = "";
            // The queue type is reset through its field, so only the query below runs, with the
            // cell value in place.
            _queryParameterQueueType = QueueType.All;
            RaisePropertyChanged("QueryParameterQueueType");

            textBox.Text = title;

            this.QueryForMessagesAsync(true, false);
        }

        private bool CanNewFilteredQuery(object e)
        {
            if (this.CanPerformMenuCommand(e) == false)
                return false;

            var menu = e as ContextMenu;
            var target = menu == null ? null : menu.PlacementTarget as DataGridCell;
            var val = target == null ? null : ((TextBlock)target.Content).Text;
            if (string.IsNullOrEmpty(val))
                return false;

            var filterHeader = target.Column.Header as FrameworkElement;
            if (filterHeader == null)
                return false;

            var textBox = WPFHelpers.FindVisualChild<TextBox>(filterHeader);
            if (textBox == null)
                return false;

            this.NewQueryHeader = string.Format("New Filtered Query Using \"{0}\"", ((TextBlock)target.Content).Text);
            return true;
        }

        public ICommand NewDefaultQueryCommand
        {
            get { return _newDefaultQueryCommand ?? (_newDefaultQueryCommand = new RelayCommand(this.NewDefaultQuery, e => true)); }
        }

        /// <summary>
        /// Clears every text filter and returns to keyword mode and queue type All without using
        /// any cell value; the date range is kept. The menu must have been opened on a grid cell,
        /// although the cell itself is not read.
        /// </summary>
        private void NewDefaultQuery(object o)
        {
            var menu = o as ContextMenu;
            if (menu == null) return;

            var target = menu.PlacementTarget as DataGridCell;
            if (target == null) return;

            this.QueryParameterCorrId = "";
            this.QueryParameterDBKey = "";
            this.QueryParameterExamId = "";
            this.QueryParameterIsKeywordSearch = true;
            this.QueryParameterKeywords = "";
            this.QueryParameterMessageId = "";
            this.QueryParameterMessageType = "";
            this.QueryParameterPatientId = "";
            this.QueryParameterAccountNumber = "";
            // Unlike NewFilteredQuery, this goes through the property, so when the queue type was
            // not already All, its setter starts the query. That call sets IsQuerying before its
            // first await, so the explicit call below only updates the banner.
            this.QueryParameterQueueType = QueueType.All;

            this.QueryForMessagesAsync(true, false);
        }

        public string NewQueryHeader
        {
            get { return !string.IsNullOrEmpty(_newQueryHeader) ? _newQueryHeader : "New Filtered Query Using"; }
            set
            {
                if (_newQueryHeader != value)
                {
                    _newQueryHeader = value;
                    RaisePropertyChanged("NewQueryHeader");
                }
            }
        }

        /// <summary>
        /// Determines if the current menu command is valid
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CanPerformMenuCommand(object e)
        {
            // The shared enable check for grid context-menu commands: the parameter must be the
            // ContextMenu whose PlacementTarget is a DataGridCell showing a TextBlock. Any other
            // parameter, including null, disables the command.
            if (e == null)
                return false;

            var menu = e as ContextMenu;
            var target = menu == null ? null : menu.PlacementTarget as DataGridCell;

            var isValid = target != null && target.Content is TextBlock;
            return isValid;
        }

        #region CopyTo Queue

        /// <summary>
        /// Lists every server queue except this device's own for the copy-to menu, rebuilt from the
        /// owner channel on each read. Entries are sorted by owning channel name, so the queues of
        /// one channel sit together. Queues without an owner channel are dropped.
        /// </summary>
        public List<QueueInfoContainer> ChannelQueues
        {
            get
            {
                var channelQueues = new List<QueueInfoContainer>();

                var list = _deviceUIParams.OwnerChannel.GetServerQueues();
                if (list != null && list.Count > 0)
                {
                    IClientChannel ch = null;
                    var counter = 0;

                    foreach (var item in from e in list where e.OwnerChannel != null orderby e.OwnerChannel.ChannelName select e)
                    {
                        // counter numbers the successive queues of the same channel object. For
                        // channel A with queues Q1 and Q2 and channel B with Q3, the names are
                        // "A", "A [1]" and "B". The own device is skipped after counting, so if it
                        // is Q1, the remaining entry is still named "A [1]".
                        counter = ch == item.OwnerChannel ? counter + 1 : 0;

                        if (item.DeviceKey != _deviceUIParams.DeviceKey)
                            channelQueues.Add(new QueueInfoContainer { Name = item.OwnerChannel.ChannelName + (counter > 0 ? string.Format(" [{0}]", counter) : ""), Key = item.DeviceKey, DataContext = this });

                        ch = item.OwnerChannel;
                    }
                }

                return channelQueues;
            }
        }

        /// <summary>
        /// Menu item payload: Name is the display text, Key is the target queue's device key passed
        /// to the copy call, and DataContext carries this view model.
        /// </summary>
        public class QueueInfoContainer
        {
            public string Name { get; set; }
            public Guid Key { get; set; }
            public QueueDeviceViewModel DataContext { get; set; }
        }

        public ICommand CopySelectedToQueueCommand
        {
            get { return _copySelectedToQueueCommand ?? (_copySelectedToQueueCommand = new RelayCommand(this.CopySelected, e => !_processingQuery)); }
        }

        /// <summary>
        /// After a Yes, copies the selected messages by MessageId into the chosen queue. The copy
        /// finishes asynchronously on the proxy host, and OnCopyCompleted hides the banner and
        /// reports errors. _processingQuery is set only while the request is issued and is cleared
        /// in finally as soon as the call returns.
        /// </summary>
        private void CopySelected(object e)
        {
            var qinfo = e as QueueInfoContainer;
            if (qinfo != null)
            {
                var yesNo = new YesDialog();
                yesNo.MessageText = string.Format("Copy selected message(s) to {0}?", qinfo.Name);
                yesNo.Title = "Copy Message(s)?";

                var result = yesNo.ShowDialog();
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    try
                    {
                        _processingQuery = true;
                        if (SelectedMessages.Count > 0)
                        {
                            var messageIds = SelectedMessages.Cast<Message>().Select(m => m.MessageId).ToList();
                            // Uses a fresh IProxyHost lookup instead of _proxyHost. If none is
                            // registered, nothing is copied and no message is shown.
                            var proxyHost = ServiceProvider.GetInstance<IProxyHost>();
                            if (proxyHost != null)
                            {
                                this.NotifyText = "Copying Messages...";
                                this.NotifyVisibility = Visibility.Visible;
                                proxyHost.CopyMessagesToQueue(_deviceUIParams.DeviceKey, messageIds, qinfo.Key, new Alrora.Core.OperationCompleted(OnCopyCompleted), null);
                            }
                        }
                    }
                    finally
                    {
                        _processingQuery = false;
                    }
                }
            }
        }

        public ICommand CopyAllInQueryToQueueCommand
        {
            get { return _copyAllInQueryToQueueCommand ?? (_copyAllInQueryToQueueCommand = new RelayCommand(this.CopyAll, e => !_processingQuery)); }
        }

        /// <summary>
        /// Copies every message matching the current filters, not only the rows on screen: the
        /// request comes from GetQueryParameters, so paging and the loaded list play no part. The
        /// confirmation lists the queue type, the date range and each non-blank filter.
        /// </summary>
        private void CopyAll(object e)
        {
            var qinfo = e as QueueInfoContainer;
            if (qinfo != null)
            {
                // Unlike ReprocessAllHeader, custom dates here show the start in the default
                // DateTime format and the end as a short date.
                var dateRange = this.QueryParameterDateRange.ToString().Replace("_", " ");
                if (this.QueryParameterDateRange == DateRangesWithCustomAndAll.CustomDates)
                    dateRange = CustomStartDate + " -> " + CustomEndDate.ToShortDateString();

                var s = string.Format("Queue:\t{0}\nDates:\t{1}", this.QueryParameterQueueType, dateRange);

                if (!string.IsNullOrWhiteSpace(QueryParameterCorrId))
                    s += string.Format("\nCorrelation Id:\t{0}", QueryParameterCorrId);

                if (!string.IsNullOrWhiteSpace(QueryParameterDBKey))
                    s += string.Format("\nDBKey Id:\t{0}", QueryParameterDBKey);

                if (!string.IsNullOrWhiteSpace(QueryParameterExamId))
                    s += string.Format("\nExam Id:\t{0}", QueryParameterExamId);

                if (!string.IsNullOrWhiteSpace(QueryParameterKeywords))
                    s += string.Format("\nKeywords:\t{0}", QueryParameterKeywords);

                if (!string.IsNullOrWhiteSpace(QueryParameterMessageId))
                    s += string.Format("\nMessage Id:\t{0}", QueryParameterMessageId);

                if (!string.IsNullOrWhiteSpace(QueryParameterMessageType))
                    s += string.Format("\nMessage Type:\t{0}", QueryParameterMessageType);

                if (!string.IsNullOrWhiteSpace(QueryParameterPatientId))
                    s += string.Format("\nPatient Id:\t{0}", QueryParameterPatientId);

                var yesNo = new YesDialog();
                yesNo.MessageText = string.Format("Copy all messages returned by the current query to {0}?\n\n{1}", qinfo.Name, s);
                yesNo.SizeToContent = SizeToContent.Height;
                yesNo.Title = "Copy Message(s)?";

                var result = yesNo.ShowDialog();
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    try
                    {
                        _processingQuery = true;
                        var proxyHost = ServiceProvider.GetInstance<IProxyHost>();
                        if (proxyHost != null) 
                        {
                            this.NotifyText = "Copying Messages...";
                            this.NotifyVisibility = Visibility.Visible;
                            proxyHost.CopyMessagesToQueue(this.GetQueryParameters(), qinfo.Key, new Alrora.Core.OperationCompleted(OnCopyCompleted), null);
                        }
                    }
                    finally
                    {
                        _processingQuery = false;
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for both copy paths. It shows the error text when the copy failed
        /// and always hides the notify banner set before the call.
        /// </summary>
        private void OnCopyCompleted(Alrora.Core.OperationCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageDialog.ShowFormat("Copy Error", true, MessageDialogStyle.OK, "Copy failed: {0}", e.Error.Message);
            }
            this.NotifyVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enables the export-to-viewer commands only when the external viewer's executable exists
        /// at one of two fixed paths under the 32-bit Program Files folder. The parameter is
        /// ignored.
        /// </summary>
        private bool CanExportToHL7Spy(object o)
        {
            return File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"VelreVan Software\HL7Spy\HL7Spy.exe")) ||
                   File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"HL7Spy 2.0\HL7Spy.exe"));
        }

        public ICommand ExportSelectedToHl7SpyCommand
        {
            // A command parameter of "1", compared as text, exports the last outbound version of
            // each message instead of the stored inbound object; any other value or null exports
            // the inbound object. No file name is passed, so the export goes to a temporary file.
            get { return _exportSelectedToHl7SpyCommand ?? (_exportSelectedToHl7SpyCommand = new RelayCommand(e => { ExportSelectedToFile(null, true, e != null && e.ToString() == "1"); }, e => !_processingQuery && CanExportToHL7Spy(e))); }
        }

        public ICommand ExportSelectedToFileCommand
        {
            // Bound to the one-argument overload, which prompts for a file. The parameter "1"
            // again selects outbound versions.
            get { return _exportSelectedToFileCommand ?? (_exportSelectedToFileCommand = new RelayCommand(ExportSelectedToFile, e => !_processingQuery)); }
        }

        /// <summary>
        /// This asks for a file and writes the currently selected messages to it
        /// </summary>
        private void ExportSelectedToFile(object o)
        {
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = "hl7";
            dlg.Filter = "HL7 File (*.hl7)|*.hl7|Text (*.txt)|*.txt|All file (*.*)|*.*";

            var result = dlg.ShowDialog();
            if (!result.GetValueOrDefault() || !result.HasValue) return;

            ExportSelectedToFile(dlg.FileName, false, o != null && o.ToString() == "1");
        }

        /// <summary>
        /// This takes the currently selected messages and writes them to a file, optionally opening it in HL7Spy
        /// </summary>
        private void ExportSelectedToFile(string file, bool openInHl7Spy, bool useOutboundMessage)
        {
            // Writes each selected message to the file in MessageId order, loading details first
            // where needed, with a blank line after each message. The write runs on the UI thread
            // with _processingQuery set, and the flag is cleared in finally even on error.
            try
            {
                _processingQuery = true;
                // A temporary file name is always created first and is replaced by the given path
                // when one is supplied. The viewer export passes null, so it writes to the
                // temporary file.
                var path = Path.GetTempFileName();
                if (!string.IsNullOrEmpty(file))
                    path = file;

                var count = 0;

                using (var stream = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
                {
                    foreach (Message m in SelectedMessages.Cast<Message>().OrderBy(e => e.MessageId))
                    {
                        string value;
                        try
                        {
                            // UpdatePageMessage returns at once for messages already loaded.
                            // Otherwise it fetches their data and processing history, so rows
                            // never displayed can still be serialized.
                            UpdatePageMessage(m);

                            if (useOutboundMessage)
                            {
                                var msg = GetLastMessageObject(m);
                                var type = msg.GetType();
                                value = MessageFactory.GlobalInstance.Serialize(msg, ref type);
                            }
                            else
                            {
                                Type t = m.Object.GetType();
                                value = MessageFactory.GlobalInstance.Serialize(m.Object, ref t);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A message that fails to serialize does not stop the export. Its
                            // place in the file holds an error line with its MessageId and
                            // exception chain.
                            value = string.Format("Couldn't export message to the export stream. Message index {0}: {1}", m.MessageId, ex.GetExceptionChain());
                        }
                        stream.Write(value);
                        stream.WriteLine();
                        stream.WriteLine();
                        // Each message object is released once written, before the next message is
                        // handled.
                        m.ClearMessageObject();
                        count++;
                    }
                }

                // With no selected rows, nothing is launched.
                if (count == 0) return;

                if (openInHl7Spy)
                {
                    string programX86 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                                                     @"VelreVan Software\HL7Spy\HL7Spy.exe");
                    string programX86a = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                        @"HL7Spy 2.0\HL7Spy.exe");
                    // The second of the two fixed paths is tried first, then the first. The file
                    // path is passed followed by the -e switch. If neither executable exists, the
                    // user may choose to open the viewer's web page.
                    if (File.Exists(programX86a))
                        Process.Start(programX86a, path + " -e");
                    else if (File.Exists(programX86))
                        Process.Start(programX86, path + " -e");
                    else if (MessageBox.Show(
                        "HL7Spy not found on this machine. Would you like to view the HL7Spy homepage?",
                        "Launch HL7Spy", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Process.Start("http://www.hl7spy.com");
                    }
                }
            }
            catch (Exception e)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.OK, "Operation Failed: {0}", e.GetExceptionChain());
            }
            finally
            {
                _processingQuery = false;
            }
        }

        public ICommand ExportQueryToFileCommand
        {
            get { return _exportQueryToFileCommand ?? (_exportQueryToFileCommand = new RelayCommand(ExportQueryToFile, e => !_processingQuery)); }
        }

        /// <summary>
        /// This asks for a file and exports all messages of the current query to it
        /// </summary>
        /// <param name="o"></param>
        private void ExportQueryToFile(object o)
        {
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = "hl7";
            dlg.Filter = "HL7 File (*.hl7)|*.hl7|Text (*.txt)|*.txt|All file (*.*)|*.*";

            var result = dlg.ShowDialog();
            if (!result.GetValueOrDefault() || !result.HasValue) return;

            ExportQueryToFile(dlg.FileName, false, o != null && o.ToString() == "1");
        }

        public ICommand ExportQueryToHl7SpyCommand
        {
            get { return _exportQueryToHl7SpyCommand ?? (_exportQueryToHl7SpyCommand = new RelayCommand(e => { ExportQueryToFile(null, true, e != null && e.ToString() == "1"); }, e => !_processingQuery && CanExportToHL7Spy(e))); }
        }

        /// <summary>
        /// Exports every message matching the current filters, not only the loaded page, after a
        /// confirmation that lists those filters. A background task reads the server in ascending
        /// pages of 100 and writes and releases each page's messages before fetching the next.
        /// OnExportCompleted clears _processingQuery and reports exceptions.
        /// </summary>
        private void ExportQueryToFile(string file, bool openInHl7Spy, bool useOutboundMessage)
        {
            var dateRange = this.QueryParameterDateRange.ToString().Replace("_", " ");
            if (this.QueryParameterDateRange == DateRangesWithCustomAndAll.CustomDates)
                dateRange = CustomStartDate + " -> " + CustomEndDate.ToShortDateString();

            var s = string.Format("Queue:\t{0}\nDates:\t{1}", this.QueryParameterQueueType, dateRange);

            if (!string.IsNullOrWhiteSpace(QueryParameterCorrId))
                s += string.Format("\nCorrelation Id:\t{0}", QueryParameterCorrId);

            if (!string.IsNullOrWhiteSpace(QueryParameterDBKey))
                s += string.Format("\nDBKey Id:\t{0}", QueryParameterDBKey);

            if (!string.IsNullOrWhiteSpace(QueryParameterExamId))
                s += string.Format("\nExam Id:\t{0}", QueryParameterExamId);

            if (!string.IsNullOrWhiteSpace(QueryParameterKeywords))
                s += string.Format("\nKeywords:\t{0}", QueryParameterKeywords);

            if (!string.IsNullOrWhiteSpace(QueryParameterMessageId))
                s += string.Format("\nMessage Id:\t{0}", QueryParameterMessageId);

            if (!string.IsNullOrWhiteSpace(QueryParameterMessageType))
                s += string.Format("\nMessage Type:\t{0}", QueryParameterMessageType);

            if (!string.IsNullOrWhiteSpace(QueryParameterPatientId))
                s += string.Format("\nPatient Id:\t{0}", QueryParameterPatientId);

            var yesNo = new YesDialog();
            yesNo.MessageText = string.Format("Export all messages returned by the current query? This may be long operation depending on the number of messages being returned from the server.\n\n{0}", s);
            yesNo.SizeToContent = SizeToContent.Height;
            yesNo.Title = "Export?";

            var result = yesNo.ShowDialog();
            if (!result.GetValueOrDefault() || !result.HasValue) return;

            string path = file;
            if (string.IsNullOrEmpty(path))
                path = Path.GetTempFileName();

            bool launchHl7Spy = openInHl7Spy;
            bool useOutbound = useOutboundMessage;
            
            var task = new Task(() =>
            {
                _processingQuery = true;

                var request = GetQueryParameters();
                // The first request also asks for the total count and, when outbound versions are
                // wanted, for diff info. PagingId makes each response say where the next page
                // starts.
                request.QueryOptions = QueryOptions.Meta | QueryOptions.Count | QueryOptions.PagingId;
                if (useOutbound)
                    request.QueryOptions |= QueryOptions.DiffInfo;

                // Uses a fixed page size of 100 and ascending order, whatever the grid's page size
                // and sort setting are.
                request.Count = 100;
                request.SortOrder = SortOrder.Ascending;

                int messagesExported = 0;
                int totalMessages = 0;
                long? pagingId = null;

                using (var stream = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
                {
                    // The loop ends on a cancel, on an empty page, or once more than the total has
                    // been written. With 250 matches, pages of 100, 100 and 50 bring the count to
                    // 250, which still meets the condition, so one more request returns no
                    // messages and breaks.
                    while (messagesExported <= totalMessages)
                    {
                        if (_cancelOperation)
                            break;

                        request.PagingId = pagingId;

                        var temp = _proxyHost.QueryMessages(this.DeviceUIParams, request);

                        if (temp.Messages.Count == 0)
                            break;

                        if (totalMessages == 0)
                        {
                            // The total is fixed from the first page; when the server reports
                            // fewer matches than that page holds, the page's size is used instead.
                            // Later requests drop the Count option.
                            totalMessages = Math.Max(temp.Messages.Count, temp.TotalMatches);
                            request.QueryOptions = QueryOptions.Meta | QueryOptions.PagingId;
                            if (useOutbound)
                                request.QueryOptions |= QueryOptions.DiffInfo;
                        }

                        messagesExported += temp.Messages.Count;

                        // If we have processing history that we are also copying get it in one big chunk 
                        // and schleep it in with the appropriate message (this saves us from unnecessarilly 
                        // loading the object and processing history here only to discard it when going to 
                        // the next message)
                        pagingId = temp.PagingId;
                        var holdingQueue = new Queue<Message>(temp.Messages);
                        if (useOutbound)
                        {
                            var procHxs = _proxyHost.GetProcessingHistories(this.DeviceUIParams, holdingQueue.Select(e => e.MessageId).ToList());
                            foreach (var hx in procHxs)
                            {
                                // Histories whose MessageId matches no message on this page are
                                // ignored.
                                var m = holdingQueue.FirstOrDefault(e => e.MessageId == hx.MessageId);
                                if (m != null)
                                    m.ProcessingHistories.Add(hx);
                            }
                        }

                        // After this, only holdingQueue holds the page's messages, and each is
                        // dequeued as it is written.
                        temp.Messages.Clear();

                        while (holdingQueue.Count > 0)
                        {
                            if (_cancelOperation)
                                break;

                            var m = holdingQueue.Dequeue();
                            string value;
                            try
                            {
                                if (useOutbound)
                                {
                                    var msg = GetLastMessageObject(m);
                                    var type = msg.GetType();
                                    value = MessageFactory.GlobalInstance.Serialize(msg, ref type);
                                }
                                else
                                {
                                    Type t = m.Object.GetType();
                                    value = MessageFactory.GlobalInstance.Serialize(m.Object, ref t);
                                }
                            }
                            catch (Exception ex)
                            {
                                value = string.Format("Couldn't export message to the export stream. Message index {0}: {1}", m.MessageId, ex.GetExceptionChain());
                            }
                            stream.Write(value);
                            stream.WriteLine();
                            stream.WriteLine();
                            m.ClearMessageObject();
                        }
                        // Shows the percentage of the fixed total: after the first 100 of 250 it
                        // reads 40, and after all 250 it reads 100.
                        this.OperationStatusText = string.Format("Exporting Messages: {0}%", ((decimal)messagesExported / totalMessages * 100m).ToString("0"));
                    }
                }
                this.OperationStatusText = string.Empty;

                if (_cancelOperation)
                    _cancelOperation = false;

                // Result handling moves to the UI thread. If nothing was exported, only an
                // information box appears. Otherwise the external viewer is launched when
                // requested, and a plain file export shows nothing further.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (messagesExported == 0)
                    {
                        MessageBox.Show("No messages were returned by the active query.", "Message Export", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (launchHl7Spy)
                    {
                        string programX86 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                                                         @"VelreVan Software\HL7Spy\HL7Spy.exe");
                        string programX86b = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                            @"HL7Spy 2.0\HL7Spy.exe");
                        if (File.Exists(programX86b))
                            Process.Start(programX86b, path + " -e");
                        else if (File.Exists(programX86))
                            Process.Start(programX86, path + " -e");
                        else if (MessageBox.Show(
                            "HL7Spy not found on this machine. Would you like to view the HL7Spy homepage?",
                            "Launch HL7Spy", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process.Start("http://www.hl7spy.com");
                        }
                    }
                }));
            });
            task.ContinueWith(OnExportCompleted);
            task.Start();
        }

        /// <summary>
        /// Continuation of the export task, run whether the task succeeded or threw. Errors are
        /// shown through the dispatcher, and _processingQuery is cleared here, because the task
        /// body never clears it.
        /// </summary>
        private void OnExportCompleted(Task task)
        {
            if (task.Exception != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.OK, "Operation Failed: {0}", task.Exception.GetExceptionChain());
                }), new object[0]);
            }
            _processingQuery = false;
        }

        #endregion

        /// <summary>
        /// Builds the message query request from the current query parameters
        /// </summary>
        /// <returns></returns>
        public MessageQueryRequest GetQueryParameters()
        {
            // Builds a new request from the filter properties on each call, so a caller may change
            // it without affecting later queries. Blank filters are left unset. QueryOptions
            // starts as metadata only, and callers add Count, PagingId or DiffInfo as they need.
            var request = new MessageQueryRequest();
            request.DeviceKey = _deviceUIParams.DeviceKey;
            // A page size of zero or less in Config falls back to 100 rows.
            request.Count = Config.QueuePageSize <= 0 ? 100 : Config.QueuePageSize;
            request.SortOrder = IsSortedDescending ? SortOrder.Descending : SortOrder.Ascending;
            request.QueryOptions = QueryOptions.Meta;

            int dbKey;
            // The DB key filter must parse as an int and becomes MessageId. Text that does not
            // parse, such as "abc", is dropped silently and the query runs without it. The
            // correlation filter below behaves the same way with Guid.TryParse.
            if (!string.IsNullOrWhiteSpace(QueryParameterDBKey) && int.TryParse(QueryParameterDBKey, out dbKey))
                request.MessageId = dbKey;

            Guid corrId;
            if (!string.IsNullOrWhiteSpace(QueryParameterCorrId) && Guid.TryParse(QueryParameterCorrId, out corrId))
                request.CorrelationKey = corrId;

            // The message identifier is passed untrimmed, unlike the type, patient, account and
            // exam filters.
            if (!string.IsNullOrWhiteSpace(QueryParameterMessageId))
                request.MessageIdentifier = QueryParameterMessageId;

            if (!string.IsNullOrWhiteSpace(QueryParameterMessageType))
                request.MessageType = QueryParameterMessageType.Trim();

            if (!string.IsNullOrWhiteSpace(QueryParameterPatientId))
                request.PatientId = QueryParameterPatientId.Trim();

            if (!string.IsNullOrWhiteSpace(QueryParameterAccountNumber))
                request.AccountNumber = QueryParameterAccountNumber.Trim();

            if (!string.IsNullOrWhiteSpace(QueryParameterExamId))
                request.ExamId = QueryParameterExamId.Trim();

            // One text box serves two modes: keyword search sets Keywords, and otherwise the same
            // text goes to FreeText.
            if (!string.IsNullOrWhiteSpace(QueryParameterKeywords))
            {
                if (QueryParameterIsKeywordSearch)
                    request.Keywords = QueryParameterKeywords.Trim();
                else
                    request.FreeText = QueryParameterKeywords.Trim();
            }

            // QueueType.All is sent as no queue-type filter.
            if (QueryParameterQueueType == QueueType.All)
                request.QueueType = null;
            else
                request.QueueType = QueryParameterQueueType;

            // Relative ranges start at local midnight, converted to UTC, and have no end. Today
            // starts at midnight today, Yesterday one day earlier, Week six days back and Month
            // twenty-nine days back, so Week covers seven calendar days including today and Month
            // covers thirty. Only CustomDates sets an end, and All sets no start.
            switch (QueryParameterDateRange)
            {
                case DateRangesWithCustomAndAll.All:
                    request.StartRange = null;
                    break;
                case DateRangesWithCustomAndAll.Today:
                    request.StartRange = DateTime.Now.Date.ToUniversalTime();
                    break;
                case DateRangesWithCustomAndAll.Yesterday:
                    request.StartRange = DateTime.Now.Date.AddDays(-1).ToUniversalTime();
                    break;
                case DateRangesWithCustomAndAll.Week:
                    request.StartRange = DateTime.Now.Date.AddDays(-6).ToUniversalTime();
                    break;
                case DateRangesWithCustomAndAll.Month:
                    request.StartRange = DateTime.Now.Date.AddDays(-29).ToUniversalTime();
                    break;
                case DateRangesWithCustomAndAll.CustomDates:
                    request.StartRange = CustomStartDate.ToUniversalTime();
                    request.EndRange = CustomEndDate.ToUniversalTime();
                    break;
            }

            return request;
        }

        #region Query Properties

        /// <summary>
        /// Toggles the visibility of the DateTime picker/selector if the date range is custom (sets back to collapsed if not)
        /// </summary>
        public Visibility CustomDatePickerVisibility
        {
            get { return _customDatePickerVisibility; }
            set
            {
                if (_customDatePickerVisibility != value)
                {
                    _customDatePickerVisibility = value;
                    RaisePropertyChanged("CustomDatePickerVisibility");
                }
            }
        }

        public DateTime CustomStartDate
        {
            get { return _customStartDate; }
            set
            {
                if (_customStartDate != value)
                {
                    _customStartDate = value;
                    RaisePropertyChanged("CustomStartDate");
                }
            }
        }

        public DateTime CustomEndDate
        {
            get { return _customEndDate; }
            set
            {
                if (_customEndDate != value)
                {
                    _customEndDate = value;
                    RaisePropertyChanged("CustomEndDate");
                }
            }
        }

        /// <summary>
        /// Used to control the parameter query range on the client side
        /// </summary>
        public DateRangesWithCustomAndAll QueryParameterDateRange
        {
            // Choosing CustomDates only shows the date pickers and does not query, leaving the
            // user to set the dates and run the query. Any other value hides the pickers and
            // queries at once from page 0.
            get { return _queryParameterDateRange; }
            set
            {
                var old = _queryParameterDateRange;
                if (old == value) return;

                _queryParameterDateRange = value;

                RaisePropertyChanged("QueryParameterDateRange");
                if (_queryParameterDateRange == DateRangesWithCustomAndAll.CustomDates)
                {
                    CustomDatePickerVisibility = Visibility.Visible;
                    return;
                }

                CustomDatePickerVisibility = Visibility.Collapsed;

                QueryForMessagesAsync(true, false);
            }
        }
        /// <summary>
        /// Used to control the query type on the client side
        /// </summary>
        public QueueType QueryParameterQueueType
        {
            get { return _queryParameterQueueType; }
            // Every change of queue type re-runs the query from page 0; NewFilteredQuery sets the
            // field directly so that this does not happen.
            set
            {
                var old = _queryParameterQueueType;
                if (old == value) return;

                _queryParameterQueueType = value;

                RaisePropertyChanged("QueryParameterQueueType");
                QueryForMessagesAsync(true, false);
            }
        }
        /// <summary>
        /// Used to control the keyword search on the client side
        /// </summary>
        public bool QueryParameterIsKeywordSearch
        {
            get { return _queryParameterIsKeywordSearch; }
            set
            {
                if (_queryParameterIsKeywordSearch != value)
                {
                    _queryParameterIsKeywordSearch = value;
                    RaisePropertyChanged("QueryParameterIsKeywordSearch");
                }
            }
        }
        /// <summary>
        /// Used to control the keyword search parameters on the client side
        /// </summary>
        public string QueryParameterKeywords
        {
            get { return _queryParameterKeywords; }
            set
            {
                if (_queryParameterKeywords != value)
                {
                    _queryParameterKeywords = value;
                    RaisePropertyChanged("QueryParameterKeywords");
                }
            }
        }
        /// <summary>
        /// Used to control the exam id search parameters on the client side
        /// </summary>
        public string QueryParameterExamId
        {
            get { return _queryParameterExamId; }
            set
            {
                if (_queryParameterExamId != value)
                {
                    _queryParameterExamId = value;
                    RaisePropertyChanged("QueryParameterExamId");
                }
            }
        }
        /// <summary>
        /// Used to control the patient id search parameters on the client side
        /// </summary>
        public string QueryParameterPatientId
        {
            get { return _queryParameterPatientId; }
            set
            {
                if (_queryParameterPatientId != value)
                {
                    _queryParameterPatientId = value;
                    RaisePropertyChanged("QueryParameterPatientId");
                }
            }
        }
        /// <summary>
        /// Used to control the account number search parameters on the client side
        /// </summary>
        public string QueryParameterAccountNumber
        {
            get { return _queryParameterAccountNumber; }
            set
            {
                if (_queryParameterAccountNumber != value)
                {
                    _queryParameterAccountNumber = value;
                    RaisePropertyChanged("QueryParameterAccountNumber");
                }
            }
        }
        /// <summary>
        /// Used to control the message type search parameters on the client side
        /// </summary>
        public string QueryParameterMessageType
        {
            get { return _queryParameterMessageType; }
            set
            {
                if (_queryParameterMessageType != value)
                {
                    _queryParameterMessageType = value;
                    RaisePropertyChanged("QueryParameterMessageType");
                }
            }
        }
        /// <summary>
        /// Used to control the message id search parameters on the client side
        /// </summary>
        public string QueryParameterMessageId
        {
            get { return _queryParameterMessageId; }
            set
            {
                if (_queryParameterMessageId != value)
                {
                    _queryParameterMessageId = value;
                    RaisePropertyChanged("QueryParameterMessageId");
                }
            }
        }
        /// <summary>
        /// Used to control the correlation id search parameters on the client side
        /// </summary>
        public string QueryParameterCorrId
        {
            get { return _queryParameterCorrId; }
            set
            {
                if (_queryParameterCorrId != value)
                {
                    _queryParameterCorrId = value;
                    RaisePropertyChanged("QueryParameterCorrId");
                }
            }
        }
        /// <summary>
        /// Used to control the db key id search parameters on the client side
        /// </summary>
        public string QueryParameterDBKey
        {
            get { return _queryParameterDBKey; }
            set
            {
                if (_queryParameterDBKey != value)
                {
                    _queryParameterDBKey = value;
                    RaisePropertyChanged("QueryParameterDBKey");
                }
            }
        }
        /// <summary>
        /// Controls whether the total number of matches is retrieved with the query
        /// </summary>
        public bool QueryIncludeCount
        {
            get { return _queryIncludeCount; }
            set
            {
                // Turning the count on fetches the total for the current page at once. Turning it
                // off sets the totals in every cached page to zero. While it stays on, later
                // queries add QueryOptions.Count.
                if (_queryIncludeCount == value) return;

                _queryIncludeCount = value;
                RaisePropertyChanged("QueryIncludeCount");
                if (value)
                    CreateTotalMatchesAsync();
                else
                    CleanUpTotalMatchesAsync();
            }
        }
        #endregion

        /// <summary>
        /// This is used to load the default collection of messages upon first instantiation
        /// </summary>
        public void LoadDefaultMessages()
        {
            // _queryQueue stays null until a query has returned a result, so this runs the first
            // query only once per view model. After a failed first query, it would run again on
            // the next call.
            if (_queryQueue == null)
                QueryForMessagesAsync(true, false);
        }

        #endregion

        #region Methods
        /// <summary>
        /// This is used to query for messages using the IProxyHost.QueryMessages method
        /// </summary>
        /// <param name="isNewQuery">Indicates if the current search is a new query or a page change</param>
        /// <param name="isForwardPage">Indicates if the current search page is forward or backward (if a new query it is meaningless)</param>
        /// <param name="messageQueryRequestInfo">Indicates the query parameters to use</param>
        /// <returns></returns>
        public async Task QueryForMessagesAsync(bool isNewQuery, bool isForwardPage, MessageQueryRequest messageQueryRequestInfo = null)
        {
            // Import channels and missing channel parameters skip querying entirely. Otherwise the
            // banner says Querying, and when no query is in progress, the requested page is served
            // from _queryQueue or the server, refreshing Messages, PagingText and the selection. A
            // call made while another is running changes only the banner.
            if (!(this.DeviceUIParams == null ||
                this.DeviceUIParams.OwnerChannel == null ||
                this.DeviceUIParams.OwnerChannel.IsImport))
            {
                var queryRequest = messageQueryRequestInfo ?? GetQueryParameters();
                NotifyText = "Querying";
                NotifyVisibility = Visibility.Visible;

                if (!IsQuerying)
                {
                    IsQuerying = true;

                    // Waits while the owner channel is saving, for at most 10 checks 500 ms apart
                    // (about 5 seconds), then proceeds even if saving continues.
                    for (var x = 0; x < 10 && this.DeviceUIParams.OwnerChannel.IsSaving; x++)
                        await Task.Delay(500);

                    try
                    {
                        // Clearing the selection and the viewers first detaches the old message's
                        // handler and blanks the panes while results load. Null viewers keep their
                        // controls, as the viewer setters define.
                        this.SelectedMessage = null;
                        this.InboundMessageViewer = null;
                        this.OutboundMessageViewer = null;
                        this.ProcessingHistoryEvents = null;

                        QueryInfoHolder queryForNew = null;
                        if (isNewQuery)
                        {
                            // A new query drops every cached page and returns to page 0; with no
                            // cache yet, there is nothing to reset.
                            if (_queryQueue != null)
                            {
                                _queryQueue.Clear();
                                _currentQueryPage = 0;
                            }
                        }
                        else
                        {
                            // Paging starts from the holder of the current page. If the current
                            // page was never stored, queryForNew stays null and the server is
                            // asked for the page at the current number.
                            if ((queryForNew = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage)) != null)
                            {
                                if (isForwardPage)
                                {
                                    // Moving forward advances only when the current page was full,
                                    // meaning it returned as many messages as the request's Count.
                                    // With a page size of 100, a full page moves to the next
                                    // number and uses that page's cached holder if one exists. A
                                    // page of 40 is the last one, so the current page is fetched
                                    // again.
                                    if (queryForNew.queryResponse.Messages.Count == queryForNew.queryRequest.Count)
                                    {
                                        _currentQueryPage++;
                                        queryForNew = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage);
                                    }
                                    else
                                    {
                                        queryForNew = null; //we're at the last page and want another one forward
                                    }
                                }
                                else
                                {
                                    // Moving back from page 2 shows cached page 1. From page 0 the
                                    // number would go negative, so it is held at 0 and page 0 is
                                    // fetched again.
                                    _currentQueryPage--;

                                    if (_currentQueryPage < 0)
                                    {
                                        queryForNew = null;
                                        _currentQueryPage = 0;
                                    }
                                    else
                                    {
                                        queryForNew = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage);
                                    }
                                }
                            }
                        }

                        if (queryForNew != null)
                        {
                            // A cached page normally replaces the list. In aggregate mode its
                            // messages are appended in place to the existing list object, so the
                            // Messages setter does not run.
                            if (!IsAggregating)
                                this.Messages = queryForNew.queryResponse.Messages.Cast<ISerializableMessage>().ToList();
                            else
                                this.Messages.AddRange(queryForNew.queryResponse.Messages.Cast<ISerializableMessage>());

                            PagingText = queryForNew.ToString();
                            if (this.Messages.Count > 0)
                                NotifyVisibility = System.Windows.Visibility.Collapsed;
                            else
                            {
                                this.NotifyText = "No Results";
                                this.NotifyVisibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // Server fetch: the request object is changed in place, and this same
                            // object is later stored in the page holder.
                            MessageQueryRequest request = queryRequest;
                            if (this.QueryIncludeCount)
                                request.QueryOptions |= QueryOptions.Count;

                            // The paging id and paging time come from the response of the page
                            // before the current one, so the server continues after that page. A
                            // new query clears PagingId, so results start from the beginning.
                            if (!isNewQuery)
                            {
                                var prevValue = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage - 1);
                                if (prevValue != null)
                                {
                                    request.PagingId = prevValue.queryResponse.PagingId;
                                    request.PagingDateTime = prevValue.queryResponse.PagingDateTime;
                                }
                            }
                            else
                            {
                                request.PagingId = null;
                            }

                            if (this._proxyHost == null)
                                throw new Exception("Unable to locate the IProxyHost provider.");

                            var results = await this._proxyHost.QueryMessagesAsync(this.DeviceUIParams, request);
                            if (_queryQueue != null)
                            {
                                // When the server reports a total, every cached page takes it. A
                                // zero total leaves earlier totals alone.
                                if (results.TotalMatches > 0)
                                    _queryQueue.ForEach(e => { e.queryResponse.TotalMatches = results.TotalMatches; });

                                if (request.PagingId.HasValue)
                                {
                                    var qq = request.PagingId;
                                    // A paged request that returns nothing means the page before
                                    // was the last. The page number is stepped back by one, and
                                    // the request's paging id is rewound to that of the page two
                                    // back. The holder stored next therefore replaces that earlier
                                    // page under its own number, carrying this empty response.
                                    if (qq.GetValueOrDefault() > 0 && qq.HasValue && results.Messages.Count == 0)
                                    {
                                        var rewindHolder = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage - 2);
                                        request.PagingId = rewindHolder != null ? rewindHolder.queryResponse.PagingId : (long?)null;
                                        _currentQueryPage--;
                                    }
                                }
                            }

                            if (results != null)
                            {
                                // Stores the response under the current page number, replacing any
                                // holder already there, so each page number has at most one
                                // holder.
                                var queryHolder = new QueryInfoHolder { queryRequest = request, queryResponse = results, queryPage = _currentQueryPage };

                                QueryInfoHolder holder1 = null;
                                if (_queryQueue != null)
                                    holder1 = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage);
                                else
                                    _queryQueue = new List<QueryInfoHolder>();

                                if (holder1 != null)
                                    _queryQueue.Remove(holder1);

                                _queryQueue.Add(queryHolder);

                                // A new list is built each time, so the Messages setter sees a
                                // different reference and raises the change. In aggregate mode the
                                // existing messages are copied in first, so results accumulate
                                // across pages.
                                var msgs = new List<ISerializableMessage>();
                                if (this.IsAggregating)
                                    msgs.AddRange(this.Messages);

                                msgs.AddRange(results.Messages);
                                this.Messages = msgs;

                                PagingText = queryHolder.ToString();
                            }
                        }

                        // Selects the first row, so the viewers and history fill without a click.
                        if (this.Messages != null && this.Messages.Count > 0)
                            SelectedMessage = Messages[0];

                        this.IsQuerying = false;
                    }
                    catch (Exception ex)
                    {
                        this.IsQuerying = false;
                        // The error is logged and shown via Dispatch, which also empties Messages
                        // and sets the banner to Query Failed. IsQuerying is reset first, so later
                        // queries are not blocked.
                        Action action1 = delegate
                        {
                            var msg = "Message query failed with the following exception:\n\n" +
                                      ex.GetExceptionChain();
                            DeviceUIParams.Logger.Write(EventSeverity.Error, 5080, msg);
                            DisplayErrorDialog(msg);
                            this.Messages = null;
                            NotifyText = "Query Failed";
                        };

                        this.Dispatch(action1);
                    }
                }
            }
        }

        /// <summary>
        /// This method queries the total matches value for the current query
        /// </summary>
        private void CreateTotalMatchesAsync()
        {
            // Runs synchronously on the caller's thread. It re-sends the current page's stored
            // request with QueryOptions replaced by Count alone, copies the returned total into
            // every cached page and refreshes PagingText; the stored request keeps that option
            // afterwards. Nothing happens when the current page has no holder, and errors go to
            // DisplayErrorDialog.
            try
            {
                var qParams = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage);
                if (qParams == null)
                    return;

                qParams.queryRequest.QueryOptions = QueryOptions.Count;
                var temp = _proxyHost.QueryMessages(this.DeviceUIParams, qParams.queryRequest);

                foreach (var item in _queryQueue)
                    item.queryResponse.TotalMatches = temp.TotalMatches;

                qParams.queryResponse.TotalMatches = temp.TotalMatches;

                this.PagingText = qParams.ToString();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private void CleanUpTotalMatchesAsync()
        {
            // Sets TotalMatches to zero in every cached page and refreshes PagingText from the
            // current page. When the current page has no holder, nothing changes.
            QueryInfoHolder queryItem = _queryQueue.FirstOrDefault(e => e.queryPage == _currentQueryPage);
            if (queryItem == null)
                return;

            _queryQueue.ForEach(e => { e.queryResponse.TotalMatches = 0; });

            this.PagingText = queryItem.ToString();
        }

        private void UpdateProcessingHistory()
        {
            // Prepares the current message for display. It applies the history sort order,
            // downloads details when they are missing, and fills the viewers and history. It then
            // subscribes so that later history selections refresh the viewers; the SelectedMessage
            // setter removes that subscription when the selection moves on.
            Message item = _currentMessage;
            if (item != null)
            {
                item.ProcessingHistorySortAsc = ProcessingHistorySortedAsc;

                UpdatePageMessage(item);
                UpdateProcessingHistory(item);

                // Add message body changed event handler
                ((INotifyPropertyChanged)item).PropertyChanged += OnSelectedMessageProcessingHistoryChanged;

                // The device context receives the message object and a fresh set of attachments,
                // read as text and keyed by attachment name, in place of those of the previous
                // message.
                DeviceUIParams.ClientChannelDeviceContext.SetCustomMessage(item.Object);
                DeviceUIParams.ClientChannelDeviceContext.MessageAttachments.Clear();

                foreach (var name in item.ListAttachements())
                {
                    using (var stream = item.GetAttachment(name))
                    using (var reader = new StreamReader(stream))
                        DeviceUIParams.ClientChannelDeviceContext.MessageAttachments.Add(name, reader.ReadToEnd());
                }
            }
            // The change is raised even when no message is selected, so bindings also see a
            // cleared selection.
            RaisePropertyChanged("SelectedMessage");
        }

        // Refreshes the viewers when the selected processing history item changes
        private void OnSelectedMessageProcessingHistoryChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the selected history matter; other property changes on the message
            // are ignored.
            if (e.PropertyName == "SelectedProcessingHistory")
                UpdateProcessingHistory(_currentMessage.SelectedProcessingHistory);
        }

        /// <summary>
        /// Downloads the message details from the server if the message object is not loaded yet
        /// </summary>
        /// <param name="e"></param>
        private void UpdatePageMessage(Message e)
        {
            // Lazy load: a message whose Object is already set is left alone. Otherwise its detail
            // is fetched by MessageId. On failure the error is logged and shown, and the message
            // keeps only the data it already had.
            if (e == null)
                return;

            var obj = e.Object;
            if (obj != null)
                return;

            Message temp = null;
            try
            {
                if (this._proxyHost == null)
                    throw new Exception("Unable to locate the IProxyHost provider.");

                temp = this._proxyHost.GetMessageDetail(this.DeviceUIParams, e.MessageId);
            }
            catch (Exception ex)
            {
                var msg1 = "Processing history query failed with the following exception:\n\n" + ex.GetExceptionChain();
                this.DeviceUIParams.Logger.Write(EventSeverity.Error, 5080, msg1);
                MessageDialog.Show(msg1, "Query Failed");
            }

            // Update the values of the original message object
            if (temp != null)
            {
                e.MessageData = temp.MessageData;
                e.StorageFormat = temp.StorageFormat;

                // Histories are copied as new objects carrying only the size, storage formats and
                // data bytes. They are numbered with GroupId 0, 1, 2 and so on in the order the
                // server returned them, and appended to the message's existing
                // ProcessingHistories.
                var grp = 0;
                foreach (var ph in temp.ProcessingHistories)
                {
                    var newHx = new ProcessingHistory();
                    newHx.MessageSize = ph.MessageSize;
                    newHx.DataStorageFormat = ph.DataStorageFormat;
                    newHx.StorageFormat = ph.StorageFormat;
                    newHx.MessageDataBytes = ph.MessageDataBytes;
                    newHx.GroupId = grp;
                    e.ProcessingHistories.Add(newHx);
                    grp++;
                }
                // HasProcessingHistory follows the server's history count, and RefreshDataBindings
                // updates the bindings for the newly filled fields.
                e.HasProcessingHistory = temp.ProcessingHistories.Count > 0;

                e.AttachmentDataBytes = temp.AttachmentDataBytes;
                e.RefreshDataBindings();
            }
        }

        /// <summary>
        /// This is called to update the viewers and processing history of the currently selected message
        /// </summary>
        /// <param name="e"></param>
        private void UpdateProcessingHistory(Message e)
        {
            // Shows one message. The inbound viewer gets its object, the outbound viewer gets the
            // latest history entry with an outbound message, and the events of all its histories
            // are grouped into one list. Without history, the outbound pane mirrors the inbound.
            if (e == null)
                return;

            // Release large deserialized messages that are no longer selected
            foreach (Message other in Messages.Cast<Message>().Where(m => !Equals(m, e) && m.IsDeserialized && m.MessageDataBytes != null && m.MessageDataBytes.Length > 85000))
            {
                // The size test uses the raw MessageDataBytes length: only messages other than e
                // that are deserialized and larger than 85000 bytes are cleared, and their history
                // lists are emptied as well.
                other.ClearMessageObject();
                other.ProcessingHistory.Clear();
            }

            try
            {
                if (e.Object != null)
                {
                    SelectedMessageObject = e.Object;
                    string typeName = "empty";
                    if (e.Object != null)
                    {
                        // A message stored as plain text has no useful type name, so the title
                        // uses the plugin class name from its MessageData; other objects show
                        // their type name.
                        if (e.Object is string)
                            typeName = e.MessageData.PluginClassName;
                        else
                            typeName = e.Object.GetType().Name;
                    }
                    InboundMessageTitle = string.Format("Inbound Message [{0}]", typeName);
                }
            }
            catch (Exception ex)
            {
                // A failure reading Object is not allowed to abort the selection; the exception
                // itself is passed to the viewer factory as the content.
                SelectedMessageObject = ex;
            }

            if (e.ProcessingHistory.Count > 0)
            {
                // The outbound content is the last entry, in list order, whose OutboundMessage is
                // set. With no such entry, the inbound object is used on both sides. An error
                // reading either object becomes the content instead.
                var results = e.ProcessingHistory.LastOrDefault(e1 => e1.OutboundMessage != null);
                object lastObj;
                try
                {
                    if (results != null)
                        lastObj = results.OutboundObject;
                    else
                        lastObj = e.Object;
                }
                catch (Exception ex)
                {
                    lastObj = ex;
                }

                SelectedOutboundMessageObject = lastObj;
                string secondInitial = lastObj == null ? "<Empty>" : lastObj.GetType().Name;

                // When both panes are HL7 viewers, PairViewers links them and reports the titles
                // through UpdateHL7Titles. Otherwise only the outbound title is set, from the
                // outbound object's type name.
                if (this.InboundMessageViewer is HL7MessageViewer && this.OutboundMessageViewer is HL7MessageViewer)
                {
                    HL7MessageViewer.PairViewers((HL7MessageViewer)this.InboundMessageViewer, (HL7MessageViewer)this.OutboundMessageViewer, new Action<string, string>(this.UpdateHL7Titles));
                }
                else
                {
                    this.OutboundMessageTitle = "Outbound Message [" + secondInitial + "]";
                }

                var evs = new ProcessingEventCollection();
                // Events of all histories are merged into one collection, each tagged with its run
                // number and device name. The number rises only after a history that had events:
                // histories with 2, 0 and 3 events put the first two events in group 1 and the
                // last three in group 2.
                int group = 1;
                foreach (var ph in e.ProcessingHistory)
                {
                    foreach (var ev in ph.Events)
                    {
                        // Device names come from Devices, which GetServerChannels fills. Events
                        // from a device not found there are labelled Unknown.
                        var device = Devices.FirstOrDefault(e2 => e2.DeviceKey == ph.DeviceKey);
                        ev.DeviceName = device != null ? device.DeviceDisplayName : "Unknown";
                        ev.Grouping = group;
                    }

                    if (ph.Events.Count > 0)
                    {
                        evs.AddRange(ph.Events);
                        group++;
                    }
                }

                this.ProcessingHistoryEvents = evs;
                return;
            }

            // Without history, the title states whether change tracking is off in Config, the
            // outbound pane gets the inbound viewer's message, and the events list is emptied.
            OutboundMessageTitle = Config.TrackMessageChanges ? "Outbound Message [Unchanged]" : "Outbound Message [Unchanged, Message change storage off]";
            SelectedOutboundMessageObject = ((IMessageViewer)InboundMessageViewer).Message;
            ProcessingHistoryEvents = new ProcessingEventCollection();
        }

        /// <summary>
        /// Returns what the export writes when the outbound option is chosen. That is the outbound
        /// object of the latest history entry by DateTime that has one; otherwise it is the
        /// message's own object.
        /// </summary>
        private object GetLastMessageObject(Message e)
        {
            if (e.ProcessingHistory.Count > 0)
            {
                // The export takes the chronologically latest history entry that has an outbound
                // message, like the viewer code.
                var lastHx = e.ProcessingHistory.Where(e1 => e1.OutboundMessage != null).OrderBy(e1 => e1.DateTime).LastOrDefault();

                try
                {
                    if (lastHx != null)
                        return lastHx.OutboundObject;

                    return e.Object;
                }
                catch (Exception ex)
                {
                    // A failure reading either object is returned as the exception instead of
                    // thrown. The caller then serializes it like any other object and writes its
                    // error line if that fails.
                    return ex;
                }
            }

            return e.Object;
        }

        /// <summary>
        /// This is called to update the UI when an HL7 message pair is created
        /// </summary>
        /// <param name="initial"></param>
        /// <param name="secondary"></param>
        private void UpdateHL7Titles(string initial, string secondary)
        {
            // Callback handed to HL7MessageViewer.PairViewers, which supplies both titles.
            InboundMessageTitle = initial;
            OutboundMessageTitle = secondary;
        }

        /// <summary>
        /// Shows one processing-history entry picked by the user. Its events replace the list, the
        /// inbound pane shows what entered that step, and the outbound pane shows what left it.
        /// When the step produced nothing, the inbound content is shown again as Unchanged.
        /// </summary>
        private void UpdateProcessingHistory(DeviceHistory e)
        {
            if (e == null)
                return;

            this.ProcessingHistoryEvents = e.Events;

            // Inbound objects are computed once per message, on the first selection of an entry
            // that has none.
            if (_currentMessage.SelectedProcessingHistory.InboundMessage == null)
            {
                // Reset the inbound message objects
                object outbound = null;
                var index = 0;

                // Walks the histories in DateTime order. Within one Grouping, each entry's inbound
                // is the previous outbound of that run, or the original object. For a run h1, h2,
                // h3 where only h1 has an outbound X, h1 gets the original object and h2 and h3
                // get X. A new Grouping starts again from the original object.
                foreach (var history in _currentMessage.ProcessingHistory.OrderBy(e1 => e1.DateTime))
                {
                    if (history.Grouping != index)
                    {
                        outbound = null;
                        index = history.Grouping;
                    }

                    history.InboundMessage = outbound ?? _currentMessage.Object;
                    outbound = history.OutboundMessage == null ? outbound : history.OutboundObject;
                }
            }

            object inboundMessage;
            try
            {
                // Falls back to the message object when the entry still has no inbound. A read
                // error becomes the content, as in the message-level overload.
                inboundMessage = _currentMessage.SelectedProcessingHistory.InboundMessage ?? _currentMessage.Object;
            }
            catch (Exception ex)
            {
                inboundMessage = ex;
            }

            SelectedMessageObject = inboundMessage;
            InboundMessageTitle = string.Format("Inbound Message [{0}]", inboundMessage.GetType().Name);

            // Update the outbound viewer content
            if (e.OutboundMessage != null)
            {
                // The outbound pane shows the step's output only when the outbound record holds an
                // object. An empty record, or no record at all, shows the inbound content marked
                // Unchanged.
                var message = e.OutboundMessage.Object;
                if (message != null)
                {
                    object secondInitial = e.OutboundObject;
                    SelectedOutboundMessageObject = secondInitial;

                    if (InboundMessageViewer is HL7MessageViewer &&
                        OutboundMessageViewer is HL7MessageViewer)
                    {
                        HL7MessageViewer.PairViewers((HL7MessageViewer)InboundMessageViewer,
                                                     (HL7MessageViewer)OutboundMessageViewer,
                                                     UpdateHL7Titles);
                    }
                    else
                    {
                        OutboundMessageTitle = string.Format("Outbound Message [{0}]", secondInitial.GetType().Name);
                    }
                }
                else
                {
                    SelectedOutboundMessageObject = ((IMessageViewer)InboundMessageViewer).Message;
                    OutboundMessageTitle = "Outbound Message [Unchanged]";
                }
            }
            else
            {
                SelectedOutboundMessageObject = ((IMessageViewer)InboundMessageViewer).Message;
                OutboundMessageTitle = "Outbound Message [Unchanged]";
            }
        }

        /// <summary>
        /// Reprocesses message with the specified identifiers
        /// </summary>
        public void ReprocessMessages(IList messages)
        {
            // Moves each listed message, by MessageId, to the Error status through the proxy host,
            // the same status EditAndReprocessSelected gives its edited message. It then starts a
            // new query from page 0 without awaiting it.
            var ids = messages.Cast<Message>().Select(e => e.MessageId).ToList();
            try
            {
                if (_proxyHost == null)
                    throw new Exception("Unable to locate the IProxyHost provider.");

                _proxyHost.ChangeMessageStatus(DeviceUIParams, ids, QueueType.Error);
                QueryForMessagesAsync(true, false);
            }
            catch (Exception ex)
            {
                string msg = "Failed to re-queue message with exception:\n\n" + ex.GetExceptionChain();
                DeviceUIParams.Logger.Write(EventSeverity.Error, 5103, msg);
                MessageDialog.Show(msg, "Re-query Failed");
            }
        }

        /// <summary>
        /// This reprocesses all messages that match the current query parameters in the specified queue type
        /// </summary>
        /// <param name="status"></param>
        public void ReprocessAllMessages(QueueType status)
        {
            // Bulk form: sends the queue type and date range of the current filters to
            // BulkChangeMessageStatus, with Error as the target status. Other filters, such as
            // keywords or ids, are not sent. A selected message overrides the queue type, and the
            // null type that the All filter produces is sent as QueueType.All.
            try
            {
                if (_proxyHost == null)
                    throw new Exception("Unable to locate the IProxyHost provider.");

                var queryParams = GetQueryParameters();
                var message = SelectedMessage as Message;
                if (message != null)
                    queryParams.QueueType = message.QueueType;

                _proxyHost.BulkChangeMessageStatus(DeviceUIParams, queryParams.QueueType ?? QueueType.All,
                    queryParams.StartRange, queryParams.EndRange, QueueType.Error);
                QueryForMessagesAsync(true, false);
            }
            catch (Exception ex)
            {
                string msg = "Failed to re-queue message with exception:\n\n" + ex.GetExceptionChain();
                DeviceUIParams.Logger.Write(EventSeverity.Error, 5104, msg);
                MessageDialog.Show(msg, "Re-query Failed");
            }
        }

        /// <summary>
        /// Shows two selected HL7 messages side by side for comparison
        /// </summary>
        private void CompareSelectedMessages()
        {
            // When exactly two rows are selected and both hold HL7Message objects, this loads them
            // and shows them side by side: the first in the inbound pane and the second in the
            // outbound pane, each compared with the other. Any other selection leaves the panes
            // alone.
            try
            {
                var inboundViewer = InboundMessageViewer as HL7MessageViewer;
                var outboundViewer = OutboundMessageViewer as HL7MessageViewer;

                if (SelectedMessages == null || SelectedMessages.Count != 2)
                    return;

                var first = (Message)SelectedMessages[0];
                var second = (Message)SelectedMessages[1];

                // Details are loaded first because rows that were never displayed may not have
                // their object yet.
                if (first != null)
                    UpdatePageMessage(first);

                if (second != null)
                    UpdatePageMessage(second);

                if (first == null || second == null || first.Object == null || second.Object == null)
                    return;

                var firstHL7 = first.Object as HL7Message;
                var secondHL7 = second.Object as HL7Message;
                if (firstHL7 == null || secondHL7 == null)
                    return;

                // A pane that does not hold an HL7 viewer gets a new one through the setter, which
                // disposes whatever was there. An existing HL7 viewer is reused with its Message
                // replaced.
                if (inboundViewer == null)
                {
                    inboundViewer = new HL7MessageViewer(firstHL7);
                    InboundMessageViewer = inboundViewer;
                }
                else
                    inboundViewer.Message = firstHL7;

                if (outboundViewer == null)
                {
                    outboundViewer = new HL7MessageViewer(secondHL7);
                    OutboundMessageViewer = outboundViewer;
                }
                else
                    outboundViewer.Message = secondHL7;

                outboundViewer.SynchronizeSelectionWith = inboundViewer;
                inboundViewer.SynchronizeSelectionWith = outboundViewer;
                outboundViewer.CompareTo = firstHL7;
                inboundViewer.CompareTo = secondHL7;

                InboundMessageTitle = string.Format("Comparing with message id {0} -->", first.MessageId);
                OutboundMessageTitle = string.Format("<-- Comparing with message id {0}", second.MessageId);
            }
            catch (Exception ex)
            {
                var msg = string.Format("Unexpected exception: {0}", ex);
                DeviceUIParams.Logger.Write(EventSeverity.Error, 5205, msg);
                MessageDialog.Show(msg, "Unexpected Exception");
            }
        }

        #endregion

        #region Attachment and History Properties and Methods

        /// <summary>
        /// Refreshes the attachment names for the current message. With no message, or when the
        /// message returns no list, the names become null.
        /// </summary>
        private void UpdateAttachmentsCollection()
        {
            if (_currentMessage == null)
            {
                MessageAttachmentNames = null;
                return;
            }

            var names = _currentMessage.ListAttachements();
            MessageAttachmentNames = names != null ? names.ToList() : null;
        }

        /// <summary>
        /// This iterates the collection of message attachment names from the device-data object in the 
        /// selected message so they can be displayed in the list box.
        /// </summary>
        public List<string> MessageAttachmentNames
        {
            get { return _messageAttachmentNames; }
            set
            {
                var old = _messageAttachmentNames;
                if (ReferenceEquals(old, value)) return;

                _messageAttachmentNames = value;
                RaisePropertyChanged("MessageAttachmentNames");
                // The field is cleared without a notification, so the assignment below always
                // counts as a change, even when the new message has an attachment of the same
                // name. The viewer therefore loads the new message's attachment.
                _selectedMessageAttachment = null;

                // Reselects the remembered slot: with index 2 stored, a message with 4 attachments
                // selects its third, and a message with 2 selects its first. An empty or null list
                // selects nothing.
                if (_messageAttachmentNames != null && _messageAttachmentNames.Count > 0)
                    SelectedMessageAttachment = (_messageAttachmentNames.Count > _selectedMessageAttachmentIndex) ? _messageAttachmentNames[_selectedMessageAttachmentIndex] : _messageAttachmentNames[0];
            }
        }

        /// <summary>
        /// Holds the value of the currently selected message attachment
        /// </summary>
        public string SelectedMessageAttachment
        {
            get { return _selectedMessageAttachment; }
            set
            {
                if (_selectedMessageAttachment != value)
                {
                    _selectedMessageAttachment = value;
                    RaisePropertyChanged("SelectedMessageAttachment");

                    // A null or blank name stops after the change notification and leaves the
                    // viewer as it was. A real name stores its index and loads that attachment's
                    // text into a read-only viewer, which the factory may reuse.
                    if (_selectedMessageAttachment != null && !string.IsNullOrWhiteSpace(_selectedMessageAttachment))
                        _selectedMessageAttachmentIndex = MessageAttachmentNames.IndexOf(_selectedMessageAttachment);
                    else
                        return;

                    // Update the viewer
                    using (var attachment = _currentMessage.GetAttachment(_selectedMessageAttachment))
                    {
                        var stream = new StreamReader(attachment);
                        var message = stream.ReadToEnd();
                        AttachmentViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)AttachmentViewer, message);
                        ((IMessageViewer)AttachmentViewer).IsReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the viewer of the selected message attachment
        /// </summary>
        public FrameworkElement AttachmentViewer
        {
            get { return _attachmentViewer; }
            set
            {
                if (!Equals(_attachmentViewer, value))
                {
                    _attachmentViewer = value;

                    RaisePropertyChanged("AttachmentViewer");
                }
            }
        }

        #endregion

        #region Historical Message Count

        public ICommand HistoricalMessageCountCommand
        {
            get { return _historicalMessageCountCommand ?? (_historicalMessageCountCommand = new RelayCommand(OpenQueryHistoryConsole, e => true)); }
        }

        private void OpenQueryHistoryConsole(object e)
        {
            // Opens the server's historical message count dialog for this device via a fresh
            // IProxyHost lookup. Without a registered host, nothing happens.
            var proxyHost = ServiceProvider.GetInstance<IProxyHost>();
            if (proxyHost != null)
                proxyHost.ShowHistoricalMessageCountDialog(_deviceUIParams.DeviceKey);
        }

        #endregion

        #region Aggregate Mode

        /// <summary>
        /// When set, fetched pages are appended to the message list instead of replacing it;
        /// QueryForMessagesAsync applies this on both the cached and the server paths.
        /// </summary>
        public bool IsAggregating
        {
            get { return _isAggregating; }
            set
            {
                if (_isAggregating != value)
                {
                    _isAggregating = value;
                    RaisePropertyChanged("IsAggregating");
                }
            }
        }

        public ICommand ToggleAggregateModeCommand
        {
            get { return _aggregateModeToggleCommand ?? (_aggregateModeToggleCommand = new RelayCommand(e => { IsAggregating = !IsAggregating; }, e => true)); }
        }

        #endregion

        #region SSL Cert Generation

        public ICommand GenerateSslCertificateCommand
        {
            get { return _sslCertGenCommand ?? (_sslCertGenCommand = new RelayCommand(GenerateSslCertificate, e => true)); }
        }

        /// <summary>
        /// Creates a self-signed PFX for this queue and stores it with its password in Config. The
        /// client must run with elevated privileges; otherwise only a notice is shown. The wait
        /// cursor is restored in finally whether generation succeeds or fails.
        /// </summary>
        private void GenerateSslCertificate(object o)
        {
            try
            {
                if (!DeviceUIParams.IsRunningWithElevatedPriviliges)
                {
                    MessageDialog.Show("The client application must be running with elevated priviliges on the same machine as the Alrora service to be able to generate valid certificates.", "Elevated Privileges Required", false);
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                
                // The password is a new random GUID string for each generation, stored in
                // Config.X509Password next to the PFX bytes, so the two stay paired.
                var password = Guid.NewGuid().ToString();
                // The subject contains the device key. Validity starts seven days back and runs
                // twenty years ahead of the current local time.
                var certificateBytes = Certificate.CreateSelfSignCertificatePfx(string.Format("CN=Alrora_Queue_{0}", DeviceUIParams.DeviceKey), DateTime.Now.AddDays(-7), DateTime.Now.AddYears(20), password);
                Config.X509Password = password;
                Config.SslCertificateBytes = certificateBytes;
            }
            catch(Exception ex)
            {
                MessageDialog.Show(string.Format("Certificate generation failed: {0}", ex.Message), "Operation Failed");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #endregion

        #region Copy Processing History

        public ICommand CopyProcessingHistoryCommand
        {
            get { return _copyProcessingHistoryCommand ?? (_copyProcessingHistoryCommand = new RelayCommand(e => { CopyProcessingHistory(); }, e => true)); }
        }

        /// <summary>
        /// Copies each history entry's run number and events as CRLF-ended text: a "Run # n" line,
        /// then for each event a line with the device name and time, followed by the event message.
        /// Without a selected message, the cast or the loop throws and the error dialog appears.
        /// </summary>
        private void CopyProcessingHistory()
        {
            try
            {
                var sb = new StringBuilder();
                foreach (var ph in ((Message)SelectedMessage).ProcessingHistory)
                {
                    sb.AppendFormat("Run # {0}\r\n", ph.Grouping);
                    foreach (var ev in ph.Events)
                    {
                        sb.AppendFormat("{0} @ {1}:\r\n{2}\r\n", ev.DeviceName, ev.DateTime, ev.Message);
                    }
                }
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                base.DisplayErrorDialog(ex);
            }
        }

        #endregion
    }
}
