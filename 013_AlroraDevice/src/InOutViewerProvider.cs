using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Core.Interface;
using Alrora.MessageViewers;
using Alrora.Share;
using Microsoft.Win32;

namespace Alrora.Device
{
    /// <summary>
    /// View model behind InOutViewerProviderControl. It keeps the in viewer on the upstream queue's
    /// selected message, holds the out viewer's message next to it and, when both are HL7 viewers,
    /// marks and counts the differences between them.
    /// </summary>
    public class InOutViewerProvider:ViewModelBase
    {
        #region MessageChanged event

        /// <summary>
        /// Keeps track of message changes
        /// </summary>
        public event EventHandler<MessageChangedEventArgs> MessageChanged;
        #endregion

        private readonly IDeviceUIParams _deviceUiParams;
        private bool _isBothHl7Viewers;
        private bool _suspended;
        private MessageChangedEventArgs _messageChangedEventArgs;
        private string _upstreamDeviceMessage;
        private InOutViewerProviderControl _inOutControl;
        private IQueueDeviceUI _upstreamQueue;
        private bool _isMessageNavigationEnabled;
        private string _inTitle;
        private string _outTitle;
        private IMessageViewer _inViewer;
        private IMessageViewer _outViewer;
        private RelayCommand _resetCustomMessageCommand;
        private RelayCommand _moveToNextMessageCommand;
        private RelayCommand _moveToPrevMessageCommand;
        private RelayCommand _saveAttachmentCommand;

        /// <summary>
        /// InOutViewerProvider constructor.
        /// </summary>
        /// <param name="inViewer">Input viewer instance</param>
        /// <param name="outViewer">Output viewer instance</param>
        /// <param name="deviceUiParams">Device UI parameters</param>
        /// <param name="watchQueue">Whether the upstream queue is watched right away</param>
        public InOutViewerProvider(IMessageViewer inViewer
                                  ,IMessageViewer outViewer
                                  ,IDeviceUIParams deviceUiParams
                                  ,bool watchQueue=true)
        {
            
            // The viewers are assigned through their properties, so handlers, read-only flags and
            // synchronization are applied. Synchronization takes effect once both viewers are set.
            _deviceUiParams = deviceUiParams;
            InViewer = inViewer;
            OutViewer = outViewer;

            // Device selection later triggers the catch-up logic in OnDeviceSelected.
            _deviceUiParams.OnDeviceSelected += OnDeviceSelected;
            CanOutViewerTypeChange = true;
            CanDisplayDiffs = true;

            if (watchQueue)
            {
                // This call is not awaited, so the constructor returns before the queue is
                // fetched. Failures are caught inside DeviceSelected and only disable navigation.
                DeviceSelected();    
            }
        }

        /// <summary>
        /// Setup the queue device so that we can watch it and proceed
        /// through the messages continiously in a UI loop.
        /// </summary>
        private async Task DeviceSelected()
        {
  
            try
            {
                if (_deviceUiParams == null)
                {
                    IsMessageNavigationEnabled = false;
                    return;
                }

                // The handler is detached from the old queue before it is replaced, so a
                // reselection does not leave events coming from the previous queue.
                if (UpstreamQueue != null)
                    Dispatch(UnregisterUpstreamQueue);

                // ConfigureAwait(false) lets the rest of this method run off the UI thread. For
                // that reason, handler registration below goes through Dispatch.
                UpstreamQueue = await _deviceUiParams
                    .OwnerChannel
                    .GetUpstreamQueueDeviceAsync(_deviceUiParams)
                    .ConfigureAwait(false);

                // Track UpstreamQueue changes so that we can display 
                //    next or previous messages
                if (UpstreamQueue != null)
                {
                    Dispatch(RegisterUpstreamQueue);

                    if (HasMessages)
                    {
                        // IndexOf gives -1 when the selected message is not in the list, so the
                        // one-based index becomes 0 and no message is selected or loaded.
                        QueueMessageIndex = UpstreamQueue.Messages.IndexOf(UpstreamQueue.SelectedMessage) + 1;
                        SetCurrentMessages();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while resolving the queue disables navigation instead of reaching
                // the caller.
                IsMessageNavigationEnabled = false;
            }
        }

        /// <summary>
        /// Whether the upstream queue holds any messages
        /// </summary>
        private bool HasMessages
        {
            get
            {
                return UpstreamQueue != null
                       && UpstreamQueue.Messages != null
                       && UpstreamQueue.Messages.Any();
            }
        }

        /// <summary>
        /// Event handler for when the Upstream Queue's selected message or messages change
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void UpstreamQueuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!HasMessages)
                return;

            // Queue changes are ignored while this device is not selected. OnDeviceSelected
            // catches up from UpstreamQueue.MessageIndex.
            if (!_deviceUiParams.IsSelected)
                return;

            // Only the selection or the message list matter here. Other queue property changes are
            // ignored.
            if (e.PropertyName != "SelectedMessage" && e.PropertyName != "Messages")
                return;

            QueueMessageIndex = UpstreamQueue.Messages.IndexOf(UpstreamQueue.SelectedMessage) + 1;
            if (QueueMessageIndex > 0)
                SetCurrentMessages();
        }


        /// <summary>
        /// Control for the In and Out viewers
        /// </summary>
        public InOutViewerProviderControl InOutControl
        {
            get
            {
                // The control is created on first use and bound to this instance.
                return _inOutControl ?? (_inOutControl = new InOutViewerProviderControl()
                {
                    DataContext = this
                });
            }
        }

        /// <summary>
        /// Device UI parameters used for tracking in/out messages etc.
        /// </summary>
        public IDeviceUIParams DeviceUiParams
        {
            get { return _deviceUiParams; }
        }

        /// <summary>
        /// Whether the In Viewer can be changed from the device's settings
        /// </summary>
        public bool CanInViewerTypeChange { get; set; }

        /// <summary>
        /// Whether the differences between messages are shown
        /// </summary>
        public bool CanDisplayDiffs { get; set; }

        /// <summary>
        /// Whether the Out Viewer can be changed from the device's settings
        /// </summary>
        public bool CanOutViewerTypeChange { get; set; }

        #region QueueMessageIndex property

        private int _queueMessageIndex;

        /// <summary>
        /// Selected message index in the client channel's queue
        /// messages folder.
        /// </summary>
        public int QueueMessageIndex
        {
            get { return _queueMessageIndex; }
            set
            {
                // Setting the current value does nothing, so the messages are not reloaded.
                if (_queueMessageIndex == value)
                    return;

                _queueMessageIndex = value;
                RaisePropertyChanged("QueueMessageIndex");

                // A value outside 1..Count is still stored and raised, but it selects nothing.
                if (UpstreamQueue == null
                || UpstreamQueue.Messages == null
                || QueueMessageIndex <= 0
                || QueueMessageIndex > UpstreamQueue.Messages.Count)
                    return;

                // Clear the custom inbound message viewable flags from
                // the queue list
                _deviceUiParams.ResetCustomMessages(false, false);
                // QueueMessageIndex is one-based, so index 1 selects Messages[0] and index Count
                // selects the last message.
                UpstreamQueue.SelectedMessage = UpstreamQueue.Messages[QueueMessageIndex - 1];
            }
        }

        #endregion

        /// <summary>
        /// Raises the MessageChanged event, or keeps the event arguments until the device is selected
        /// </summary>
        /// <param name="e">Message changed</param>
        private void NotifyMessageChanged(MessageChangedEventArgs e)
        {
            // With no subscribers, nothing is raised and nothing is kept for later.
            if (MessageChanged == null)
                return;

            // While the device is not selected, only the latest arguments are kept, and each call
            // overwrites the previous one. OnDeviceSelected raises the kept arguments later.
            if(!_deviceUiParams.IsSelected)
            {
                _messageChangedEventArgs = e;
                return;
            }

            MessageChanged(this, e);
            RaisePropertyChanged("HasMessage");
        }
        
        /// <summary>
        /// Event handler for when the device is selected
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        void OnDeviceSelected(object sender, EventArgs e)
        {
            // A queue selection that moved while the device was unselected takes priority. The
            // messages are reloaded from the new position and no deferred event is replayed.
            var queueIndexChanged = UpstreamQueue != null && QueueMessageIndex != (UpstreamQueue.MessageIndex + 1);

            if (queueIndexChanged)
            {
                QueueMessageIndex = UpstreamQueue.MessageIndex + 1;
                SetCurrentMessages();
                return;
            }

            // The source counts as changed when there is no inbound context, or when the source
            // device differs from the one recorded by the last SetCurrentMessages.
            var sourceChanged = _deviceUiParams.ClientChannelDeviceContext.InMessageContext == null
                               || (!string.IsNullOrEmpty(_upstreamDeviceMessage)
                                   && _deviceUiParams.ClientChannelDeviceContext.SourceDevice != _upstreamDeviceMessage);

            if (sourceChanged)
            {
                SetCurrentMessages();
                return;
            }

            // The deferred event is replayed once, then dropped.
            if (_messageChangedEventArgs == null) return;

            NotifyMessageChanged(_messageChangedEventArgs);
            _messageChangedEventArgs = null;
        }


        /// <summary>
        /// Upstream Queue for the given in and out viewers
        /// </summary>
        public IQueueDeviceUI UpstreamQueue
        {
            get { return _upstreamQueue; }
            set
            {
                if (_upstreamQueue != value)
                {
                    _upstreamQueue = value;
                    RaisePropertyChanged("UpstreamQueue");
                }
            }
        }

        /// <summary>
        /// Whether the next / prev message commands are able to be executed
        /// </summary>
        public bool IsMessageNavigationEnabled
        {
            get { return _isMessageNavigationEnabled; }
            set
            {
                if (_isMessageNavigationEnabled != value)
                {
                    _isMessageNavigationEnabled = value;
                    RaisePropertyChanged("IsMessageNavigationEnabled");
                }
            }
        }

        /// <summary>
        /// Title of the device's in viewer
        /// </summary>
        public string InTitle
        {
            get { return _inTitle; }
            set
            {
                if (_inTitle != value)
                {
                    _inTitle = value;
                    RaisePropertyChanged("InTitle");
                }
            }
        }

        /// <summary>
        /// Title for the device's out viewer
        /// </summary>
        public string OutTitle
        {
            get { return _outTitle; }
            set
            {
                if (_outTitle != value)
                {
                    _outTitle = value;
                    RaisePropertyChanged("OutTitle");
                }
            }
        }

        #region InIsReadOnly property

        private bool _inIsReadOnly;

        /// <summary>
        /// Whether the in viewer is readonly or not
        /// </summary>
        public bool InIsReadOnly
        {
            get { return _inIsReadOnly; }
            set
            {
                if (_inIsReadOnly != value)
                {
                    _inIsReadOnly = value;
                    RaisePropertyChanged("InIsReadOnly");
                    InViewer.IsReadOnly = value;
                }
            }
        }

        #endregion

        #region OutIsReadOnly property

        /// <summary>
        /// The out viewer starts read-only.
        /// </summary>
        private bool _outIsReadOnly = true;

        /// <summary>
        /// Whether the out viewer is readonly or not
        /// </summary>
        public bool OutIsReadOnly
        {
            get { return _outIsReadOnly; }
            set
            {
                if (_outIsReadOnly != value)
                {
                    _outIsReadOnly = value;
                    RaisePropertyChanged("OutIsReadOnly");
                    OutViewer.IsReadOnly = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Input message viewer
        /// </summary>
        public IMessageViewer InViewer
        {
            get { return _inViewer; }
            set
            {
                if (_inViewer == value)
                    return;

                // The old viewer is kept so its handler can be detached after the swap.
                var existingElement = _inViewer;

                _inViewer = value;
                RaisePropertyChanged("InViewer");

                if (existingElement != null)
                {
                    // Detaching stops a replaced viewer from still updating the custom inbound
                    // message.
                    existingElement.MessageChanged -= OnInMessageChanged;
                }

                if (InViewer == null)
                    return;

                // The new viewer takes on the stored read-only flag, so a swap does not reset it.
                InViewer.IsReadOnly = InIsReadOnly;
                InViewer.MessageChanged += OnInMessageChanged;
                SetupInOutViewerSynchronization();
            }
        }

        /// <summary>
        /// Message in changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnInMessageChanged(object sender, EventArgs e)
        {
            // Changes raised while the InMessage setter runs are ignored. Without this check, a
            // message loaded from the queue would be recorded as a custom inbound message and
            // would re-enter this handler.
            if (IsMessageChangingFromBinding)
                return;

            var isTextViewer = InViewer is TextViewer;
            var val = InViewer.Message;

            var canChangeType = CanInViewerTypeChange;
            if (canChangeType)
            {
                // A text viewer is replaced by an HL7 viewer when the typed content is recognised
                // as HL7. The assignment goes back through the InViewer setter, which rewires the
                // handler and the synchronization.
                if (isTextViewer && MessageViewerFactory.GetMessageViewerType(val) == typeof(Hl7Viewer))
                {
                    var viewer = new Hl7Viewer
                    {
                        Message = new HL7Message(val.ToString())
                    };
                    InViewer = viewer;
                }
            }

            // The hash matches the one stored when the message was last set from code. A match
            // means the text is unedited, so the custom inbound message is cleared (null). Only a
            // real user edit produces a custom inbound message.
            var customInbound = InViewer.AsString.GetHashCode() == _inViewerChangeCheck ? null : InViewer.Message;
            _deviceUiParams.ClientChannelDeviceContext.CustomInboundMessage = customInbound;

            _deviceUiParams.SetCustomMessage(customInbound);

            InTitle = string.Format("In ({0})", InMessage == null ? "Empty" : InMessage.GetType().Name);
            NotifyMessageChanged(new MessageChangedEventArgs(null, InViewer.Message, InViewer));
        }

        /// <summary>
        /// Sets up synchronization operations between in and out message viewers
        /// </summary>
        private void SetupInOutViewerSynchronization()
        {
            // While suspended, linking is deferred until ResumeServices.
            if (_suspended)
                return;

            var inViewer = InViewer;
            var outViewer = OutViewer;

            // Selection is linked only when both viewers are of the same type. _isBothHl7Viewers
            // keeps its previous value otherwise.
            if (inViewer is null || outViewer is null || inViewer.GetType() != outViewer.GetType())
                return;

            var hl7InViewer = InViewer as Hl7Viewer;
            var hl7OutViewer = OutViewer as Hl7Viewer;

            _isBothHl7Viewers = hl7InViewer != null && hl7OutViewer != null;
            InViewer.SynchronizeSelectionWith = OutViewer;
            OutViewer.SynchronizeSelectionWith = InViewer;
        }

        /// <summary>
        /// Output message viewer
        /// </summary>
        public IMessageViewer OutViewer
        {
            get { return _outViewer; }
            set
            {
                if (_outViewer != value)
                {
                    _outViewer = value;
                    RaisePropertyChanged("OutViewer");

                    if (OutViewer == null)
                        return;

                    // The out viewer takes on the stored read-only flag, which is true by default.
                    OutViewer.IsReadOnly = OutIsReadOnly;
                    SetupInOutViewerSynchronization();

                    // Each out viewer assigned here gets a handler that resets custom messages and
                    // moves on when its message changes.
                    OutViewer.MessageChanged += (s, e) => _deviceUiParams.ResetCustomMessages(true, false);
                }
            }
        }

        /// <summary>
        /// Returns whether the client channel has a selected message
        /// </summary>
        public bool HasMessage { get { return InMessage != null; } }

        /// <summary>
        /// Returns the message for the In viewer
        /// </summary>
        public object InMessage
        {
            get
            {
                // The viewer message is read through Dispatch.
                return Dispatch<object>(GetInMessage);
            }
            set
            {
                // Assigning the same instance is a no-op, so no event is raised.
                if (InViewer.Message == value) return;
                try
                {
                    IsMessageChangingFromBinding = true;

                    var prevMessage = InViewer.Message;
                    var canChangeType = CanInViewerTypeChange;

                    if (canChangeType)
                    {
                        // Create message viewer based on the type of message
                        InViewer = (IMessageViewer)MessageViewerFactory.CreateOrSetMessageViewer(InViewer, value);
                    }
                    else
                    {
                        // When the type is fixed, an empty string clears an HL7 viewer instead of
                        // going through the handled-type check.
                        if (value is string && string.IsNullOrEmpty(((string)value))
                            && InViewer is Hl7Viewer)
                        {
                            InViewer.Message = String.Empty;
                        }
                        else
                        {
                            // A fixed-type viewer rejects messages it cannot handle. The finally
                            // block still resets the binding flag and raises property changes.
                            if (!InViewer.HandledTypes.Any(inType => inType == value.GetType()))
                            {
                                throw new Exception(string.Format
                                (
                                    "Input viewer of type '{0}' cannot handle a message of type '{1}'",
                                    InViewer.GetType().Name,
                                    value.GetType().Name
                                ));
                            }

                            InViewer.Message = value;
                        }
                    }
                        
                    // Stores a hash of the text as set from code. OnInMessageChanged compares
                    // against it to tell a user edit from this assignment.
                    _inViewerChangeCheck = InViewer.AsString.GetHashCode();
                    // When both viewers are HL7, the titles are set by the diff instead.
                    if (!_isBothHl7Viewers)
                        InTitle = string.Format("In ({0})",
                            InMessage == null ? "Empty" : InMessage.GetType().Name);

                    NotifyMessageChanged(new MessageChangedEventArgs(prevMessage, value, InViewer));
                }
                finally
                {
                    // Reset in finally so that an exception cannot leave user edits ignored.
                    IsMessageChangingFromBinding = false;
                    RaisePropertyChanged("InMessage");
                    RaisePropertyChanged("HasMessage");
                }
            }
        }

        /// <summary>
        /// Whether the in message is changing from data binding
        /// when set to true prevents recursion.
        /// </summary>
        public bool IsMessageChangingFromBinding { get; set; }

        private int _inViewerChangeCheck = 0;

        /// <summary>
        /// Output message
        /// </summary>
        public object OutMessage
        {
            get
            {
                return Dispatch<object>(GetOutMessage);
            }
            set
            {
                // The whole assignment runs through Dispatch.
                Dispatch(() =>
                {
                    if (OutViewer.Message == value)
                        return;

                    var prevValue = OutViewer.Message;
                    if (CanOutViewerTypeChange)
                    {
                        OutViewer = (IMessageViewer)MessageViewerFactory.CreateOrSetMessageViewer(OutViewer, value);
                    }
                    else
                    {
                        if (OutViewer.HandledTypes.All(outType => outType != value.GetType()))
                        {
                            throw new Exception(string.Format(
                                "Output viewer of type '{0}' cannot handle a message of type '{1}'",
                                OutViewer.GetType().Name,
                                value.GetType().Name
                                ));
                        }

                        OutViewer.Message = value;
                    }

                    // With two HL7 viewers, the diff sets both titles.
                    if (_isBothHl7Viewers)
                        RunMessageDiffIfAvailable();
                    else if (OutMessage != null)
                        OutTitle = string.Format("Out ({0})", OutMessage.GetType().Name);

                    // The change event is raised through DispatchBackground.
                    DispatchBackground(() => NotifyMessageChanged(new MessageChangedEventArgs(prevValue, value, OutViewer)));
                });
            }
        }


        /// <summary>
        /// Wrap call to RunMessageDiff to make sure that the method is not called
        /// when the input diffs are suspended.
        /// </summary>
        private void RunMessageDiffIfAvailable()
        {
            // While suspended or when diffs are disabled, no diff runs. ResumeServices runs it
            // again.
            if (_suspended)
                return;

            if (!CanDisplayDiffs)
                return;

            RunMessageDiff();
        }
        /// <summary>
        /// Methods that checks the out and in message to find the differences
        /// between them and set the viewer titles with the difference count.
        /// </summary>
        public void RunMessageDiff()
        {
            var hl7OutViewer = OutViewer as Hl7Viewer;
            var hl7InViewer = InViewer as Hl7Viewer;

            if (hl7InViewer == null || hl7OutViewer == null)
                return;

            PerformMessageDiff();
        }

        /// <summary>
        /// Perform a message diff between the out and in messages.
        /// </summary>
        private void PerformMessageDiff()
        {
            var hl7In = InMessage as HL7Message;
            var hl7Out = OutMessage as HL7Message;

            // When either message is not HL7, or both render the same text, the diff markers are
            // cleared and the titles show only the message type.
            if (hl7In == null || hl7Out == null || hl7In.ToString() == hl7Out.ToString())
            {
                // No way to diff the two messages
                InTitle = string.Format("In ({0})", InMessage == null ? "Empty" : InMessage.GetType().Name);
                OutTitle = string.Format("Out ({0})", OutMessage == null ? "Empty" : OutMessage.GetType().Name);
                // This well change all change indicators to unchanged
                ((Hl7Viewer)InViewer).Diff = null;
                ((Hl7Viewer)OutViewer).Diff = null;
                return;
            }

            // Calculate the differences between in/out messages
            var changesIn = ((Hl7Viewer)InViewer).Diff = hl7Out.Difference(hl7In);
            // The in viewer gets the diff of out against in, and the out viewer gets the diff of
            // in against out. Insertions on the in side are then turned into deletions, so content
            // missing from the outbound message shows as deleted on the inbound side.
            var changesOut = ((Hl7Viewer)OutViewer).Diff = hl7In.Difference(hl7Out);

            // Show insertions on the inbound side as deletions
            changesIn.Changes.Where(FilterByChangeTypeAdded).ForEach(ConvertAddToDelete);

            // When the name has no '.', LastIndexOf returns -1, so Substring(0) keeps the whole
            // name.
            var name = InMessage.GetType().Name;
            var lastIndex = name.LastIndexOf('.');
            if (lastIndex < name.Length)
                name = name.Substring(lastIndex + 1);
            InTitle = string.Format("In ({0})", name);

            name = OutMessage.GetType().Name;
            lastIndex = name.LastIndexOf('.');
            if (lastIndex < name.Length)
                name = name.Substring(lastIndex + 1);
            // With titleize false, the title lists added, deleted and changed counts. An
            // all-unchanged diff shows "No Change".
            OutTitle = string.Format("Out ({0}, {1})", name, ToDiffCountString(changesOut, false));
        }

        /// <summary>
        /// Method that converts a message difference into a concise string representation
        /// that shows the changes between two messages in terms of insertions, modifications
        /// and deletions.
        /// </summary>
        /// <param name="diff">Difference argument returned by the inbound message</param>
        /// <param name="titleize">Title flag</param>
        /// <returns>String representation of the message diff</returns>
        private string ToDiffCountString(HL7Message.DifferenceResults diff, bool titleize)
        {
            // When every change is Unchg, the result is "No Change", or an empty string when
            // titleize is set.
            if (diff.Changes.All(FilterByNoChange))
            {
                if (titleize)
                    return string.Empty;

                return "No Change";
            }

            var content = new StringBuilder(40);
            var added = 0;
            var removed = 0;
            var changed = 0;

            foreach (var change in diff.Changes)
            {
                // Skip unmodified and empty fields
                if (change.ChangeType == ChangeType.None || string.IsNullOrEmpty(change.CurrentValue))
                    continue;

                if (change.ChangeType == ChangeType.Added)
                    added++;
                else if (change.ChangeType == ChangeType.Deleted)
                    removed++;
                else
                    changed++;
            }

            // In titleize mode only the deleted count is written.
            if (added > 0 && !titleize)
                content.AppendFormat("{0} Added, ", added);
            if (removed > 0)
                content.AppendFormat("{0} Deleted, ", removed);
            if (changed > 0 && !titleize)
                content.AppendFormat("{0} Change{1}", changed, (changed > 1) ? "s" : "");

            // Removes the trailing ", " left by the last appended count. For example, "2 Added, 1
            // Deleted, " becomes "2 Added, 1 Deleted". A string ending in "Changes" is left as it
            // is.
            if (content.Length > 2 && content[content.Length - 2] == ',')
                content.Length -= 2;

            return content.ToString();
        }

        /// <summary>
        /// Command that resets a custom inbound message
        /// </summary>
        public ICommand ResetCustomMessageCommand
        {       
            get { return _resetCustomMessageCommand ?? (_resetCustomMessageCommand = new RelayCommand(ResetCustomMessage, CanResetCustomMessage)); }
        }

        /// <summary>
        /// Do reset custom inbound message
        /// </summary>
        private void DoResetCustomMessage()
        {
            _deviceUiParams.ResetCustomMessages(true, true);
            SetCurrentMessages();
        }

        /// <summary>
        /// Moves the queue device to the next message
        /// </summary>
        public ICommand MoveToNextMessageCommand
        {
            get { return _moveToNextMessageCommand ?? (_moveToNextMessageCommand = new RelayCommand(MoveToNextMessage, CanMoveToNextMessage)); }
        }

        /// <summary>
        /// Moves the queue device to the prev message
        /// </summary>
        public ICommand MoveToPrevMessageCommand
        {
            get { return _moveToPrevMessageCommand ?? (_moveToPrevMessageCommand = new RelayCommand(MoveToPrevMessage, CanMoveToPrevMessage)); }
        }

        /// <summary>
        /// Sets the current messages in/out viewer message bindings to the messages from the
        /// selected context.
        /// </summary>
        private void SetCurrentMessages()
        {
            if (_deviceUiParams == null)
                return;

            // The context and source device are read first, and then the binding is updated
            // through DispatchBackground.
            var messageContext = _deviceUiParams.GetProcessedMessage(false);
            _upstreamDeviceMessage = _deviceUiParams.ClientChannelDeviceContext.SourceDevice;

            DispatchBackground(() =>
            {
                // Any failure while applying the message or attachment keys is swallowed, and the
                // viewers keep their previous content.
                try
                {
                    InMessage = messageContext.Message;
                    MessageAttachmentKeys = messageContext.Attachments.Paths.ToList();
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Suspend setups and tracking during message set operations
        /// </summary>
        public void SuspendServices()
        {
            // Called so that when the message bindings change the input and output viewers
            // are not synchronized, thus incurring a performance hit.
            _suspended = true;
        }

        /// <summary>
        /// Resume setups and tracking during message set operations
        /// </summary>
        public void ResumeServices()
        {
            // Linking is restored first, and then the diff that was skipped while suspended is
            // run.
            _suspended = false;
            SetupInOutViewerSynchronization();
            RunMessageDiffIfAvailable();
        }

        #region ShowAttachmentsViewers property

        private bool _showAttachmentsViewers = true;

        /// <summary>
        /// Whether the Inbound attachment viewers are displayed
        /// </summary>
        public bool ShowAttachmentsViewers
        {
            get { return _showAttachmentsViewers; }
            set
            {
                if (_showAttachmentsViewers == value)
                    return;

                _showAttachmentsViewers = value;
                RaisePropertyChanged("ShowAttachmentsViewers");

                // Changing this flag closes an open attachments window. ShowAttachmentsViewer
                // reopens it only when the flag is true.
                if(InOutControl.inAttachments.IsOpen)
                {
                    InOutControl.inAttachments.Close();
                }
            }
        }

        #endregion

        #region MessageAttachmentKeys property

        private IList<string> _messageAttachmentKeys;

        /// <summary>
        /// Collection of keys to attachments on the inbound message
        /// </summary>
        public IList<string> MessageAttachmentKeys
        {
            get { return _messageAttachmentKeys; }
            set
            {
                if (Equals(_messageAttachmentKeys, value))
                    return;

                _messageAttachmentKeys = value;
                RaisePropertyChanged("MessageAttachmentKeys");

                // An empty or null key list clears the selection and closes the attachments
                // window.
                if (value == null || !value.Any())
                {
                    SelectedAttachmentKey = null;
                    Dispatch(CloseAttachmentsViewer);
                    return;
                }
                
                // Keeps the previous attachment position, clamped to the new list. With index 3
                // and two keys, the second key is selected; with index 0, the first key is
                // selected.
                SelectedAttachmentKey = value[Math.Min(SelectedAttachmentIndex < 0 ? 0 : SelectedAttachmentIndex, value.Count - 1)];
                Dispatch(ShowAttachmentsViewer);
            }
        }
        #endregion

        #region SelectedAttachmentKey property

        private string _selectedAttachmentKey;

        /// <summary>
        /// Presently selected attachment key
        /// </summary>
        public string SelectedAttachmentKey
        {
            get { return _selectedAttachmentKey; }
            set
            {
                _selectedAttachmentKey = value;
                RaisePropertyChanged("SelectedAttachmentKey");

                if (string.IsNullOrEmpty(_selectedAttachmentKey)
                || _deviceUiParams.ClientChannelDeviceContext.InMessageContext == null)
                    return;

                // The attachments collection is read before the background call, so the call works
                // on this context's collection.
                var attachments = _deviceUiParams.ClientChannelDeviceContext.InMessageContext.Attachments;
                DispatchBackground(() =>
                {
                    var attachment = GetAttachment(value, attachments);

                    AttachmentViewer = MessageViewerFactory.CreateOrSetMessageViewer(
                        AttachmentViewer,
                        attachment
                        ) as IMessageViewer;

                    if (AttachmentViewer == null)
                        return;

                    AttachmentViewer.IsReadOnly = true;
                });
            }
        }

        /// <summary>
        /// Attempts to retrieve an attachment as a string for UTF-8 or unicode types.
        /// If the result cannot be converted to a string then a byte array is returned.
        /// </summary>
        /// <param name="key">Available key</param>
        /// <param name="attachments">Collection of attachments to extract</param>
        /// <returns>String or byte array result of the extraction.</returns>
        private object GetAttachment(string key, IMessageAttachmentCollection attachments)
        {
            var data = attachments[key].GetBytes();
            try
            {
                // The encoder is built to throw on invalid bytes, so GetCharCount throws for
                // non-UTF-8 data. The catch then returns the raw bytes, and only valid UTF-8 is
                // returned as a string.
                new UTF8Encoding(false, true).GetCharCount(data);
                return Encoding.UTF8.GetString(data);
            } catch { }

            return data;
        }
        #endregion

        #region SelectedAttachmentIndex property

        private int _selectedAttachmentIndex;

        /// <summary>
        /// Index of to the seleced attachment
        /// </summary>
        public int SelectedAttachmentIndex
        {
            get { return _selectedAttachmentIndex; }
            set
            {
                // Negative values are ignored, which keeps the index usable as a list position.
                if (value >= 0)
                {
                    _selectedAttachmentIndex = value;
                }
            }
        }
        #endregion

        #region AttachmentViewer property

        private IMessageViewer _attachmentViewer;

        /// <summary>
        /// Current attachment viewer
        /// </summary>
        public IMessageViewer AttachmentViewer
        {
            get { return _attachmentViewer; }
            set
            {
                if (Equals(_attachmentViewer, value))
                    return;

                _attachmentViewer = value;
                RaisePropertyChanged("AttachmentViewer");
            }
        }
        #endregion

        #region SaveAttachmentCommand property

        /// <summary>
        /// Command that saves the current inbound attachment
        /// </summary>
        public ICommand SaveAttachmentCommand
        {
            get
            {
                return _saveAttachmentCommand ?? (_saveAttachmentCommand = new RelayCommand(SaveAttachment,
                           CanSaveAttachment));
            }
        }

        /// <summary>
        /// Do save attachment
        /// </summary>
        private void DoSaveAttachment()
        {
            object content;
            try
            {
                content = GetAttachment(SelectedAttachmentKey,
                    _deviceUiParams.ClientChannelDeviceContext.InMessageContext.Attachments);

                if (content == null)
                    return;

                var saveFile = new SaveFileDialog
                {
                    Title = "Save attachment as...",
                    FileName = SelectedAttachmentKey
                };

                var result = saveFile.ShowDialog();
                // ShowDialog returns null or false when the dialog is cancelled, and nothing is
                // written.
                if (result == false || !result.HasValue)
                    return;

                // Binary content, which is non-UTF-8 per GetAttachment, is written as is and then
                // shown in its folder.
                var blob = content as byte[];
                if (blob != null)
                {
                    File.WriteAllBytes(saveFile.FileName, blob);
                    Process.Start("explorer.exe", "/select,\"" + saveFile.FileName + "\"");
                    return;
                }

                var base64 = content as string;
                if (!string.IsNullOrEmpty(base64))
                {
                    try
                    {
                        // String content is first decoded as base64. When that fails, the text
                        // itself is written.
                        var decodedContent = Convert.FromBase64String(base64);
                        File.WriteAllBytes(saveFile.FileName, decodedContent);
                    }
                    catch
                    {
                        File.WriteAllText(saveFile.FileName, base64);
                    }
                }
                else
                {
                    // An empty string reaches this branch and is written in serialized form.
                    File.WriteAllText(saveFile.FileName, Serialization.Serialize(content, true));
                }

                // Shows the saved file selected in its folder, without running or opening it.
                Process.Start("explorer.exe", "/select,\"" + saveFile.FileName + "\"");
            }
            catch (Exception ex)
            {
                // Any failure while reading, saving or opening is shown to the user and not
                // thrown.
                DisplayErrorDialog(ex);
            }

        }
        #endregion

        /// <summary>
        /// Method that removes the property changed listener delegate
        /// from the upstream queue
        /// </summary>
        private void UnregisterUpstreamQueue()
        {
            ((INotifyPropertyChanged)_upstreamQueue).PropertyChanged -= UpstreamQueuePropertyChanged;
        }

        /// <summary>
        /// Method that sets the property changed listener delegate on
        /// the upstream queue.
        /// </summary>
        private void RegisterUpstreamQueue()
        {
            ((INotifyPropertyChanged)UpstreamQueue).PropertyChanged += UpstreamQueuePropertyChanged;
        }

        /// <summary>
        /// Delegate that returns the inbound viewer's message
        /// </summary>
        /// <returns>The in viewer message</returns>
        private object GetInMessage()
        {
            return InViewer.Message;
        }

        /// <summary>
        /// Delegate that returns the out viewer's message
        /// </summary>
        /// <returns>The out viewer message</returns>
        private object GetOutMessage()
        {
            return OutViewer.Message;
        }

        /// <summary>
        /// Predicate that filters by change type being an addition
        /// </summary>
        /// <param name="e">Change event argument</param>
        /// <returns>True when the event argument is an addition</returns>
        private static bool FilterByChangeTypeAdded(ChangeEvent e)
        {
            return e.ChangeType == ChangeType.Added;
        }

        /// <summary>
        /// Converts an addition to a deletion
        /// </summary>
        /// <param name="e">Change event argument</param>
        private static void ConvertAddToDelete(ChangeEvent e)
        {
            e.ChangeType = ChangeType.Deleted;
        }

        /// <summary>
        /// Predicate that returns whether a change event is unchanged.
        /// </summary>
        /// <param name="e">Change event argument</param>
        /// <returns>True when the change event is unchanged</returns>
        private static bool FilterByNoChange(ChangeEvent e)
        {
            return e.ChangeType == ChangeType.None;
        }

        /// <summary>
        /// Event that clears the applied custom inbound message and moves to the
        /// next message in the queue.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void ResetCustomMessage(object obj)
        {
            DoResetCustomMessage();
        }

        /// <summary>
        /// Predicate that returns whether a custom inbound message can be
        /// cleared or not.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        /// <returns>True when the clear operation can be performed</returns>
        private bool CanResetCustomMessage(object obj)
        {
            // Reset is possible only while a custom inbound message is applied.
            return DeviceUiParams.ClientChannelDeviceContext.CustomInboundMessage != null;
        }

        /// <summary>
        /// Event that moved to the next message in the client's queue
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void MoveToNextMessage(object obj)
        {
            // The QueueMessageIndex setter does the selection change.
            QueueMessageIndex++;
        }

        /// <summary>
        /// Predicate that returns whether the client queue device can be
        /// moved to the next message. Note that this method will return
        /// false when the message is already at the last in queue.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        /// <returns>True when the operation can be performed</returns>
        private bool CanMoveToNextMessage(object obj)
        {
            // The selected message is compared by reference with the last one, so navigation stops
            // at the end.
            return (HasMessages && UpstreamQueue.SelectedMessage != UpstreamQueue.Messages.Last());
        }

        /// <summary>
        /// Event that moved to the previous message in the client's queue
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void MoveToPrevMessage(object obj)
        {
            QueueMessageIndex--;
        }

        /// <summary>
        /// Predicate that returns whether the client queue device can be
        /// moved to the prev message. Note that this method will return
        /// false when the message is already at the first in queue.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        /// <returns>True when the operation can be performed</returns>
        private bool CanMoveToPrevMessage(object obj)
        {
            // The selected message is compared by reference with the first one, so navigation
            // stops at the start.
            return (HasMessages && UpstreamQueue.SelectedMessage != UpstreamQueue.Messages.First());
        }

        /// <summary>
        /// Closes the attachments viewer when it is open.
        /// </summary>
        private void CloseAttachmentsViewer()
        {
            if (InOutControl.inAttachments.IsOpen)
                InOutControl.inAttachments.Close();
        }

        /// <summary>
        /// Show attachments viewers
        /// </summary>
        private void ShowAttachmentsViewer()
        {
            if (!ShowAttachmentsViewers)
                return;

            if (!InOutControl.inAttachments.IsOpen)
                InOutControl.inAttachments.Open();
        }

        /// <summary>
        /// Command that saves an attachment to disk
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void SaveAttachment(object obj)
        {
            DoSaveAttachment();
        }
        
        /// <summary>
        /// Predicate that returns whether the current attachment
        /// can be saved to disk.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        /// <returns>True when the operation will succeed on execute</returns>
        private bool CanSaveAttachment(object obj)
        {
            // Saving needs a selected key and does not check that the key resolves to an
            // attachment.
            return !string.IsNullOrEmpty(SelectedAttachmentKey);
        }
    }
}
