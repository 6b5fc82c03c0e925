/*
 * Runs the channels of one execution group inside a worker process and answers the server's
 * requests to refresh, update, start or stop channels and devices, call device methods and collect
 * statistics. RefreshChannels compares the running channels stored in the database with the
 * in-memory channels dictionary. It sorts them into channels to stop, channels to reload and
 * channels to start, and runs each job on the private task factory. Every state change on a
 * channel runs under that channel's AsyncLock, while changes to the dictionary itself are made
 * under lock(channels). A one-shot timer heartbeat keeps this process registered with the process
 * manager over a named-pipe duplex connection and reconnects when it fails. StartExecutionGroup
 * builds the manager, starts it and then blocks on a named mutex; once that wait ends, it stops
 * the manager and exits the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share.Entity;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;
using Alrora.Share.ServiceInterfaces.RoutingService.DTO;
using Alrora.Share.Threading;

namespace Alrora.WcfService
{
    /// <summary>
    /// The instance is passed as the callback object of the duplex client in HeartBeatRestart, so
    /// WCF may dispatch callback calls on several threads at once; that is why the shared
    /// dictionary and each channel's state are guarded by locks.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ChannelManager : IStartable, IChannelManager, IErrorHandler, IEndpointBehavior
    {
        private static readonly ILogger loggr = LogManager.GetLogger("Alrora.WcfService.ChannelManager");
        private readonly Guid _executionGroupKey;
        private readonly Guid _serversKey;
        /// <summary>
        /// Keyed by channel key. Entries are added here but never removed, so a stopped channel
        /// keeps its entry and can be restarted by a later refresh.
        /// </summary>
        private readonly Dictionary<Guid, MessageChannelDomain> channels = new Dictionary<Guid, MessageChannelDomain>();
        /// <summary>
        /// HideScheduler makes code inside these tasks see TaskScheduler.Default as current, so
        /// tasks they start themselves do not queue on the scheduler below.
        /// </summary>
        private readonly TaskFactory factory;
        private readonly ThreadPriorityScheduler scheduler = new ThreadPriorityScheduler(ThreadPriority.Normal, 20);
        private readonly Timer _heartBeat;
        private const int SHUTDOWN_WAIT_MS = 10000;
        private const int HEARTBEAT_WAIT_MS = 30000;
        private const string StatisticsPluginClassName = "STATISTICS_PLUGIN_CLASS_NAME";
        /// <summary>
        /// Static, so it is shared by all instances; once it is set, UpdateStatusRunning does
        /// nothing and UpdateStatusStopping no longer reports to ChannelMethods.
        /// </summary>
        private static bool serviceShuttingDown;
        /// <summary>
        /// Replaced on each successful reconnect in HeartBeatRestart; HeartBeat() closes the
        /// callback client but leaves this reference set.
        /// </summary>
        private IProcessManager processManager;
        private DuplexClientBase<IProcessManager> processCallback;

        /// <summary>
        /// Pairs a MessageChannel with its AppDomain and a per-channel async lock. Every
        /// construction in this class passes a null AppDomain.
        /// </summary>
        private class MessageChannelDomain
        {
            private readonly AsyncLock m_Lock = new AsyncLock();

            public MessageChannelDomain(MessageChannel messageChannel, AppDomain appDomain)
            {
                MessageChannel = messageChannel;
                AppDomain = appDomain;
            }

            /// <summary>
            /// Set to UtcNow when a channel enters Stopping or Starting and again when it reaches
            /// Running.
            /// </summary>
            public DateTime StateChangeDateTimeUtc { get; set; }
            public MessageChannel MessageChannel { get; private set; }
            public AppDomain AppDomain { get; private set; }
            public AsyncLock Lock
            {
                get { return m_Lock; }
            }
        }

        /// <summary>
        /// Only builds state; nothing runs until Start arms the heartbeat and starts the first
        /// refresh.
        /// </summary>
        public ChannelManager(Guid applicationServerKey, Guid executionGroupKey)
        {
            loggr.DebugFormat("Starting Channel Manager for executiongroup: {0}", executionGroupKey);

            _serversKey = applicationServerKey;
            _executionGroupKey = executionGroupKey;

            factory = new TaskFactory(CancellationToken.None, TaskCreationOptions.HideScheduler, TaskContinuationOptions.None, scheduler);
            // Static assignment, so the resolver sees the group key of the most recently
            // constructed manager.
            AssemblyResolver.ExecutionGroupKey = executionGroupKey;
            // Created without a due time; Start arms it and each callback re-arms it.
            _heartBeat = new Timer(HeartBeat);
        }

        public Guid ExecutionGroupKey { get { return _executionGroupKey; } }

        public void Start()
        {
            // The first refresh runs in the background; Start returns without waiting for it or
            // observing its failures.
            Task.Run(async () => await RefreshChannels());
            // The first beat registers this worker with the server's process manager at once.
            _heartBeat.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// The order matters: the flag is set first so that channels stopped here are not reported
        /// back as state changes, and the process unregisters only after the channels have had up
        /// to 10 s to stop.
        /// </summary>
        public void Stop()
        {
            try
            {
                serviceShuttingDown = true;
                _heartBeat.Change(Timeout.Infinite, Timeout.Infinite);
                List<MessageChannelDomain> activeChannels;
                // Takes a snapshot under the lock so the stop tasks do not enumerate the
                // dictionary while other threads add to it.
                lock (channels)
                    activeChannels = channels.Values
                        .Where(q => q.MessageChannel.Status != ChannelState.Stopped).ToList();
                ChannelMethods.Instance.ShuttingDown();
                // Waits at most SHUTDOWN_WAIT_MS in total across all channels; stops still running
                // after that go on without being awaited.
                Task.WaitAll(activeChannels.Select(q => ChannelStopTask(q)).ToArray(), SHUTDOWN_WAIT_MS);
                // This overload unregisters the process and closes the callback client; it does
                // not send a heartbeat.
                HeartBeat();
            }
            catch (Exception ex)
            {
                loggr.ErrorFormat(5180, "Error trying to Stop a MessageChannelManager: Group Key [{0}]: Faults [{1}]", _executionGroupKey, ex);
            }
        }

        /// <summary>
        /// Timer callback. A healthy beat re-registers and schedules the next one in 30 s. With no
        /// connection, the throw takes the catch path, which reconnects and retries in 3 s.
        /// Example: the first beat after Start finds processManager null, so it reconnects at once
        /// and beats again 3000 ms later.
        /// </summary>
        private void HeartBeat(object state)
        {
            var nextWait = HEARTBEAT_WAIT_MS;

            try
            {
                if (processManager == null)
                {
                    // try and reconnecto to the service again - service may have recycled.
                    nextWait = 3000;
                    throw new Exception();
                }
                // A failure here, such as a faulted pipe, also goes to the catch, which reconnects
                // while keeping the 30 s wait.
                processManager.RegisterProcess(new ProcessRegisterRequest(ExecutionGroupKey));
            }
            catch (Exception exc)
            {
                loggr.WarnFormat(5470, "HeartBeat Faulted. Reason: [{0}]", exc.GetExceptionChain(false));
                // try and reconnecto to the service again - service may have recycled.
                HeartBeatRestart();
            }
            finally
            {
                // The timer is one-shot (period Timeout.Infinite), so each callback re-arms it exactly once,
                // even after a fault.
                _heartBeat.Change(nextWait, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Best-effort teardown: any unregister failure is swallowed and close failures are only
        /// logged, so both the restart path and Stop can call it without guarding.
        /// </summary>
        private void HeartBeat()
        {
            if (processManager != null)
                try
                {
                    processManager.UnregisterProcess(new ProcessRegisterRequest(ExecutionGroupKey));
                }
                catch
                {
                    // ignored
                }

            if (processCallback == null)
                return;

            try
            {
                if (processCallback.State == CommunicationState.Opened)
                    processCallback.Close();
            }
            catch (Exception exc)
            {
                loggr.DebugFormat("HeartBeat: Callback Close Faulted. Reason: [{0}]", exc.GetExceptionChain(false));
            }
            // Cleared even when Close failed, so the next restart always builds a fresh client.
            processCallback = null;
        }

        /// <summary>
        /// Rebuilds the duplex connection: it tears down the old client, opens a named-pipe client
        /// with this instance as callback, creates the service channel, publishes it through
        /// Initializer.RegisterSingle, registers the process and subscribes to Faulted. Failures
        /// are only logged; the next timer beat retries.
        /// </summary>
        private void HeartBeatRestart()
        {
            try
            {
                HeartBeat();
                var binding = WcfHelpers.CreateNamedPipeBinding();
                processCallback = new ProcessManagerClient(this, binding, new EndpointAddress(Constants.ProcessManagerPipePath));
                processCallback.Open();
                processManager = processCallback.ChannelFactory.CreateChannel();
                Initializer.RegisterSingle(processManager);
                processManager.RegisterProcess(new ProcessRegisterRequest(ExecutionGroupKey));
                loggr.DebugFormat("Handshake with AlroraService Routing Process. PipeName [{0}]", Constants.ProcessManagerPipePath);
                ((ICommunicationObject)processManager).Faulted += ServiceFaulted;
            }
            catch (Exception exc)
            {
                loggr.WarnFormat(5471, "HeartBeatRestart Faulted. Reason: [{0}]", exc.GetExceptionChain(false));
            }
        }

        /// <summary>
        /// Exists only to make the abstract DuplexClientBase constructible with a callback
        /// instance, binding and address.
        /// </summary>
        private class ProcessManagerClient : DuplexClientBase<IProcessManager>
        {
            public ProcessManagerClient(object callbackInstance, Binding binding, EndpointAddress remoteAddress) : base(callbackInstance, binding, remoteAddress) { }
        }

        public void NoOp() { }

        /// <summary>
        /// Runs the change synchronously, then returns an empty response whether or not the device
        /// was found or its lock was taken.
        /// </summary>
        public StartStopDeviceResponse StartStopDevice(StartStopDeviceRequest request)
        {
            HandleStartStopDevice(request);
            return new StartStopDeviceResponse();
        }

        /// <summary>
        /// Collects statistics only from devices whose plugin class name equals the constant,
        /// within channels whose group belongs to repoKey. Channels with no group are skipped.
        /// </summary>
        public List<DeviceStatistic> GetDeviceStatistics(Guid repoKey)
        {
            var deviceStatistics = new List<DeviceStatistic>();

            foreach (var channelDomain in channels.Values)
            {
                if (channelDomain.MessageChannel.ChannelEntity.ChannelGroup == null) continue;
                if (channelDomain.MessageChannel.ChannelEntity.ChannelGroup.RepositoryKey != repoKey) continue;

                foreach (var messageChannel in channelDomain.MessageChannel.Devices.Where(d => d.DeviceEntity.Plugin.PluginClassName == StatisticsPluginClassName))
                {
                    try
                    {
                        // The call is late-bound through dynamic. A result that is null or not a
                        // DeviceStatistic is skipped, and a thrown exception is logged so the
                        // remaining devices are still read.
                        var stats = ((dynamic)messageChannel.Device).GetStatistics() as DeviceStatistic;
                        if (stats == null) continue;

                        // Stamps the owning channel on the result so the caller can group
                        // statistics by channel.
                        stats.ChannelKey = channelDomain.MessageChannel.ChannelKey;
                        deviceStatistics.Add(stats);
                    }
                    catch (Exception exc)
                    {
                        loggr.WarnFormat(5648, exc.GetExceptionChain(false));
                    }
                }
            }
            return deviceStatistics;
        }

        /// <summary>
        /// Blocks the calling thread until the whole refresh, including all stop, reload and start
        /// tasks, has finished; failures surface wrapped in an AggregateException.
        /// </summary>
        public RefreshExecutionGroupResponse RefreshExecutionGroup(RefreshExecutionGroupRequest request)
        {
            RefreshChannels().Wait();

            return new RefreshExecutionGroupResponse();
        }

        /// <summary>
        /// Process entry for one execution group. It requires a named mutex that already exists for
        /// the group, and it keeps the process alive only while it is waiting to acquire that
        /// mutex.
        /// </summary>
        public static void StartExecutionGroup(Guid applicationServerKey, Guid executionGroupKey)
        {
            loggr.DebugFormat("Attempting to Start Execution Group: {0}", executionGroupKey);

            Mutex processMutex;
            try
            {
                // The name is the mutex prefix plus the group key. If no such mutex exists, the
                // method returns before a manager is created.
                processMutex = Mutex.OpenExisting(Constants.ChannelManagerMutexName + executionGroupKey); 
            }
            catch (Exception )
            {

                loggr.ErrorFormat(5017, "Again? Seriously? - Mutex does not exist; Shutting down Channel Manager for executiongroup: {0}", executionGroupKey);
                return;
            }
            var manager = default(ChannelManager);
            try
            {
                manager = new ChannelManager(applicationServerKey, executionGroupKey);
                // Start runs on a pool thread so this thread can go straight to blocking on the
                // mutex.
                Task.Run(() => manager.Start());
                // Returns once this thread acquires the mutex. If the previous owner ended without
                // releasing it, AbandonedMutexException is thrown and ignored; both cases lead to
                // the same shutdown in finally.
                processMutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // ignored
            }
            catch (Exception exc)
            {
                processMutex.Close();
                loggr.Error(5018, exc);
            }
            finally
            {
                // Set here as well as in Stop so that channel stops started in the meantime no
                // longer report state.
                serviceShuttingDown = true;
                if (manager != null)
                {
                    // Runs Stop on another thread so a hung stop cannot block past
                    // SHUTDOWN_WAIT_MS; the process then exits with -1 on timeout or 0 on success.
                    if (!Task.Run(() => manager.Stop()).IgnoreExceptions().Wait(SHUTDOWN_WAIT_MS))
                    {
                        loggr.ErrorFormat(5019, "ChannelManager[{0}] stop timeout. Shutting down", executionGroupKey);
                        Environment.Exit(-1);
                    }
                    Environment.Exit(0);
                }
            }
            
            // Reached only when no manager was created, because both branches above end the
            // process.
            loggr.InfoFormat("ChannelManager[{0}] exiting", executionGroupKey);
        }

        /// <summary>
        /// Applies an administrative device change. Paused stops the device and Running starts it,
        /// and each also sets IsPaused so the choice is kept. Any other target state reloads the
        /// device from the database and updates it in place.
        /// </summary>
        private void HandleStartStopDevice(StartStopDeviceRequest request)
        {
            MessageChannelDomain channelDomain;

            lock (channels)
            {
                // Unknown channel: the request is silently ignored.
                if (channels.TryGetValue(request.ChannelKey, out channelDomain) == false)
                    return;
            }

            var hasLock = false;
            try
            {
                // Unlike the channel stop and start paths, a device change is dropped entirely
                // when the channel lock cannot be taken within 10 s.
                hasLock = channelDomain.Lock.TryEnter(SHUTDOWN_WAIT_MS);

                if (hasLock == false)
                {
                    loggr.ErrorFormat(5563, "AsyncLock could not be locked to start/stop device. Channel [{0}]: Target State[{1}]", channelDomain.MessageChannel, request.TargetState);
                    return;
                }

                var messageChannel = channelDomain.MessageChannel.Devices.FirstOrDefault(d => d.DeviceEntity.DeviceKey == request.DeviceKey);
                if (messageChannel == null)
                    return;

                if (request.TargetState == DeviceState.Paused)
                {
                    messageChannel.DeviceEntity.IsPaused = true;
                    messageChannel.Stop();
                    loggr.InfoFormat("Device Stopped via Administration. Name: {0} : Channel: {1}", messageChannel.DeviceEntity.Plugin.DisplayName, messageChannel.ChannelName);
                    return;
                }

                if (request.TargetState == DeviceState.Running)
                {
                    messageChannel.DeviceEntity.IsPaused = false;
                    messageChannel.Start();
                    loggr.InfoFormat("Device Started via Administration. Name: {0} : Channel: {1}", messageChannel.DeviceEntity.Plugin.DisplayName, messageChannel.ChannelName);
                    return;
                }

                // Skips the update when the device, or the channel that owns it, is missing or
                // marked deleted in the database.
                var dbDevice = ChannelMethods.Instance.GetDevice(request.DeviceKey);
                if (dbDevice == null || dbDevice.IsDeleted || dbDevice.Channel.IsDeleted)
                    return;

                messageChannel.Update(dbDevice);
            }
            catch (Exception exc)
            {
                channelDomain.MessageChannel.Log.ErrorFormat(5464, "DeviceState [{0}] change failed. Reason: [{1}]", request.TargetState, exc.GetExceptionChain(false));
            }
            finally
            {
                // Leave is called only if TryEnter succeeded, so a timed-out attempt never
                // releases a lock held by another task.
                if (hasLock) channelDomain.Lock.Leave();
            }
        }
        
        /// <summary>
        /// Stops the channel even when the lock was not obtained; only the Leave is skipped in that
        /// case.
        /// </summary>
        private void ShutDownChannel(MessageChannelDomain domain)
        {
            var hasLock = false;
            try
            {
                hasLock = domain.Lock.TryEnter(SHUTDOWN_WAIT_MS);
                if (hasLock == false)
                {
                    loggr.ErrorFormat(5559, "AsyncLock could not be locked. ShutDownChannel [{0}]", domain.MessageChannel);
                }
                UpdateStatusStopping(domain);
            }
            finally
            {
                if (hasLock) domain.Lock.Leave();
            }
        }

        /// <summary>
        /// Like ShutDownChannel, this still attempts the start after a lock timeout.
        /// </summary>
        private void StartChannel(MessageChannelDomain domain)
        {
            var hasLock = false;
            try
            {
                hasLock = domain.Lock.TryEnter(SHUTDOWN_WAIT_MS);
                if (hasLock == false)
                {
                    loggr.ErrorFormat(5667, "AsyncLock could not be locked. StartChannel [{0}]", domain.MessageChannel);
                }
                UpdateStatusRunning(domain);
            }
            finally
            {
                if (hasLock) domain.Lock.Leave();
            }
        }

        /// <summary>
        /// Drives a channel through Stopping to Stopped. If Stop throws, ActualState stays Stopping
        /// and LastError holds the exception chain. Unless the service is shutting down, the
        /// finally block always reports ChannelState.Stopped together with the actual Status and
        /// LastError.
        /// </summary>
        private void UpdateStatusStopping(MessageChannelDomain domain)
        {
            try
            {
                loggr.DebugFormat("Stopping      Channel [{0}]", domain.MessageChannel);
                // LastError is cleared first so that the report in finally carries only a fault
                // raised by this stop.
                domain.MessageChannel.LastError = null;
                domain.MessageChannel.ChannelEntity.ActualState = ChannelState.Stopping;
                domain.StateChangeDateTimeUtc = DateTime.UtcNow;
                domain.MessageChannel.Stop();
                domain.MessageChannel.ChannelEntity.ActualState = ChannelState.Stopped;
                loggr.DebugFormat("Stopped       Channel [{0}]", domain.MessageChannel);
            }
            catch (Exception exc)
            {
                domain.MessageChannel.LastError = exc.GetExceptionChain(false);
                loggr.ErrorFormat(5562, "{0}.Status = Stopped Fault: [{1}]", domain.MessageChannel, exc.GetExceptionChain(false));
            }
            finally
            {
                if (serviceShuttingDown == false)
                    ChannelMethods.Instance.UpdateIsAliveStatus(domain.MessageChannel.ChannelKey, ChannelState.Stopped,
                        domain.MessageChannel.Status, domain.MessageChannel.LastError);
            }
        }

        /// <summary>
        /// Queues a reload of one channel and returns before it runs. For an unknown key it first
        /// adds a placeholder domain with an empty MessageChannel, so the reload can fill it from
        /// the database.
        /// </summary>
        public UpdateChannelResponse UpdateChannel(UpdateChannelRequest opRequest)
        {
            lock (channels)
            {
                if (channels.TryGetValue(opRequest.ChannelKey, out var domain) == false)
                {
                    domain = new MessageChannelDomain(new MessageChannel(), null);
                    domain.MessageChannel.ChannelEntity.ChannelKey = opRequest.ChannelKey;
                    channels.Add(opRequest.ChannelKey, domain);
                }
                // Queued while the dictionary lock is still held, but the work itself runs later
                // on the factory's scheduler under the channel's own lock.
                factory.StartNew(() => ShutDownAndUnloadChannel(domain));
            }
            return new UpdateChannelResponse();
        }

        /// <summary>
        /// Unlike ShutDownChannel, this gives up without touching the channel when the lock cannot
        /// be taken within 10 s.
        /// </summary>
        private void ShutDownAndUnloadChannel(MessageChannelDomain domain)
        {
            var hasLock = false;
            try
            {
                hasLock = domain.Lock.TryEnter(SHUTDOWN_WAIT_MS);
                if (hasLock == false)
                {
                    loggr.ErrorFormat(5560, "AsyncLock could not be locked. UnloadChannel [{0}]", domain.MessageChannel);
                    return;
                }
                UnloadChannel(domain);
            }
            finally
            {
                if (hasLock) domain.Lock.Leave();
            }
        }

        /// <summary>
        /// Reconciles one channel with its database row: it stops the channel if the row is gone,
        /// disabled, deleted or requested Stopped, applies a changed configuration, and starts the
        /// channel if it is requested Running and can run.
        /// </summary>
        private void UnloadChannel(MessageChannelDomain domain)
        {
            try
            {
                var channel = ChannelMethods.Instance.GetChannelAndDevices(domain.MessageChannel.ChannelKey, true);

                // A missing row counts as requested Stopped. For example, channel null leads to
                // Stopped, so the channel is stopped and the method returns at the next check.
                var reqstate = channel?.RequestedState ?? ChannelState.Stopped;
                // A disabled or deleted channel that is requested Running is stopped here, but
                // processing continues. The configuration is still applied below, and the start
                // check then fails on IsDisabled or IsDeleted, so the channel stays stopped.
                if (reqstate == ChannelState.Stopped || channel == null || channel.IsDisabled || channel.IsDeleted)
                {
                    domain.MessageChannel.ChannelEntity.RequestedState = ChannelState.Stopped;
                    if (domain.MessageChannel.ChannelEntity.ActualState != ChannelState.Stopped)
                        UpdateStatusStopping(domain);
                    if (channel == null)
                        return;
                }

                domain.MessageChannel.ChannelEntity.RequestedState = channel.RequestedState;
                try
                {

                    // Records only whether any devices existed before the update; it affects
                    // nothing but the debug message below.
                    var previousDeviceCount = domain.MessageChannel.DeviceCount > 0;
                    // A false return from UpdateChannel makes the channel stop, if it is running,
                    // and then Reconfigure from the row.
                    var wasAlreadyConfigured = domain.MessageChannel.UpdateChannel(channel) == false;

                    if (domain.MessageChannel.ChannelEntity.ActualState != ChannelState.Stopped && wasAlreadyConfigured)
                        UpdateStatusStopping(domain);

                    if (wasAlreadyConfigured)
                    {
                        if (previousDeviceCount)
                            loggr.DebugFormat("Updating MessageChannel({0}) Configuration.", domain.MessageChannel);
                        domain.MessageChannel.Reconfigure(channel);
                    }

                    // Status is checked rather than the requested state, so a channel that is
                    // already running is not started twice.
                    if (domain.MessageChannel.ChannelEntity.RequestedState == ChannelState.Running && !channel.IsDisabled && !channel.IsDeleted &&
                        domain.MessageChannel.Status != ChannelState.Running)
                        UpdateStatusRunning(domain);
                }
                catch (Exception exc)
                {
                    domain.MessageChannel.Log.ErrorFormat(5005, "UnloadChannel Faulted: Reason: [{0}]", exc.GetExceptionChain(false));
                    // After a failed reconfigure or start, the channel is forced to stop so that
                    // it does not stay half configured.
                    UpdateStatusStopping(domain);
                }
            }
            catch (Exception exc)
            {
                loggr.ErrorFormat(5006, "UnloadChannel Faulted: Reason: [{0}]", exc.GetExceptionChain(false));
            }
        }

        /// <summary>
        /// Drives a channel from Starting to Running. When the channel has a load error, it stays
        /// in Starting without being started, and the report below still sends Running as the
        /// requested state with the actual Status.
        /// </summary>
        private void UpdateStatusRunning(MessageChannelDomain domain)
        {
            // During shutdown nothing is started and nothing is reported.
            if (serviceShuttingDown) return;

            try
            {
                domain.MessageChannel.ChannelEntity.ActualState = ChannelState.Starting;
                domain.StateChangeDateTimeUtc = DateTime.UtcNow;
                domain.MessageChannel.LastError = null;
                if (!domain.MessageChannel.HasLoadError)
                {
                    loggr.DebugFormat("Starting MessageChannel: {0}", domain.MessageChannel);
                    domain.MessageChannel.Start();
                    domain.MessageChannel.ChannelEntity.ActualState = ChannelState.Running;
                    domain.StateChangeDateTimeUtc = DateTime.UtcNow;
                    loggr.DebugFormat("Started  MessageChannel: {0}", domain.MessageChannel);
                }
            }
            catch (Exception exc)
            {
                domain.MessageChannel.LastError = exc.GetExceptionChain(false);
                loggr.ErrorFormat(5561, "{0}.Status = Running Fault: [{1}]", domain.MessageChannel, exc.GetExceptionChain(false));
            }
            finally
            {
                ChannelMethods.Instance.UpdateIsAliveStatus(domain.MessageChannel.ChannelKey, ChannelState.Running,
                    domain.MessageChannel.Status, domain.MessageChannel.LastError);
            }
        }

        /// <summary>
        /// Compares the running channels stored in the database with memory. In-memory channels
        /// that are not stopped and are missing from the list get stopped. Listed channels that are
        /// new, or whose ConfigurationVersion differs, get reloaded. Listed channels not Running or
        /// Starting get started. The three groups of tasks then run concurrently.
        /// </summary>
        private async Task RefreshChannels()
        {
            loggr.Debug(String.Format("Refreshing Channel Manger: Execution Group Key [{0}]", ExecutionGroupKey));

            var runningChannels = ChannelMethods.Instance.GetRunningChannels(_serversKey, _executionGroupKey);

            var newRunningChannels = new List<KeyValuePair<MessageChannelDomain, ChannelEventView>>();
            var loadChannels = new List<KeyValuePair<MessageChannelDomain, ChannelEventView>>();
            var noLongerRunningChannels = new List<MessageChannelDomain>();

            Task stopRemoved; Task refreshLoaded; Task startNew;

            lock (channels)
            {
                // A duplicate ChannelKey in the database list makes ToDictionary throw, and the
                // refresh ends before any channel is touched.
                var runningMessageChannelKeys = runningChannels.ToDictionary(c => c.ChannelKey);
                // Example: in memory A is Running and B is Stopped; the database lists B,
                // unchanged, and a new C. Then A is stopped, B is started, and C gets a
                // placeholder and is loaded.
                foreach (var channelDomain in channels.Where(q => q.Value.MessageChannel.ChannelEntity.ActualState != ChannelState.Stopped))
                {
                    if (runningMessageChannelKeys.ContainsKey(channelDomain.Key)) continue;
                    noLongerRunningChannels.Add(channelDomain.Value);
                }

                foreach (var runningChannel in runningChannels)
                {
                    if (!channels.TryGetValue(runningChannel.ChannelKey, out var channelDomain))
                    {
                        // The placeholder is added before its load runs, so a concurrent refresh
                        // sees the key and treats it by version instead of adding it again.
                        channelDomain = new MessageChannelDomain(new MessageChannel(runningChannel.Name), null) { MessageChannel = { ChannelEntity = { ChannelKey = runningChannel.ChannelKey } } };
                        channels.Add(runningChannel.ChannelKey, channelDomain);
                        loadChannels.Add(new KeyValuePair<MessageChannelDomain, ChannelEventView>(channelDomain, runningChannel));
                        continue;
                    }
                    if (runningChannel.ConfigurationVersion != channelDomain.MessageChannel.ChannelEntity.ConfigurationVersion)
                    {
                        loadChannels.Add(new KeyValuePair<MessageChannelDomain, ChannelEventView>(channelDomain, runningChannel));
                        continue;
                    }
                    
                    if (channelDomain.MessageChannel.ChannelEntity.ActualState != ChannelState.Running &&
                        channelDomain.MessageChannel.ChannelEntity.ActualState != ChannelState.Starting)
                    {
                        newRunningChannels.Add(new KeyValuePair<MessageChannelDomain, ChannelEventView>(channelDomain, runningChannel));
                    }
                }
            }

            // The task lists are built outside the lock; each task takes its own channel lock when
            // it runs.
            stopRemoved = Task.WhenAll(noLongerRunningChannels.Select(q => StopRemovedChannel(q)));
            refreshLoaded = Task.WhenAll(loadChannels.Select(q => RefreshChannelConfiguration(q)));
            startNew = Task.WhenAll(newRunningChannels.Select(q => ScheduleStartChannel(q)));

            await Task.WhenAll(stopRemoved, refreshLoaded, startNew);
            loggr.Debug(String.Format("Channel Manger: Refreshed: Execution Group Key [{0}]", ExecutionGroupKey));
        }

        /// <summary>
        /// Both this and StopRemovedChannel only stop the channel; neither reloads it from the
        /// database.
        /// </summary>
        private Task ChannelStopTask(MessageChannelDomain domain) => factory.StartNew(() => ShutDownChannel(domain));

        private void ServiceFaulted(object sender, EventArgs eventArgs) => HeartBeatRestart();

        private Task StopRemovedChannel(MessageChannelDomain domain) => factory.StartNew(() => ShutDownChannel(domain));

        /// <summary>
        /// Only the domain is passed on; ShutDownAndUnloadChannel reads the row again itself rather
        /// than using the view from the refresh.
        /// </summary>
        private Task RefreshChannelConfiguration(KeyValuePair<MessageChannelDomain, ChannelEventView> channelEntry) => factory.StartNew(() => ShutDownAndUnloadChannel(channelEntry.Key));

        private Task ScheduleStartChannel(KeyValuePair<MessageChannelDomain, ChannelEventView> channelEntry) => factory.StartNew(() => StartChannel(channelEntry.Key));

        /// <summary>
        /// Finds a device for an invocation. It uses the in-memory channel when there is one.
        /// Otherwise it loads the channel from the database, checks that the channel belongs to
        /// this server and execution group, and adds it as a configured but unstarted domain.
        /// </summary>
        private IDevice GetDevice(Guid channelKey, Guid deviceKey)
        {
            lock (channels)
            {
                if (channels.TryGetValue(channelKey, out var channelDomain))
                {
                    var channelDevice = channelDomain.MessageChannel.Devices.FirstOrDefault(q => q.DeviceEntity.DeviceKey == deviceKey);
                    if (channelDevice == null)
                        throw new Exception(string.Format("Unable to invoke method. Device[{0}] was not found on ChannelDomain[{1}]", deviceKey,
                            channelDomain.MessageChannel));

                    return channelDevice.Device;
                }
            }

            // The database read happens outside the lock, so other callers are not blocked while
            // it runs.
            var channel = ChannelMethods.Instance.GetChannelAndDevices(channelKey, true);

            if (channel == null || channel.ChannelGroup.ApplicationServerKey != _serversKey || channel.ChannelGroup.ExecutionGroupKey != _executionGroupKey)
            {
                throw new Exception(string.Format("Unable to invoke method. Device[{0}] is not running on this process or does not exist on this server. Channel: {1}",
                    deviceKey, channel));
            }

            lock (channels)
            {
                // Checked again because another thread may have added the channel between the two
                // locks; in that case the existing domain is used and the loaded row is ignored.
                if (channels.TryGetValue(channelKey, out var channelDomain) == false)
                {
                    channelDomain = new MessageChannelDomain(new MessageChannel(channel), null);
                    channels.Add(channel.ChannelKey, channelDomain);
                    channelDomain.MessageChannel.Reconfigure(channel);
                }

                var channelDevice = channelDomain.MessageChannel.Devices.FirstOrDefault(q => q.DeviceEntity.DeviceKey == deviceKey);
                if (channelDevice == null)
                    throw new Exception(string.Format("Unable to invoke method. Device[{0}] was not found on ChannelDomain[{1}]", deviceKey, channelDomain.MessageChannel));

                return channelDevice.Device;
            }
        }

        /// <summary>
        /// Calls a named public instance method on a device by reflection. The call is refused
        /// unless the method carries AllowInvocationAttribute, directly or inherited, and any
        /// failure comes back in the response instead of being thrown.
        /// </summary>
        public InvokeMethodResponse InvokeDeviceMethod(InvokeMethodRequest request)
        {
            try
            {
                var device = GetDevice(request.ChannelKey, request.DeviceKey);

                // Each parameter is deserialized from its declared type and serialized text, in
                // request order, to match the method's parameter positions.
                var parameters = request.Parameters.Select(q => Serialization.Deserialize(q.ParameterType, q.SerializedParameter)).ToArray();

                // Resolves by name only, so overloaded names raise AmbiguousMatchException, which
                // is caught and returned like any other failure.
                var method = device.GetType().GetMethod(request.MethodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
                if (method == null) throw new MissingMethodException(device.GetType().Name, request.MethodName);

                var attributes = method.GetCustomAttributes(typeof(AllowInvocationAttribute), true);
                if (attributes.Length == 0)
                {
                    loggr.WarnFormat(5751, "WCF InvokeMethod: {0}, was not authorized but method exists.", request.MethodName);
                    throw new UnauthorizedAccessException(string.Format("Method [{0}] on [{1}] does not allow invocation.", request.MethodName, device.GetType().Name));
                }
                var result = method.Invoke(device, parameters);
                if (result != null)
                {
                    return new InvokeMethodResponse(result.GetType(), Serialization.Serialize(result, false), (string)null);
                }
                return new InvokeMethodResponse();
            }
            catch (Exception exc)
            {
                // MethodInfo.Invoke wraps an exception thrown by the device in
                // TargetInvocationException, so the inner exception is returned as the real cause.
                var excMsg = exc.InnerException ?? exc;
                return new InvokeMethodResponse(null, null, excMsg);
            }
        }

        /// <summary>
        /// Same lookup and authorization as InvokeDeviceMethod, but it awaits a returned Task. A
        /// value is read only when the declared return type is generic. Example: Task&lt;int&gt;
        /// completing with 5 returns Int32 with serialized 5, while a plain Task or a non-Task
        /// return value gives an empty response.
        /// </summary>
        public async Task<InvokeMethodResponse> InvokeDeviceAsyncMethod(InvokeMethodRequest request)
        {
            try
            {
                var device = GetDevice(request.ChannelKey, request.DeviceKey);

                var parameters = request.Parameters.Select(q => Serialization.Deserialize(q.ParameterType, q.SerializedParameter)).ToArray();

                // Here the lookup is not limited by binding flags, so public static methods can
                // also match.
                var method = device.GetType().GetMethod(request.MethodName);
                if (method == null) throw new MissingMethodException(device.GetType().Name, request.MethodName);

                var attributes = method.GetCustomAttributes(typeof(AllowInvocationAttribute), true);
                if (attributes.Length == 0)
                {
                    loggr.WarnFormat(5751, "WCF InvokeMethod: {0}, was not authorized but method exists.", request.MethodName);
                    throw new UnauthorizedAccessException(string.Format("Method [{0}] on [{1}] does not allow invocation.", request.MethodName, device.GetType().Name));
                }

                var task = method.Invoke(device, parameters) as Task;

                object result = null;
                if (task != null)
                {
                    await task;
                    // Task<T>.Result is read by reflection because T is not known at compile time.
                    var resultProperty = task.GetType().GetProperty("Result");
                    if (resultProperty != null && method.ReturnType.IsGenericType)
                    {
                        result = resultProperty.GetValue(task);
                    }
                }

                if (result != null)
                {
                    return new InvokeMethodResponse(result.GetType(), Serialization.Serialize(result, false), (string)null);
                }
                return new InvokeMethodResponse();
            }
            catch (Exception exc)
            {
                // The caught exception is returned as is. A fault from the awaited task arrives
                // unwrapped, but a synchronous throw from Invoke still arrives wrapped in
                // TargetInvocationException.
                return new InvokeMethodResponse(null, null, exc);
            }
        }

        /// <summary>
        /// Turns any unhandled service exception into an untyped FaultException whose reason is the
        /// exception chain text, so the client gets that text instead of a generic fault.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var faultException = new FaultException(error.GetExceptionChain(false));
            var messageFault = faultException.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, faultException.Action);
        }

        /// <summary>
        /// Returning true tells WCF the error is handled, so it does not abort the session or
        /// instance context after a fault.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        /// <summary>
        /// Adds this instance as error handler on every channel dispatcher of the host, so
        /// ProvideFault shapes faults for all of its endpoints.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var t in serviceHostBase.ChannelDispatchers)
            {
                var cd = (ChannelDispatcher)t;
                cd.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        /// <summary>
        /// Adds this instance to the callback dispatcher of a duplex client, so exceptions in
        /// callbacks it receives also go through ProvideFault.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
