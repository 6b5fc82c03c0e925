/*
 * Stores messages that pass through a channel and replays them later through the rest of that
 * channel. In asynchronous mode, ProcessMessageAsync queues each message through the repository
 * proxy and halts the pipeline. A one-shot timer then runs ProcessMessages, which dequeues
 * batches, hands each message on, and stores its results, some awaited and some not.
 * _storeRequestCount counts stores still in flight. In synchronous mode the message is saved in
 * place, and results are stored from the AfterDeviceProcessMessage event. Start, Stop and Pause
 * flip _isRunning under _syncLock and arm or disarm the timers, and MessageErrors keeps timestamps
 * that a second timer checks to log alert errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Alrora.Core;
using Alrora.Core.Interface;
using Alrora.Share;
using Alrora.Queue;
using Alrora.Queue.Entity;


namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Registers the device as an outbound-queue and system-facility-source plugin that accepts and
    /// emits any object type, with its configuration built by QueueDeviceConfigurationFactory.
    /// </summary>
    [DevicePlugin("Queue Device", "Stores messages in a Sql Server Database", DeviceDefinitionFlags.OutboundQueue | DeviceDefinitionFlags.SystemFacilitySource, typeof(object), typeof(object), typeof(QueueDeviceConfigurationFactory))]
    public class QueueDevice : VelreVanBaseDevice<QueueDeviceConfiguration>, IQueueDevice, IQueueDeviceInvocable
    {
        /// <summary>
        /// Message size at or above which a store is awaited inline rather than left running in the
        /// background; 1048576 is 1024 × 1024.
        /// </summary>
        private const int LOB_MESSAGE_SIZE = 1048576;

        /// <summary>
        /// Guards Start, Stop, Pause and the timer rearm in the finally block of ProcessMessages,
        /// so a finishing run cannot rearm the timer while the state is changing.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Replaced on every Start and cancelled on Stop. ProcessMessages reads its token once at
        /// entry, so a run begun before a restart keeps the old, cancelled token and will not rearm
        /// the timer.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        private MessageChannelDevice _messageDevice;
        /// <summary>
        /// Casts MessageChannel on first access and caches it; the cast throws if the channel is
        /// not a MessageChannelDevice.
        /// </summary>
        public MessageChannelDevice MessageDevice => _messageDevice ?? (_messageDevice = (MessageChannelDevice) MessageChannel);

        /// <summary>
        /// Raised before each store and lowered in that store's continuation. ProcessMessages backs
        /// off while it is above zero, and Stop polls it at most nine times, 100 ms apart, before
        /// going on.
        /// </summary>
        private int _storeRequestCount = 0; // Used to limit the concurrent number of Outstanding StoreRequests
        /// <summary>
        /// One-shot timer (period Infinite) whose callback runs ProcessMessages; each run sets its
        /// next due time as it exits.
        /// </summary>
        private readonly Timer _processingTimer;
        /// <summary>
        /// Periodic timer that drives the MessageErrors alert checks.
        /// </summary>
        private readonly Timer _errorTimer;
        private bool _isRunning;
        /// <summary>
        /// Makes the first Start wait the full EmptyQueueSleepTime before dequeuing; later starts
        /// wait 1000 ms.
        /// </summary>
        private bool _isFirstInit = true;
        /// <summary>
        /// Local date on which _errorCount was last zeroed; a change of DateTime.Today resets the
        /// daily error count.
        /// </summary>
        private DateTime _errorDateReset;
        private int _errorCount;
        private RepositoryProxy _repositoryProxy;
        /// <summary>
        /// Outstanding stores above this force the next store to be awaited. When MaxThreads is
        /// null it is 0, and since the count is at least 1 after its increment, every store is then
        /// awaited.
        /// </summary>
        private int _storeRequestThreadsLimit;
        private static readonly Type DiffInfoType = typeof(DiffInfo);
        /// <summary>
        /// Set to 10 on Start. Each stored diff adds one and each unusable diff takes one away; at
        /// 0 differencing is skipped. Only the diff branch can raise it again, so it stays off
        /// until the next Start.
        /// </summary>
        private int _increaseDiffThreshold;
        /// <summary>
        /// Kilobytes times 1000, compared against serialized string length. A setting of 1 or less
        /// gives 1000 or less, which turns off change logging.
        /// </summary>
        private int _maxLogMessageSize;
        /// <summary>
        /// Counts ProcessMessages entries currently active. Only the entry that raises it from 0 to
        /// 1 runs the loop, and ProcessMessageAsync preempts the sleep only while it is 0.
        /// </summary>
        private int _forceImmediateProcessingCount;
        /// <summary>
        /// True once an early wakeup is scheduled (or after Start), so queued messages pull the
        /// timer forward at most once per sleep; cleared when a run rearms the timer.
        /// </summary>
        private bool _sleepCanceled;
        /// <summary>
        /// Last throttle delay shown in the status, so the status text is rewritten only when the
        /// delay changes.
        /// </summary>
        private int _lastThrottleDelay;

        private readonly MessageErrors _messageErrors;
        private readonly MessageDiffer _messageDiffer = new MessageDiffer();

        #region Initialization 
        /// <summary>
        /// Both timers start disarmed (due time Infinite), so nothing fires until Start or
        /// EnsureProcessingRunning arms them.
        /// </summary>
        public QueueDevice()
        {
            _processingTimer = new Timer(EnsureProcessingRunning, null, Timeout.Infinite, Timeout.Infinite);
            _errorTimer = new Timer(CheckForErrorConditions, null, Timeout.Infinite, Timeout.Infinite);

            _messageErrors = new MessageErrors(this);
        }
        #endregion

        public override bool DeviceChangesMessage => false;

        /// <summary>
        /// Normalizes the configuration after the base load. A sleep below 1000 ms becomes 30000,
        /// not 1000; for example, 500 becomes 30000. A negative delay becomes 0 and a batch size of
        /// 0 or less becomes 10. Client channels return before the repository lookup, so
        /// _repositoryProxy stays null for them.
        /// </summary>
        public override void Load(string configuration)
        {
            base.Load(configuration);

            if (Configuration.EmptyQueueSleepTime < 1000)
                Configuration.EmptyQueueSleepTime = 30000;

            if (Configuration.IntraMessageDelayInMilliseconds < 0)
                Configuration.IntraMessageDelayInMilliseconds = 0;

            if (Configuration.BatchSize <= 0)
                Configuration.BatchSize = 10;

            _maxLogMessageSize = Configuration.MaxOutMessageStorageSizeInKilobytes * 1000;
            _storeRequestThreadsLimit = Configuration.MaxThreads ?? 0;

            if (MessageChannel.IsClientChannel)
                return;

            _repositoryProxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(DeviceKey);
            if (_repositoryProxy == null)
                throw new Exception($"Could not find Repository for device {DeviceKey}");
        }

        /// <summary>
        /// A second Start while running returns at once. _sleepCanceled starts true so no
        /// preemption happens before the first run rearms the timer. The throttle check only
        /// refreshes the status text here; its result is ignored.
        /// </summary>
        public override void Start()
        {
            lock (_syncLock)
            {
                if (_isRunning)
                    return;

                _increaseDiffThreshold = 10;
                _isRunning = true;
                _sleepCanceled = true;

                CheckIfCurrentlyBetweenScheduledIntervals(DateTime.Now, out int throttle);

                RealtimeDeviceDisplayStatus.Clear();
                _cancellationTokenSource = new CancellationTokenSource();
                if (!Configuration.IsSynchronous)
                {
                    // Arms the one-shot processing timer, then calls the parameterless overload,
                    // which only arms or disarms the error-check timer; the object overload is the
                    // one that runs processing.
                    _processingTimer.Change(_isFirstInit ? Configuration.EmptyQueueSleepTime : 1000, Timeout.Infinite);
                    EnsureProcessingRunning();
                }
                _isFirstInit = false;
            }
        }

        /// <summary>
        /// Cancels the current token, so in-flight delays and stores that use it end, and disarms
        /// the processing timer. It then waits briefly for outstanding stores and re-evaluates the
        /// error timer.
        /// </summary>
        public override void Stop()
        {
            lock (_syncLock)
            {
                _isRunning = false;

                _cancellationTokenSource.Cancel(false);
                _processingTimer.Change(Timeout.Infinite, Timeout.Infinite);

                int tries = 0;
                while (++tries <10 && Interlocked.CompareExchange(ref _storeRequestCount, 0, 0) >0)
                    Thread.Sleep(100);

                EnsureProcessingRunning();

                RealtimeDeviceDisplayStatus.Clear();
            }
        }

        /// <summary>
        /// Unlike Stop, the token is not cancelled; a running loop exits at its next _isRunning
        /// check. Clearing _isFirstInit makes the next Start use the 1000 ms delay.
        /// </summary>
        public override void Pause()
        {
            lock (_syncLock)
            {
                _isRunning = false;
                _isFirstInit = false;

                _processingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                EnsureProcessingRunning();

                RealtimeDeviceDisplayStatus.Set("Paused", Colors.Orange);
            }
        }

        /// <summary>
        /// Arms the error timer only in asynchronous mode, when the channel is paused or the device
        /// running, and when at least one alert threshold is positive. Trigger timestamps are reset
        /// to now so each alert measures from the arming. Minutes convert to milliseconds; for
        /// example, 5 gives 300000 for both due time and period.
        /// </summary>
        private void EnsureProcessingRunning()
        {
            if (!Configuration.IsSynchronous
                && (MessageChannel.Status == ChannelState.Paused || MessageDevice.Status == ChannelState.Running)
                && (Configuration.GenerateErrorQueuedMessageOlderThanXMinutes > 0 
                    || Configuration.GenerateErrorNoMessagesProcessedInMinutes > 0 
                    || Configuration.GenerateErrorNoMessagesQueuedInMinutes > 0))
            {
                _messageErrors.ResetErrorTriggers();
                _errorTimer.Change(Configuration.MinimumTimeBetweenErrorConditionsCheckInMinutes*60*1000, Configuration.MinimumTimeBetweenErrorConditionsCheckInMinutes*60*1000);
            }
            else
            {
                _errorTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public RepositoryProxy RepositoryProxy => _repositoryProxy;

        public bool StoreProcessingHistoryForErrorMessagesOnly => Configuration.StoreProcessingHistoryForErrorMessagesOnly;
        public bool StoreMessageChanges => Configuration.TrackMessageChanges;

        #region Process Messages

        //
        // Results from the processing completed on the event channel.
        //
        [EventSubscription("topic://MessageChannel/AfterDeviceProcessMessage")]
        public void OnProcessingEvent(object sender,  ProcessingEventArgs args)
        {
            // Only synchronous mode stores here. For each processing event that reports an error
            // or completion, results are stored unless the context was cancelled.
            if (Configuration.IsSynchronous)
            {
                if (args.HasError || args.ProcessingCompleted)
                {
                    var context  = (MessageContext) args.MessageContext;
                    if (context.Canceled)
                        return;
                    LogProcessedMessage(context);

                    // Wait blocks the event thread until the store ends; a failed store surfaces
                    // here as an AggregateException.
                    _repositoryProxy.StoreResults(DeviceKey, context, ProcessingHasHistory(context), Configuration.CompressionType, _cancellationTokenSource.Token).Wait();
                }
            }
        }

        public override async Task ProcessMessageAsync(IMessageContext icontext, CancellationToken cancellationToken)
        {
            // Synchronous mode records a result slot for this device when change tracking applies,
            // saves the message and lets the pipeline continue.
            MessageContext context = (MessageContext)icontext;

            if (Configuration.IsSynchronous)
            {
                if (StoreMessageChanges && MessageDevice.MessageChannel.HasDevicesThatModifyMessages)
                    context.AddProcessingResult(DeviceKey);

                context.SaveMessage();
                return; 
            }

            // A message counts as processed when any earlier device left events or an outbound
            // message in the history.
            bool processingCompleted = context.ExecutionHistory.Any(e => e.Events.Count > 0 || e.OutboundMessage != null);

            // Halts the rest of the pipeline; the dequeue loop replays the message through the
            // channel later.
            context.StopProcessing = true;
            if (Logger.IsTraceEnabled)
                Logger.Trace("Queueing message");
            
            // Queued with CancellationToken.None, so Stop does not abandon a queue write in
            // progress.
            await _repositoryProxy.QueueMessageAsync(context, MessageDevice.DeviceEntity.DeviceKey, processingCompleted, Configuration.CompressionType,CancellationToken.None).ConfigureAwait(false);

            // Records the queue time that the no-messages-queued alert measures from.
            _messageErrors.EraseErrorTrigger();

            // Pulls a long empty-queue sleep forward to 1 second when no run is active and no
            // wakeup is already pending. For example, with EmptyQueueSleepTime 30000 and a message
            // queued 2 s into the sleep, processing starts near 3 s instead of 30 s.
            if (_isRunning && Configuration.PreemptEmptyQueueSleepTime && !_sleepCanceled &&  Interlocked.CompareExchange(ref _forceImmediateProcessingCount, 0, 0) == 0)
            {
                _sleepCanceled = true;
                _processingTimer.Change(1000, Timeout.Infinite);
            }

            if (Logger.IsTraceEnabled)
                Logger.Trace("Finished Queueing message");
        }

        /// <summary>
        /// Processing timer callback.
        /// </summary>
        private void EnsureProcessingRunning(Object o)
        {
            ProcessMessages();
        }

        /// <summary>
        /// Error timer callback; it runs on a timer thread, which is why MessageErrors locks its
        /// state.
        /// </summary>
        private void CheckForErrorConditions(Object o)
        {
            _messageErrors.CheckForErrorMessagesOlderThan();
        }

        // Returns true when the queue is disabled by the throttling schedule
        private bool CheckIfCurrentlyBetweenScheduledIntervals(DateTime now, out int sleepTimeout)
        {
            // Outside a throttle window, the caller sleeps the normal intra-message delay.
            sleepTimeout = Configuration.IntraMessageDelayInMilliseconds;

            if (Configuration.ScheduleThrottling)
            {
                TimeSpan timeOfDay = now.TimeOfDay;
                bool inScheduledInterval = false;
                // A window whose start is not after its end is inclusive at both ends. Otherwise
                // it wraps midnight: with start 22:00 and end 06:00, 23:30 and 05:00 are inside
                // and 12:00 is outside.
                if (Configuration.IntraMessageDelayStartTime <= Configuration.IntraMessageDelayEndTime)
                {
                    if (timeOfDay >= Configuration.IntraMessageDelayStartTime && timeOfDay <= Configuration.IntraMessageDelayEndTime)
                        inScheduledInterval = true;
                }
                else if (timeOfDay >= Configuration.IntraMessageDelayStartTime || timeOfDay <= Configuration.IntraMessageDelayEndTime)
                {
                    inScheduledInterval = true;
                }

                if (inScheduledInterval)
                {
                    if (Configuration.ScheduledQueueDisabled)
                    {
                        // A disabled window sleeps at least 300000 ms; with EmptyQueueSleepTime
                        // 30000 the result is 300000, and with 600000 it is 600000.
                        sleepTimeout = Math.Max(Configuration.EmptyQueueSleepTime, 300000);
                        RealtimeDeviceDisplayStatus.Set("Throttle: Queue Disabled", Colors.Orange);
                        return true;
                    }

                    sleepTimeout = Configuration.ScheduledIntraMessageDelayInMilliseconds;
                    // Rewrites the status only when it is empty or the delay changed, so the
                    // status is not reset after every message.
                    if (string.IsNullOrEmpty(RealtimeDeviceDisplayStatus.Text) || _lastThrottleDelay != sleepTimeout)
                    {
                        _lastThrottleDelay = sleepTimeout;
                        RealtimeDeviceDisplayStatus.Set(string.Format("Throttle: {0}ms", sleepTimeout), Colors.Orange);
                    }
                    return false;
                }
            }

            // Throttling off or outside the window clears the status on every call, including
            // between messages.
            RealtimeDeviceDisplayStatus.Clear();
            return false;
        }

        #region ProcessMessages (async)
        /// <summary>
        /// Async void started from the timer callback; every exception is caught inside, and each
        /// exit picks the next timer due time through sleepTimeout.
        /// </summary>
        private async void ProcessMessages()
        {
            CancellationToken cancellationToken = _cancellationTokenSource.Token;
            int sleepTimeout = Configuration.EmptyQueueSleepTime;
            // Starts true so the finally block can trace even if the loop never ran.
            bool isTraceEnabled = true;

            try
            {
                // Each entry increments and the finally block decrements. If run A holds the count
                // at 1 and the timer starts B, B raises it to 2 and returns, and B's decrement
                // leaves 1, so B does not rearm. A's decrement reaches 0 and A rearms.
                if (Interlocked.Increment(ref _forceImmediateProcessingCount) > 1)
                    return;

                // Keeps dequeuing batch after batch while messages remain, the device runs and the
                // channel is running.
                while (_isRunning && MessageChannel.Status == ChannelState.Running && !cancellationToken.IsCancellationRequested)
                {
                    isTraceEnabled = MessageChannel.Logger.IsEnabled(EventSeverity.Trace);

                    // In a disabled window the run ends with the five-minute-or-longer sleep set
                    // above.
                    if (CheckIfCurrentlyBetweenScheduledIntervals(DateTime.Now, out sleepTimeout))
                        return;

                    // Check if there are any pending StoreRequests
                    int pendingStoreRequests = Interlocked.CompareExchange(ref _storeRequestCount, 0, 0);
                    // Background stores from earlier messages are still in flight. The loop waits
                    // 100 ms once, and if any remain it ends the run and retries in 5 seconds
                    // rather than dequeuing more.
                    if (pendingStoreRequests > 0)
                    {
                        if (isTraceEnabled)
                            Logger.TraceFormat("There are {0} pending store requests.", pendingStoreRequests);

                        await Task.Delay(100);

                        if (Interlocked.CompareExchange(ref _storeRequestCount, 0, 0) > 0)
                        {
                            sleepTimeout = 5000;
                            return;
                        }
                    }

                    if (isTraceEnabled)
                        Logger.TraceFormat("Dequeing {0} messages", Configuration.BatchSize);

                    // Dequeue ignores cancellation; Stop takes effect at the next checks in the
                    // loop.
                    List<Message> messages = await _repositoryProxy.DequeueMessages(MessageDevice.DeviceEntity.DeviceKey, Configuration.BatchSize, CancellationToken.None).ConfigureAwait(false);
                    
                    if (isTraceEnabled)
                        Logger.TraceFormat("Finished Dequeuing {0} messages", messages.Count);

                    // An empty batch sleeps the full empty-queue time. It also stamps the
                    // last-context-modified time, which holds off the old-message alert while
                    // within its threshold.
                    if (messages.Count == 0)
                    {
                        sleepTimeout = Configuration.EmptyQueueSleepTime;
                        _messageErrors.IncreaseErrorTriggers(DateTime.UtcNow);
                        return;
                    }

                    // Zeroes the per-day error count on the first non-empty batch of a new local
                    // date.
                    DateTime modifiedDate = DateTime.Today;
                    if (modifiedDate != _errorDateReset)
                    {
                        _errorDateReset = modifiedDate;
                        Interlocked.Exchange(ref _errorCount, 0);
                    }

                    for (int processedCount = 0; processedCount < messages.Count; processedCount++)
                    {
                        if (!_isRunning)
                            return;

                        isTraceEnabled = MessageChannel.Logger.IsEnabled(EventSeverity.Trace);

                        var dequeTime = DateTime.Now;
                        // Each dequeued message gets a fresh context bound to this channel.
                        MessageContext processingContext = new MessageContext(MessageDevice.MessageChannel, messages[processedCount]);
                        DeviceHistory deviceHistory = null;

                        if (StoreMessageChanges && MessageDevice.MessageChannel.HasDevicesThatModifyMessages)
                            deviceHistory = processingContext.AddProcessingResult(DeviceKey);

                        messages[processedCount] = null; // allow garbage collection

                        try
                        {
                            if (isTraceEnabled)
                                Logger.TraceFormat("Calling ProcessNextAsync on {0}({1})", MessageDevice.Device.GetType().Name, MessageDevice.DeviceEntity.DeviceKey);
                            // Hands the context to the channel with this device as the starting
                            // point.
                            await MessageDevice.MessageChannel.ProcessNextAsync(MessageDevice, processingContext).ConfigureAwait(false);
                            if (isTraceEnabled)
                                Logger.TraceFormat("Finished ProcessNextAsync on {0}({1}). QueueType = {2}. Canceled = {3}", MessageDevice.Device.GetType().Name, MessageDevice.DeviceEntity.DeviceKey, processingContext.QueueType, processingContext.Canceled);

                            // A cancelled context ends the whole run: that message and the rest of
                            // the batch are not stored here, and the next attempt waits
                            // EmptyQueueSleepTime.
                            if (processingContext.Canceled)
                            {
                                sleepTimeout = Configuration.EmptyQueueSleepTime;
                                return;
                            }

                            // Feeds the alert tracker the message's modified time and the time of
                            // processing.
                            _messageErrors.IncreaseErrorTriggers(processingContext);
                            LogProcessedMessage(processingContext);
                        }
                        catch (Exception e)
                        {
                            // Cancellations reach the outer catch, which does not log them. Other
                            // failures become error events on this device's history, or on the
                            // context's own DeviceHistory, and the message is still stored below.
                            if (e is OperationCanceledException)
                                throw;

                            if (deviceHistory == null)
                                deviceHistory = processingContext.DeviceHistory;

                            deviceHistory.Events.AddEvent(EventSeverity.Error, e);
                        }

                        // The count rises before each store of any kind, and each store's
                        // continuation lowers it.
                        int concurrentStoreRequests = Interlocked.Increment(ref _storeRequestCount);
                        if (processingContext.DelayCommit)
                        {
                            // With DelayCommit the store is wrapped in CommitTask rather than run
                            // now. The count stays raised until that store's continuation, so the
                            // next batch waits for it. A fault is rethrown to whoever awaits the
                            // task.
                            processingContext.CommitTask = async () =>
                            {
                                CheckForErrorMessages(processingContext);
                                await _repositoryProxy.StoreResults(DeviceKey, processingContext, ProcessingHasHistory(processingContext), Configuration.CompressionType, CancellationToken.None).ContinueWith(t => { Interlocked.Decrement(ref _storeRequestCount); t.GetAwaiter().GetResult(); }, TaskContinuationOptions.ExecuteSynchronously);
                            };
                        }
                        else
                        {
                            CheckForErrorMessages(processingContext);

                            // The store is awaited when concurrency exceeds the limit, when the
                            // message is large, or when it is the last of the batch. With a limit
                            // of 4 and three stores pending, the fourth makes 4 and runs in the
                            // background; a fifth makes 5 and is awaited.
                            if (concurrentStoreRequests > _storeRequestThreadsLimit ||
                                processingContext.MessageEntity.MessageSize >= LOB_MESSAGE_SIZE ||
                                processedCount == messages.Count - 1)
                            {
                                await _repositoryProxy.StoreResults(DeviceKey, processingContext, ProcessingHasHistory(processingContext), Configuration.CompressionType, _cancellationTokenSource.Token).ContinueWith(t => { Interlocked.Decrement(ref _storeRequestCount); t.GetAwaiter().GetResult(); }, TaskContinuationOptions.ExecuteSynchronously);
                            }
                            else
                            {
                                // Background store: its fault is logged in the continuation and
                                // not rethrown, so the loop goes on.
                                _repositoryProxy.StoreResults(DeviceKey, processingContext, ProcessingHasHistory(processingContext), Configuration.CompressionType, _cancellationTokenSource.Token).ContinueWith(t => { Interlocked.Decrement(ref _storeRequestCount); if (t.IsFaulted) Logger.ErrorFormat(5038, "Unexpected Error: {0}", t.Exception); }, TaskContinuationOptions.ExecuteSynchronously);
                            }
                        }

                        // Throttle state is judged at the time this message was dequeued, and the
                        // delay also applies after the last message before the next dequeue.
                        if (CheckIfCurrentlyBetweenScheduledIntervals(dequeTime, out sleepTimeout))
                            return;

                        if (sleepTimeout > 0)
                        {
                            if (isTraceEnabled)
                                Logger.TraceFormat("Sleeping before processing next message. SleepTimeout = {0}", sleepTimeout);

                            // Delays above 10 ms can be cut short by Stop's cancellation; shorter
                            // ones block the thread.
                            if (sleepTimeout > 10)
                                await Task.Delay(sleepTimeout, cancellationToken);
                            else
                                Thread.Sleep(sleepTimeout); // Small values can actually sleep a lot longer due to thread overhead issues
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any escaped exception makes the next run wait EmptyQueueSleepTime; cancellations
                // are not logged.
                sleepTimeout = Configuration.EmptyQueueSleepTime;
                if (!(e is OperationCanceledException))
                    Logger.ErrorFormat(5038, "Unexpected Error: {0}", e);
            }
            finally
            {
                // Only the last active entry rearms the timer, and it does so under _syncLock and
                // only when not stopped or cancelled. Clearing _sleepCanceled lets newly queued
                // messages pull this sleep forward again.
                if (Interlocked.Decrement(ref _forceImmediateProcessingCount) == 0)
                {
                    if (isTraceEnabled)
                        Logger.TraceFormat("Exiting ProcessMessages. SleepTimeout = {0}. IsRunning = {1}", sleepTimeout, _isRunning);
                    lock (_syncLock)
                    {
                        if (_isRunning && !cancellationToken.IsCancellationRequested)
                        {
                            _processingTimer.Change(sleepTimeout, Timeout.Infinite);
                            _sleepCanceled = false;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// When change tracking applies, records on this device's history entry either a diff
        /// against the original serialized message or the full current message. It is a no-op when
        /// tracking is off, when the size limit is 1000 or less, when the device has no history
        /// entry, or when no original exists.
        /// </summary>
        private void LogProcessedMessage(MessageContext context)
        {
            DiffResults diffResults;
            DeviceHistory history;

            if (!StoreMessageChanges || !MessageDevice.MessageChannel.HasDevicesThatModifyMessages)
                return;

            if (_maxLogMessageSize <= 1000)
                return;

            // Store the diff
            history = context.ExecutionHistory.FirstOrDefault(e => e.DeviceKey == DeviceKey);
            if (history == null)
                return;

            string originalSerializedMessage = context.MessageEntity.OriginalSerializedMessage;
            if (originalSerializedMessage == null || context.OriginalMessage == null)
                return;

            var sp = Stopwatch.StartNew();

            try
            {
                // Use Differ if the original and current message types are the same.

                Type originalType = context.OriginalMessage.GetType();
                Type currentType = context.Message.GetType();

                Type t = null;
                // Serializes the current message; t receives the type the factory reports, which
                // is stored with the full content.
                string content = MessageChannel.MessageFactory.Serialize(context.Message, ref t);

                // Perform diff on Messages if message types are the same.
                if (originalType == currentType && _increaseDiffThreshold > 0)
                {
                    Logger.Trace("Performing Message differencing");

                    string diff;
                    diffResults = _messageDiffer.CreateDiff(originalSerializedMessage, content, out diff);

                    // Equal strings store nothing; the finally block still records elapsed time.
                    if (diffResults == DiffResults.StringsEqual)
                        return; // Same message could happen if a device adds then removes a data element for instance

                    // Only store the diff when it is smaller than two thirds of the original message

                    if (diffResults == DiffResults.DiffSuccess && diff.Length < originalSerializedMessage.Length * 2 / 3)
                    {
                        Interlocked.Increment(ref _increaseDiffThreshold);
                        var info = new DiffInfo();
                        info.diff = diff;
                        string serialized = Serialization.Serialize(info);
                        history.SetOutboundMessage(DiffInfoType, serialized);
                        return;
                    }
                    Interlocked.Decrement(ref _increaseDiffThreshold);
                }

                Logger.Trace("Storing Modified Message");
                // Cannot diff messages
                if (content.Length > _maxLogMessageSize)
                {
                    var newmessage = string.Format("Full message too large to display ({0}MB). Partial message shown below\n {1}...", content.Length/1000d/1000d, content.Substring(0, _maxLogMessageSize));
                    history.SetOutboundMessage(typeof(StringMessageFactory), newmessage);
                }
                else
                {
                    history.SetOutboundMessage(t, content);
                }
            }
            catch (Exception e)
            {
                // Failures are kept on this history entry as a warning and logged, and are not
                // thrown to the processing loop.
                const int curMessage = 5716;
                var message = $"Unexpected Error: {e.GetExceptionChain()}";
                history.Events.AddEvent(EventSeverity.Warning, message);
                Logger.Warn(curMessage, message);
            }
            finally
            {
                // Overwrites the entry's elapsed time with the time spent in this method, on every
                // exit path of the try block.
                history.ElapsedTime = sp.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Counts messages ending in the error queue for today. With a threshold of 50, an error is
        /// logged at the 50th, 100th, 150th and later multiples; a threshold of 0 or less turns
        /// this off.
        /// </summary>
        private void CheckForErrorMessages(MessageContext context)
        {
            if (context.QueueType != QueueType.Error)
                return;
            int count = Interlocked.Increment(ref _errorCount);
            // Generate notification based upon number of errors per day
            if (Configuration.GenerateErrorMoreThanXErrorsPerDay > 0 && count % Configuration.GenerateErrorMoreThanXErrorsPerDay == 0)
                Logger.ErrorFormat(5100, "{0} errors have occurred today. Trigger level set to {1} errors/day", count, Configuration.GenerateErrorMoreThanXErrorsPerDay);
        }

        /// <summary>
        /// Decides whether history is stored with the result. By default that means any device left
        /// events or an outbound message; in error-only mode, any device logged an error.
        /// </summary>
        public bool ProcessingHasHistory(MessageContext context)
        {
            return !Configuration.StoreProcessingHistoryForErrorMessagesOnly
                ? context.ExecutionHistory.Any(e => e.Events.Count > 0 || e.OutboundMessage != null)
                : context.ExecutionHistory.Any(e => e.Events.HasErrors);
        }
        #endregion  Process Messages

        #region Db Commands

        [AllowInvocation]
        public async Task InsertMessagesAsync(List<Message> messages)
        {
            // Queues messages one at a time in list order under this device's key; a failure stops
            // the loop and leaves the rest unqueued.
            foreach (var m in messages)
            {
                await _repositoryProxy.QueueMessageAsync(m, DeviceKey);
            }
        }

        [AllowInvocation]
        public async Task<MessageQueryResponse> QueryMessagesAsync(MessageQueryRequest query)
        {
            // The repository query is synchronous, so it runs on a thread-pool thread to keep
            // callers from blocking.
            return await Task.Run(() =>  _repositoryProxy.QueryMessages(query));
        }

        [AllowInvocation]
        public async Task<Message> GetMessageDetailAsync(long messageId)
        {
            return await _repositoryProxy.GetMessageDetailAsync(DeviceKey, messageId);
        }

        [AllowInvocation]
        public async Task<int> ChangeMessageStatusAsync(IList<long> messages, QueueType status)
        {
            return await _repositoryProxy.ChangeMessageStatusAsync(DeviceKey, messages, status);
        }
        
        [AllowInvocation]
        public async Task BulkChangeMessageStatusAsync(QueueType fromStatus, DateTime? startDate, DateTime? endDate, QueueType toStatus)
        {
            // Note the argument order: the proxy takes the dates first, then the from and to
            // statuses.
            await _repositoryProxy.ChangeMessageStatusAsync(DeviceKey, startDate, endDate, fromStatus, toStatus);
        }

        [AllowInvocation]
        public async Task CopyQueueMessagesByQueryAsync(MessageQueryRequest queryParameters, Guid destinationQueueDeviceKey)
        {
            // Unlike the by-id variant, this device's key is not passed; which messages are copied
            // rests on queryParameters.
            await _repositoryProxy.ForwardMessagesAsync(queryParameters, destinationQueueDeviceKey);
        }

        [AllowInvocation]
        public async Task CopyQueueMessagesByMessageIdAsync(IList<long> messageIds,  Guid destinationDeviceKey)
        {
            await _repositoryProxy.ForwardMessagesAsync(DeviceKey, messageIds, destinationDeviceKey);
        }

        [AllowInvocation]
        public async Task<List<ProcessingHistory>> GetProcessingHistoriesAsync(List<long> messageIds)
        {
            return await _repositoryProxy.GetProcessingHistoriesAsync(messageIds);
        }

        [AllowInvocation]
        public async Task PurgeMessagesAsync(IList<QueueType> statuses, int olderThanXDays)
        {
            await _repositoryProxy.PurgeMessagesAsync(DeviceKey, statuses, olderThanXDays);
        }

        [AllowInvocation]
        public async Task PurgeMessageListAsync(IList<long> messageIds)
        {
            await _repositoryProxy.PurgeMessagesAsync(DeviceKey, messageIds);
        }

        [AllowInvocation]
        public Tuple<int,bool> GetDeviceMessageRetentionInDays()
        {
            // Returns the retention days together with whether that value is the default.
            bool isDefault;
            int msgDays = _repositoryProxy.GetDeviceMessageRetentionInDays(DeviceKey, out isDefault);
            return new Tuple<int, bool>(msgDays, isDefault);
        }

        [AllowInvocation]
        public void UpdateDeviceMessageRetentionInDays(int? numberOfDays)
        {
           _repositoryProxy.UpdateDeviceMessageRetentionInDays(DeviceKey, numberOfDays);
        }        
        #endregion

        /// <summary>
        /// Holds the timestamps behind the three alerts. Processing paths write them and the error
        /// timer reads them, all under _lock.
        /// </summary>
        private class MessageErrors
        {
            private readonly object _lock = new object();
            /// <summary>
            /// Modified time of the most recently processed message. It stays null until a message
            /// is processed, unless it is fetched from the repository while the device is stopped.
            /// </summary>
            private DateTime? _oldestQueuedMessageDateTime;
            private DateTime? _lastQueuedMessageDateTime;
            /// <summary>
            /// Stamped on empty dequeues; the old-message alert is skipped while this stamp is
            /// within its threshold.
            /// </summary>
            private DateTime _lastContextModifiedDateTime;
            private DateTime _lastProcessedMessageDateTime;
            private DateTime _lastMessageCheckDateTime;
            private readonly QueueDevice _device;

            public MessageErrors(QueueDevice device)
            {
                _device = device;
            }

            public void IncreaseErrorTriggers(MessageContext context)
            {
                lock (_lock)
                {
                    _oldestQueuedMessageDateTime = context.MessageEntity.ModifiedDateTime;
                    _lastProcessedMessageDateTime = DateTime.UtcNow;
                }
            }

            // Used to set the Last Context Modified Time
            public void IncreaseErrorTriggers(DateTime lastContextModifiedDateTime)
            {
                lock (_lock)
                {
                    _lastContextModifiedDateTime = lastContextModifiedDateTime;
                }
            }

            /// <summary>
            /// Does nothing when the no-messages-queued alert is off.
            /// </summary>
            public void EraseErrorTrigger()
            {
                if (_device.Configuration.GenerateErrorNoMessagesQueuedInMinutes <= 0)
                    return;
                lock (_lock)
                {
                    _lastQueuedMessageDateTime = DateTime.UtcNow;
                }
            }

            public void ResetErrorTriggers()
            {
                lock (_lock)
                {
                    // Every timestamp moves to now, including the last check time, so the first
                    // check after arming measures a full interval.
                    _lastQueuedMessageDateTime = _lastMessageCheckDateTime = _lastContextModifiedDateTime = _lastProcessedMessageDateTime = DateTime.UtcNow;
                }
            }

            public void CheckForErrorMessagesOlderThan()
            {
                lock (_lock)
                {
                    // Returns without touching the check time when all three alerts are off.
                    if (_device.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes <= 0 && _device.Configuration.GenerateErrorNoMessagesProcessedInMinutes <= 0 && _device.Configuration.GenerateErrorNoMessagesQueuedInMinutes <= 0)
                        return;

                    var currentTime = DateTime.UtcNow;
                    var checkDuration = currentTime.Subtract(_lastMessageCheckDateTime);

                    // Whole minutes since the last check: with a minimum of 5, a check at 3
                    // minutes returns before the try block, so the last-check time is not updated.
                    if (Math.Abs((int) checkDuration.TotalMinutes) < _device.Configuration.MinimumTimeBetweenErrorConditionsCheckInMinutes)
                        return;  // Don't check or reset

                    try
                    {
                        double i;
                        // Fires only once a queue time is known. With a threshold of 60 and the
                        // last queue 75 minutes ago it logs, and it keeps logging on each check
                        // until something is queued.
                        if (_device.Configuration.GenerateErrorNoMessagesQueuedInMinutes > 0 && _lastQueuedMessageDateTime.HasValue)
                        {
                            i = (currentTime - _lastQueuedMessageDateTime.Value).TotalMinutes;
                            if (i >= _device.Configuration.GenerateErrorNoMessagesQueuedInMinutes)
                                _device.Logger.ErrorFormat(5099, "No messages queued in {0:N0} minute(s)", i);
                        }

                        if (_device.Configuration.GenerateErrorNoMessagesProcessedInMinutes > 0)
                        {
                            i = (currentTime - _lastProcessedMessageDateTime).TotalMinutes;
                            if (i >= _device.Configuration.GenerateErrorNoMessagesProcessedInMinutes)
                                _device.Logger.ErrorFormat(5729, "No messages processed in {0:N0} minute(s)", i);
                        }

                        // The remaining steps handle only the old-message alert.
                        if (_device.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes <= 0)
                            return; // Done

                        // Err on the side of caution and notify folks if the last context modification was older than the threshold.
                        var lastModifiedMinutes = currentTime.Subtract(_lastContextModifiedDateTime);
                        if (lastModifiedMinutes.TotalMinutes < _device.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes)
                            return; // Done

                        // The repository is asked for the oldest queued time only when none is
                        // known and the device is not running.
                        if (!_oldestQueuedMessageDateTime.HasValue && !_device._isRunning) // Not running and we don't have an oldest message
                        {
                            try
                            {
                                _oldestQueuedMessageDateTime = _device._repositoryProxy.GetOldestQueueMessageDateTime(_device.DeviceKey);
                            }
                            catch (Exception e)
                            {
                                _device.Logger.ErrorFormat(5505, "Could not determine the oldest queued message for device {0}. {1}", _device.DeviceKey, e.GetExceptionChain());
                                // A failed lookup is logged and ends the check; the finally block
                                // still records the check time.
                                return; // Fail 
                            }
                        }

                        if (!_oldestQueuedMessageDateTime.HasValue)
                            return; // Done

                        var age = currentTime.Subtract(_oldestQueuedMessageDateTime.Value);
                        i = age.TotalMinutes;
                        if (i < _device.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes)
                            return; // Done

                        // Ages over 60 minutes are shown in hours, so 150 minutes reads 2.5 hours.
                        var ageString = i > 60 ? string.Format("Actual age = {0:N1} hours", i/60) : string.Format("Actual age = {0:N1} minutes", i);
                        _device.Logger.ErrorFormat(5440, "Channel '{0}' has queued message(s) which are at least {1} minutes old. ({2}).", _device.MessageChannel.ChannelName, _device.Configuration.GenerateErrorQueuedMessageOlderThanXMinutes, ageString);
                    }
                    finally
                    {
                        // Every path past the interval gate records this check time, so the next
                        // check waits a full interval.
                        _lastMessageCheckDateTime = currentTime;
                    }
                }
            }
        }
    }
}
