/*
 * Backs the queue device view in WPF with bindable state for message queries, paging, per-message
 * processing history and the queue's message-retention setting. The constructor starts a
 * background chain that first loads the server's channels and this device's entity, and then calls
 * QueryForMessagesAsync(false, true, null). Retention is read from and written to the IProxyHost
 * resolved at construction. The _isMessageRetentionPropertyChanging flag keeps values loaded from
 * the host from being written straight back. Most setters ignore unchanged values, raise change
 * notifications, and then trigger follow-up work: re-querying, diffing, re-selecting or reloading
 * events.
 */
using Alrora.Core;
using Alrora.Device;
using Alrora.Share;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Alrora.Share.Entity;
using Alrora.Queue.Entity;
using System.Linq;

namespace Alrora.SystemDevice.QueueDevice
{
    using Device = Alrora.Share.Entity.Device;

    /// <summary>
    /// ViewModel class for Queue Device UI Control.
    /// </summary>
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        #region Fields

        /// <summary>
        /// Supplies DeviceUIParams, whose DeviceKey and OwnerChannel are used to pick this device's
        /// channel and entity and to address retention calls on the host.
        /// </summary>
        private readonly IDeviceUIParams _deviceUIParams;
        private readonly QueueDeviceConfiguration _config;
        /// <summary>
        /// Resolved from ServiceProvider in the constructor; every channel and retention call in
        /// this file goes through it.
        /// </summary>
        private readonly IProxyHost _host;
        private List<QueryInfoHolder2> _messageQueriesHistory;
        private int _queryInfoHolderIndex;
        private bool _isDescendingOrder = true;
        private bool _sortedAsc = true;
        /// <summary>
        /// Set while GetMessageRetention assigns properties from the host, so the
        /// MessageRetentionInDays setter does not call SetMessageRetention for values that came
        /// from the host itself.
        /// </summary>
        private bool _isMessageRetentionPropertyChanging = false;
        private SafeObservable<Channel> _channels;
        private SafeObservable<Device> _devices;
        private InOutViewerProvider _inOutViewers;
        private QueueView _queueView;
        private int? _messageRetentionInDays;
        private string _operationStatusText = string.Empty;
        /// <summary>
        /// Stays 0 until GetMessageRetention stores the host's value.
        /// </summary>
        private int _inheritedMessageRetentionInDays = 0;
        private bool _isMessageRetentionDefault;
        private bool _isDeviceEditable = false;
        private Device _deviceEntity;
        private string _pagingText;
        private List<Message> _selectedMessages;
        private List<ISerializableMessage> _messages;
        private ProcessingEventCollection _ProcessingHistoryEvents;
        private string _notifyText;
        private ProcessingEvent _selectedEvent;
        private int _messageIndex;
        private bool _isMessageViewerEnabled = true;

        #region Commands

        private RelayCommand _cancelOperation;
        private RelayCommand _querryMessages;
        private RelayCommand _nextPage;
        private RelayCommand _prevPage;
        private RelayCommand _firstPage;
        private RelayCommand _lastPage;
        private RelayCommand _selectionChanged;
        private RelayCommand _modifyDataControlEntity;
        private RelayCommand _installChannel;
        private RelayCommand _reRouteMessage;
        private RelayCommand _getMessages;

        private RelayCommand _clearOutput;
        private RelayCommand _clearInput;
        private RelayCommand _requeueMessage;

        private string _bindingCode;
        private RelayCommand _copyOutput;
        private RelayCommand _pasteInput;
        private bool _isQuerying;

        private RelayCommand _setDestination;
        private RelayCommand _navigateMessageIndex;
        private RelayCommand _copyAsHl7Class;
        #endregion

        private Visibility _customDateRangeVisibility = Visibility.Collapsed;
        /// <summary>
        /// Both bounds start at DateTime.MinValue, and the selected range starts at Today, so the
        /// custom date range stays collapsed until it is chosen.
        /// </summary>
        private DateTime _startDate = DateTime.MinValue;
        private DateTime _endDate = DateTime.MinValue;
        private DateRangesWithCustomAndAll _selectedDateRange = DateRangesWithCustomAndAll.Today;

        private QueueType _queueSubType;
        private bool _isFilterEnabled = true;
        private string _textFilter;
        private string _logicalOperatorFilter;
        private string _expressionFilter;
        private string _fieldNameFilter;
        private string _valueFilter;
        private string _operationStatusFilter;

        private string _bindingStateFilter;
        private string _inErrorStateFilter;
        private string _outBoundStateFilter;
        private string _removedStateFilter;
        private string _completedStateFilter;

        private bool _stateCriteriaIsOr;

        private List<string> _fieldNameCollection;
        private List<string> _operationStatusCollection;

        private List<string> _bindingCollection;
        private List<string> _inErrorCollection;
        private List<string> _queuedCollection;
        private List<string> _removedCollection;
        private List<string> _completedCollection;
        private List<string> _logicalOperatorsCollection;
        private List<string> _expressionCollection;
        private Message _selectedMessage;
        private RelayCommand _deleteMessage;
        private bool _processType;
        private RelayCommand _possHl7;
        private RelayCommand _possIh7;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public QueueDeviceViewModel2(QueueDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _deviceUIParams = deviceUIParams;
            _config = config;
            // Must be set before the background task starts, because GetServerChannels uses it
            // straight away.
            _host = ServiceProvider.GetInstance<IProxyHost>();

            // The continuation runs once GetServerChannels finishes, and it still runs if that
            // method fails. The chain is not awaited, so the constructor returns before any
            // channels or messages are loaded.
            Task.Run(() => GetServerChannels())
                .ContinueWith(task => Task.Run(() => QueryForMessagesAsync(false, true, null)));
        }

        public void GetServerChannels()
        {
            try
            {
                List<Channel> channels = _host.GetServerChannels(_deviceUIParams);
                // When the host returns null, Channels, Devices and DeviceEntity are all left as
                // they were.
                if (channels == null)
                    return;
                // The whole channel list is added between SuspendEvents and ResumeEvents rather
                // than one item at a time.
                Channels.SuspendEvents();
                Channels.AddRange(channels);
                Channels.ResumeEvents();
                // The owner channel is matched by ChannelKey. When it is not in the list, Channels
                // is still filled but Devices and DeviceEntity stay unset.
                var selectedChannel = channels.FirstOrDefault(channel => channel.ChannelKey == DeviceUIParams.OwnerChannel.ChannelKey);
                if (selectedChannel == null)
                    return;
                Devices.AddRange(selectedChannel.Devices);
                // DeviceEntity becomes null when no device in the owner channel has this
                // DeviceKey.
                DeviceEntity = Devices.FirstOrDefault(device => device.DeviceKey == DeviceUIParams.DeviceKey);
            }
            catch (Exception ex)
            {
                // The error is logged, not shown to the user, so a failed load leaves the lists
                // empty without an error message.
                logger.ErrorFormat(5365, "Error getting server channels. {0}", ex.Message);
            }
        }

        public void GetMessageRetention()
        {
            try
            {
                // Shows a wait cursor for the duration of the blocking host call. The finally
                // block clears it even when the call throws.
                Mouse.OverrideCursor = Cursors.Wait;
                // Raised before any property is assigned, so the MessageRetentionInDays setter
                // skips its write-back during the load.
                _isMessageRetentionPropertyChanging = true;

                bool isDefault;
                // The host returns the effective retention and reports through isDefault whether
                // that value is inherited rather than set on this queue.
                InheritedMessageRetentionInDays = _host.GetRepositoryMessageRetentionInDays(DeviceUIParams.DeviceKey, out isDefault);
                IsDefaultMessageRetention = isDefault;
                // An inherited value is shown as null so that the editable box stays empty. For
                // example, (30, isDefault true) gives Inherited 30 and an empty box, while (14,
                // false) shows 14 in the box.
                MessageRetentionInDays = isDefault ? null : (int?)InheritedMessageRetentionInDays;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat(5506, "Failed to load the queue message retention value: {0}", ex.GetExceptionChain(false));
            }
            finally
            {
                // Cleared in finally so that a failed load does not leave every later user edit
                // ignored.
                _isMessageRetentionPropertyChanging = false;
                Mouse.OverrideCursor = null;
            }
        }

        public void SetMessageRetention()
        {
            try
            {
                // Guards against writing back values that GetMessageRetention is assigning.
                if (_isMessageRetentionPropertyChanging)
                    return;
                // A value of zero is never sent to the host, and null is sent.
                if (MessageRetentionInDays == 0)
                    return;

                // A null value goes to the host as well. The branch below then reloads what the
                // host now reports.
                _host.UpdateRepositoryMessageRetentionInDays(DeviceUIParams.DeviceKey, MessageRetentionInDays);
                // Set before the reload, so when the value was cleared GetMessageRetention can set
                // it back to true.
                IsDefaultMessageRetention = false;

                // Example: the user clears the box, so null is sent, and the reload finds (30,
                // isDefault true). Inherited becomes 30 and IsDefault becomes true, and the box
                // stays null without a further write because the flag is set.
                if (!MessageRetentionInDays.HasValue)
                    GetMessageRetention();
            }
            catch (Exception ex)
            {
                // Unlike load failures, which are only logged, a failed update is shown to the
                // user in a dialog.
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>The channels.</value>
        public SafeObservable<Channel> Channels
        {
            get
            {
                // Created on first access and bound to this view model's Dispatcher.
                // GetServerChannels reaches it from a background task.
                if (_channels == null)
                    _channels = SafeObservable<Channel>.CreateSafeObservable(Dispatcher);
                return _channels;
            }
        }

        #region IDeviceData Members

        /// <summary>
        /// Gets the config.
        /// </summary>
        /// <value>The config.</value>
        public QueueDeviceConfiguration Config { get { return _config; } }

        public IDeviceUIParams DeviceUIParams { get { return _deviceUIParams; } }

        #endregion

        #region Public Properties

        #region InOutViewers

        /// <summary>
        /// Gets the in/out viewers.
        /// </summary>
        /// <value>The in/out viewers.</value>
        public InOutViewerProvider InOutViewers
        {
            get
            {
                // Built once on first access with an HL7 viewer and a text viewer. Both sides are
                // read-only, diffs can be shown and message navigation is off, so DiffMessages can
                // compare two selected messages here.
                return _inOutViewers ?? (_inOutViewers = new InOutViewerProvider(new Alrora.MessageViewers.Hl7Viewer(),
                                                                      new Alrora.MessageViewers.TextViewer(),
                                                                      DeviceUIParams, true)
                {
                    IsMessageNavigationEnabled = false,
                    CanDisplayDiffs = true,
                    InIsReadOnly = true,
                    OutIsReadOnly = true,
                    CanInViewerTypeChange = true,
                    CanOutViewerTypeChange = true
                });
            }
        }

        #endregion

        #region QueueView

        public QueueView QueueView
        {
            get { return _queueView; }
            set
            {
                if (_queueView == value)
                    return;
                _queueView = value; 
                RaisePropertyChanged("QueueView");
            }
        }

        #endregion

        public int? MessageRetentionInDays
        {
            get { return _messageRetentionInDays; }
            set
            {
                // An unchanged value returns early, so setting the same number again does not
                // trigger another host update.
                if (_messageRetentionInDays == value)
                    return;
                _messageRetentionInDays = value;
                RaisePropertyChanged("MessageRetentionInDays");

                // Only user edits reach the host here. SetMessageRetention also checks the flag
                // itself, because GetMessageRetention calls it directly.
                if (!_isMessageRetentionPropertyChanging)
                    SetMessageRetention();
            }
        }

        #region InheritedMessageRetentionInDays

        public int InheritedMessageRetentionInDays
        {
            get { return _inheritedMessageRetentionInDays; }
            set
            {
                if (_inheritedMessageRetentionInDays == value)
                    return;
                _inheritedMessageRetentionInDays = value;
                RaisePropertyChanged("InheritedMessageRetentionInDays");
            }
        }

        #endregion

        #region IsMessageRetentionDefault

        public bool IsDefaultMessageRetention
        {
            get { return _isMessageRetentionDefault; }
            set
            {
                if (_isMessageRetentionDefault == value)
                    return;
                _isMessageRetentionDefault = value;
                RaisePropertyChanged(false, "IsDefaultMessageRetention");
            }
        }

        #endregion IsMessageRetentionDefault

        #region IsSortedDescending

        public bool IsSortedDescending
        {
            get { return _isDescendingOrder; }
            set
            {
                // An unchanged value does not re-run the query. Any real change calls
                // QueryForMessagesAsync(true, false, null) right away, from the thread that set
                // the property.
                if (_isDescendingOrder == value)
                    return;
                _isDescendingOrder = value;
                RaisePropertyChanged(false, "IsSortedDescending");

                //load the results
                QueryForMessagesAsync(true, false, null);
            }
        }


        public bool ProcessingHistorySortedAsc
        {
            get { return _sortedAsc; }
            set
            {
                if (_sortedAsc == value)
                    return;

                // No change notification is raised for this property. The new order only takes
                // effect through reloading events for each currently selected message.
                _sortedAsc = value;

                // while selecting on message, this propert was changing and there by sorting events
                // so recalling this function to sort it out again.
                SelectedMessages.Cast<Message>().ToList().ForEach(msg => GetEventsForMessage(msg));

            }
        }

        #endregion IsSortedAsc

        public string OperationStatusText
        {
            get { return _operationStatusText; }
            set
            {
                if (_operationStatusText == value)
                    return;
                _operationStatusText = value;
                RaisePropertyChanged("OperationStatusText");
            }
        }

        public ObservableCollection<Device> Devices
        {
            get
            {
                if (_devices == null)
                    _devices = SafeObservable<Device>.CreateSafeObservable(Dispatcher);
                return _devices;
            }
        }

        public Device DeviceEntity
        {
            get { return _deviceEntity; }
            internal set
            {
                if (_deviceEntity == value)
                    return;
                _deviceEntity = value;
                RaisePropertyChanged("DeviceEntity");
            }
        }



        public string PagingText
        {
            get { return _pagingText; }
            set
            {
                if (_pagingText == value)
                    return;
                _pagingText = value;
                RaisePropertyChanged("PagingText");
            }
        }

        public List<Message> SelectedMessages
        {
            get { return _selectedMessages; }
            set
            {
                // There is no equality check, so every assignment raises the notification and
                // re-runs the diff and enabling logic, even for the same list.
                _selectedMessages = value;
                RaisePropertyChanged("SelectedMessages");
                // A null selection leaves IsMessageViewerEnabled at its previous value.
                if (_selectedMessages == null)
                    return;

                // Exactly two selected messages triggers a diff. With one or zero messages no diff
                // runs, and the viewer stays enabled.
                if (_selectedMessages.Count == 2)
                {
                    DiffMessages();
                }
                // Example: selecting 3 messages disables the viewer, and going back to 2 enables
                // it again and diffs them.
                IsMessageViewerEnabled = _selectedMessages.Count <= 2;
            }
        }

        public bool IsMessageViewerEnabled
        {
            get { return _isMessageViewerEnabled; }
            set
            {
                if (_isMessageViewerEnabled == value)
                    return;
                _isMessageViewerEnabled = value;
                RaisePropertyChanged("IsMessageViewerEnabled");
            }
        }

        public List<ISerializableMessage> Messages
        {
            get { return _messages; }
            set
            {
                if (_messages == value)
                    return;
                _messages = value;

                RaisePropertyChanged("Messages");

                // The selection is cleared for every new list, including null, before the empty
                // check.
                DeselectAll();
                if (value == null) return;
                // An empty list sets "No Results". A non-empty list does not clear NotifyText, so
                // any earlier text stays.
                if (!value.Any())
                    NotifyText = "No Results";
            }
        }

        public ProcessingEventCollection ProcessingHistoryEvents
        {
            get { return _ProcessingHistoryEvents; }
            set
            {
                if (_ProcessingHistoryEvents == value)
                    return;
                _ProcessingHistoryEvents = value;

                RaisePropertyChanged("ProcessingHistoryEvents");

                if (_ProcessingHistoryEvents == null) return;
                // A new non-empty collection selects its first event. An empty or null collection
                // leaves SelectedEvent unchanged.
                if (_ProcessingHistoryEvents.Any())
                    SelectedEvent = _ProcessingHistoryEvents[0];
            }
        }

        public string NotifyText
        {
            get { return _notifyText; }
            set
            {
                if (_notifyText == value)
                    return;
                _notifyText = value;
                RaisePropertyChanged("NotifyText");
            }
        }

        public ProcessingEvent SelectedEvent
        {
            get { return _selectedEvent; }
            set
            {
                if (_selectedEvent == value)
                    return;
                _selectedEvent = value;
                RaisePropertyChanged("SelectedEvent");
            }
        }

        #endregion

        public int MessageIndex
        {
            get { return _messageIndex; }
            set
            {
                if (_messageIndex == value)
                    return;

                // The index is stored and announced even when it is out of range.
                _messageIndex = value;
                RaisePropertyChanged("MessageIndex");

                // Only indexes from 0 to Count - 1 change the selection. For example, with 5
                // messages, index 5 or -1 is kept but SelectedMessage stays as it was.
                if (_messageIndex < 0 || _messageIndex >= Messages.Count) return;
                SelectedMessage = Messages[_messageIndex];
            }
        }

        public bool IsQuerying
        {
            get { return _isQuerying; }
            set
            {
                if (_isQuerying == value)
                    return;
                _isQuerying = value;
                RaisePropertyChanged("IsQuerying");
            }
        }

        #region Commands

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelOperationCommand
        {
            get
            {
                // Created once on first access. Its can-execute check always returns true, so
                // cancel is offered even when no query is running.
                return _cancelOperation ?? (_cancelOperation = new RelayCommand(param => this.CancelQuery(),
                                                    param => true));
            }
        }

        /// <summary>
        /// Gets the run message query command.
        /// </summary>
        /// <value>The run message query command.</value>
        public ICommand RunMessageQueryCommand
        {
            // Calls QueryForMessagesAsync with no arguments, unlike the sort and constructor
            // paths, which pass explicit flags.
            get { return _querryMessages ?? (_querryMessages = new RelayCommand(param => this.QueryForMessagesAsync(), param => true)); }
        }

        /// <summary>
        /// Gets the next page command.
        /// </summary>
        /// <value>The next page command.</value>
        public ICommand NextPageCommand
        {
            // Always enabled: the command itself never checks whether a next page exists.
            get { return _nextPage ?? (_nextPage = new RelayCommand(param => NextPage(), param => true)); }
        }

        /// <summary>
        /// Gets the PrevPage command.
        /// </summary>
        /// <value>The PrevPage command.</value>
        public ICommand PrevPageCommand
        {
            // Always enabled: the command itself never checks whether a previous page exists.
            get { return _prevPage ?? (_prevPage = new RelayCommand(param => PreviousPage(), param => true)); }
        }
        #endregion
    }
}
