/*
 * Runs a background loop that registers this application server and competes for a database
 * application lock keyed by cluster. While it holds that lock, it starts and supervises one worker
 * process per managed execution group. Public requests (restart, reconfigure, restart one group,
 * stop) only set fields or mark ProcessWrapper commands and then set restartSignal, so the loop
 * acts on its next pass. The loop wakes on that signal or every 10 seconds, sends heartbeats,
 * checks the lock and restarts exited workers. Losing ownership, shutdown or an expired license
 * sends it through CleanupProcessMap, which kills every worker and releases the lock. Child
 * process events keep a running count and mark channels stopped.
 */
using Alrora;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Alrora.Share.Monitoring;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed class AppServerHost
{
    private static readonly ILogger Logger = LogManager.GetLogger(typeof(AppServerHost).FullName);

    // an integer that keeps track of the running total of active processes
    private int runningProcessCount;

    // a boolean indicating whether the application server's start has been recorded
    private bool hasStarted;

    // the path of the entry executable
    private readonly string alroraDefaultPath;

    // the path of the alternate worker executable
    private readonly string alroraDebugPath;

    // the cluster key the application lock was taken for
    private Guid clusterKey;

    // a reference to the main thread of execution
    private Thread executionThread;

    // a boolean indicating whether the new owner has initialized
    private bool newOwnerHasInitialized;

    // the number of consecutive loop failures while holding ownership
    private int consecutiveErrorCount;

    // a concurrent dictionary containing process info
    private readonly ConcurrentDictionary<Guid, ProcessWrapper> processMap = new ConcurrentDictionary<Guid, ProcessWrapper>();

    // an event that wakes the main loop
    private readonly ManualResetEvent restartSignal = new ManualResetEvent(true);

    // a cancellation token source to shut down application server on request
    private readonly CancellationTokenSource shutdownTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Its LockName is set to the cluster key string in the loop; VerifyOwnsLock, TryAcquire and
    /// Release on it decide whether this host acts as owner.
    /// </summary>
    private readonly SqlApplicationLock applicationLock = new SqlApplicationLock();

    // an object that is used to prevent multiple threads from starting/cancelling
    private readonly object workerProcessManageLock = new object();

    /// <summary>
    /// Null means no restart is pending; any non-null value makes the loop clear all processes.
    /// True also adds a 20 second interruptible pause, while false retries the lock after 2
    /// seconds.
    /// </summary>
    private Nullable<bool> forceClear;

    /// <summary>
    /// Read together with forceClear; when true at the time the restart is handled, the plugin
    /// folder, temp directories and reflection data are purged.
    /// </summary>
    private bool clearPlugInDirectory;

    /// <summary>
    /// Total memory and system start time are filled once, when the start is first recorded;
    /// available memory and CPU are refreshed on even heartbeat counts; the object is serialized to
    /// UTF-8 bytes for heartbeats.
    /// </summary>
    private readonly SystemStatus systemStatus = new SystemStatus();

    /// <summary>
    /// Held by ExecutionLoop for its whole run, so two loop threads can never execute their bodies
    /// at the same time.
    /// </summary>
    private readonly object executionLoopLock = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="AppServerHost"/> class.
    /// </summary>
    public AppServerHost()
    {
        this.alroraDefaultPath = System.Reflection.Assembly.GetEntryAssembly().Location;
        // string.Replace is ordinal and case-sensitive, so when the path does not contain exactly
        // "\Alrora.exe" the alternate path stays equal to the default path.
        this.alroraDebugPath = this.alroraDefaultPath.Replace(@"\Alrora.exe", @"\Alrora.Worker.exe");
        this.applicationLock.ConnectionString = AlroraContext.DefaultProviderConnectionString;
    }

    /// <summary>
    /// True only between acquiring the lock and loading the group list, and the next
    /// CleanupProcessMap, which sets it back to false.
    /// </summary>
    public bool HoldsLock
    {
        get { return this.newOwnerHasInitialized; }
    }

    public void Start()
    {
        this.Start(false);
    }

    private void Start(bool isDeferred)
    {
        // These cleanups run in the background on every call, even when the thread already exists;
        // their exceptions are ignored.
        Task.Run(() => DynamicClass.CleanupTempDirectories()).IgnoreExceptions();

        Task.Run(() => AssemblyResolver.PurgeAssembliesMarkedOld()).IgnoreExceptions();

        lock (this.workerProcessManageLock)
        {
            // executionThread is never set back to null, so only the first call creates a thread.
            if (this.executionThread != null) return;

            Logger.Debug("ApplicationServerThreadStart");

            // State is reset before the thread starts, so the first pass sees an empty map and
            // goes through lock acquisition.
            this.processMap.Clear();
            this.newOwnerHasInitialized = false;
            this.runningProcessCount = 0;
            this.executionThread = new Thread(this.ExecutionLoop) { IsBackground = true, Name = "AppServerExecutionThread" };
            // With the signal set, the first WaitOne returns at once; a deferred start resets it,
            // so the loop first waits up to 10 seconds.
            this.executionThread.Start();

            // if we're starting up the thread during a re-initialization, reset rather than signal
            if (!isDeferred)
                this.restartSignal.Set();
            else
                this.restartSignal.Reset();
        }
    }

    public void Stop()
    {
        lock (this.workerProcessManageLock)
        {
            // A cancelled token makes repeat calls no-ops.
            if (this.shutdownTokenSource.IsCancellationRequested) return;

            try
            {
                Logger.Debug("ApplicationServerThreadStop");

                // Cancelling before waking the loop makes its post-wait check break out, and makes
                // ChildProcessExited stop marking channels.
                this.shutdownTokenSource.Cancel();

                AlroraApplication.InitiateShutdown();

                // trigger this by stopping thread from sleeping
                this.restartSignal.Set();
                // Waits at most 10 seconds; AlroraApplication.Shutdown runs even if the loop is
                // still cleaning up.
                this.executionThread.Join(10000);
                AlroraApplication.Shutdown();
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5473, "ApplicationServerThreadStopFailure: {0}", e.GetExceptionChain());
            }
        }
    }

    public void RequestRestart(bool delay, bool flushPlugins)
    {
        // Both true and false are non-null, so every call triggers a clear; a later call before
        // the loop wakes overwrites an earlier one.
        this.forceClear = delay;
        this.clearPlugInDirectory = flushPlugins;

        // trigger this by stopping thread from sleeping
        this.restartSignal.Set();
    }

    public void Reconfigure()
    {
        var managedExecutionGroups = new System.Collections.Generic.List<Guid>();

        var applicationServer = ChannelMethods.Instance.GetApplicationServer(AlroraApplication.ApplicationServerKey);

        // If ownership moved or the cluster changed, the map cannot be trusted, so this falls back
        // to a delayed full restart.
        if (!applicationServer.IsOwner
            || applicationServer.ClusterKey != this.clusterKey)
        {
            this.RequestRestart(true, false);
            return;
        }

        managedExecutionGroups = ChannelMethods.Instance.GetManagedExecutionGroups(applicationServer, false);

        // mark all pipeline processes that are to be deleted
        foreach (var kv in this.processMap.Where(a => managedExecutionGroups.All(b => b != a.Key)))
        {
            // Example: the map holds A and B and the managed list is B and C. A is marked here and
            // C is added below; the loop then removes A and starts C, because C is not running and
            // has no command.
            kv.Value.Command = ProcessWrapper.ProcessCommand.MarkForRemoval;
        }

        foreach (var key in managedExecutionGroups)
        {
            // CreateProcessWrapper already inserts through GetOrAdd, so the following TryAdd finds
            // the key and returns false; the entry is present either way.
            if (!this.processMap.ContainsKey(key))
                this.processMap.TryAdd(key, this.CreateProcessWrapper(key));
        }

        this.restartSignal.Set();
    }

    public ReconfigureAppServerResponse HandleReconfigure(ReconfigureAppServerRequest request)
    {
        this.Reconfigure();

        return new ReconfigureAppServerResponse();
    }

    public RestartAppServerResponse HandleRestartAppServer(RestartAppServerRequest request)
    {
        // request a restart of the appserver
        this.RequestRestart(request.Delay, request.FlushPlugins);

        return new RestartAppServerResponse();
    }

    public RestartExecutionGroupResponse HandleRestartExecutionGroup(RestartExecutionGroupRequest request)
    {
        // The group's wrapper is looked up or created by key, so Guid.Empty is rejected.
        if (request.ExecutionGroupKey == Guid.Empty)
            throw new ArgumentException("Cannot restart an invalid execution group");

        // mark the execution group for restart
        this.CreateProcessWrapper(request.ExecutionGroupKey).Command = ProcessWrapper.ProcessCommand.Restart;

        // wake the main loop
        this.restartSignal.Set();

        return new RestartExecutionGroupResponse();
    }

    private ProcessWrapper CreateProcessWrapper(Guid executionGroup)
    {
        // Event handlers are attached only inside the factory, so a wrapper already in the map is
        // returned without subscribing again.
        return this.processMap.GetOrAdd(executionGroup, key =>
        {
            var isolationType = ChannelGroup.GetIsolationTypeFromGuid(executionGroup);

            // Groups with Legacy isolation run the alternate worker executable; all others run the
            // entry executable.
            string filePath = isolationType == IsolationType.Legacy
                ? this.alroraDebugPath
                : this.alroraDefaultPath;

            var wrapper = new ProcessWrapper(executionGroup, filePath);

            wrapper.Exited += this.ChildProcessExited;
            wrapper.Started += this.ChildProcessStarted;

            return wrapper;
        });
    }

    private void ExecutionLoop(object callback)
    {
        lock (this.executionLoopLock)
        {
            // The license and key are captured once, so the 400-pass check below can tell whether
            // the configured key has changed since startup.
            LicenseInfo version = Initializer.GetInstance<ILicenseInfoProvider>().LicenseInfo;
            InstallConfiguration configuration = Initializer.GetInstance<InstallConfiguration>();
            string licenseKey = configuration.LicenseKey;

            try
            {
                // An empty connection string ends the whole process; any other failure here is
                // only logged and the loop still runs.
                if (String.IsNullOrEmpty(ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount.ConnectionString))
                {
                    Logger.Fatal(5475, "Alrora.Service start failed - cannot connect to the database/server specified in Alrora.exe.config.");
                    Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5476, "Encountered an unknown error while querying the server specified in the Alrora.exe.config: {0}", e.GetExceptionChain());
            }

            int heartBeatCount = 0;

            while (true)
            {
                try
                {
                    // Counted on every pass, including passes that end early with continue, so the
                    // even-count and 400-count checks track passes, not heartbeats sent.
                    heartBeatCount++;

                    // wait until signalled or until the check delay has elapsed
                    if (this.restartSignal.WaitOne(10000))
                        this.restartSignal.Reset();

                    if (this.shutdownTokenSource.IsCancellationRequested)
                        break;

                    // Local copies are used for the rest of this pass; wasForced also steers the
                    // acquisition delays below.
                    var wasForced = this.forceClear;
                    var purgePlugins = this.clearPlugInDirectory;

                    if (this.forceClear.HasValue)
                    {
                        this.forceClear = null;
                        this.clearPlugInDirectory = false;

                        Logger.DebugFormat("ApplicationServerForcedClear={0}", wasForced);

                        // CleanupProcessMap clears newOwnerHasInitialized, so this same pass falls
                        // into the acquisition branch.
                        this.CleanupProcessMap();

                        if (purgePlugins)
                        {
                            AssemblyResolver.Instance.PurgePluginFolder();
                            AssemblyResolver.Instance.CleanupTempDirectories();
                            AssemblyResolver.Instance.PurgeReflectionData();
                        }

                        if (wasForced == true)
                            this.InterrupableSleep(20 * 1000);
                    }

                    // register this appserver and get its current state
                    var applicationServer = ChannelMethods.Instance.RegisterApplicationServer(AlroraApplication.ApplicationServerKey, configuration.AlroraServicePrimaryPort, (!this.hasStarted));

                    // if owned by this appserver, then verify with our lock
                    if (this.newOwnerHasInitialized)
                    {
                        // While ownership is held, it ends on lost lock with more than 20
                        // consecutive errors, database ownership gone, a changed cluster, a
                        // disabled server or shutdown; otherwise one TryAcquire decides.
                        if (!this.applicationLock.VerifyOwnsLock())
                        {
                            // if our heartbeat goes stale or if we lost our lock, then shutdown
                            var shutdownRequired = this.consecutiveErrorCount > 20
                                                    || !applicationServer.IsOwner
                                                    || applicationServer.ClusterKey != this.clusterKey
                                                    || applicationServer.IsDisabled
                                                    || this.shutdownTokenSource.IsCancellationRequested;

                            // give lost lock one sanity chance
                            if (!shutdownRequired)
                            {
                                Logger.WarnFormat(5787, "ApplicationServerOwnershipSanityAttempt");
                                shutdownRequired = !this.applicationLock.TryAcquire();
                                Logger.Debug("ApplicationServerOwnershipSanitySucceeded");
                            }

                            if (shutdownRequired)
                            {
                                Logger.Warn(5819, "ApplicationServerOwnershipLost");
                                this.CleanupProcessMap();
                                // Ownership is now cleared, so the next pass tries to acquire it
                                // again from the start.
                                continue;
                            }
                        }

                        if (!applicationServer.IsOwner)
                        {
                            Logger.Debug("ApplicationServerOwnershipLostControlledRestart");

                            // The lock is still held here, so the host stays owner; the returned
                            // group list is not used.
                            ChannelMethods.Instance.GetManagedExecutionGroups(applicationServer, true);
                        }
                    }

                    // Reset on every pass that gets this far, so shutdownRequired's count of more
                    // than 20 needs 21 straight failed passes.
                    this.consecutiveErrorCount = 0;

                    if (!this.hasStarted)
                    {
                        // hasStarted stays false until this update returns true, so the recording
                        // is retried on each pass.
                        this.hasStarted = ChannelMethods.Instance.UpdateApplicationServerLastStartedDateTime(AlroraApplication.ApplicationServerKey, Environment.UserName);
                        this.systemStatus.TotalMemoryMB = SystemStatusProvider.TotalPhysicalMemoryInMB;
                        this.systemStatus.SystemStartDateTime = SystemStatusProvider.SystemStartDateTime;
                    }
                    else if ((heartBeatCount % 2) == 0)
                    {
                        this.systemStatus.AvailableMemoryMB = SystemStatusProvider.GetAvailableMemoryInMB();
                        this.systemStatus.ProcessorPercentageUsed = SystemStatusProvider.GetCpuUsePercentage();
                        ChannelMethods.Instance.UpdateApplicationServerLastHeartBeatDateTime(AlroraApplication.ApplicationServerKey, System.Text.Encoding.UTF8.GetBytes(Serialization.Serialize(this.systemStatus)));
                    }

                    List<ProcessWrapper> restartProcessList;

                    // acquire ownership if it is not yet held
                    if (!this.newOwnerHasInitialized)
                    {
                        if (applicationServer.IsDisabled)
                            continue;

                        // A new cluster key means a different lock, so the old one is released
                        // before the lock is renamed.
                        if (this.clusterKey != applicationServer.ClusterKey)
                        {
                            this.applicationLock.Release();
                            this.clusterKey = applicationServer.ClusterKey;
                            this.applicationLock.LockName = this.clusterKey.ToString();
                        }

                        Logger.Debug("ApplicationServerHeartbeatGetRestart");

                        ChannelMethods.Instance.UpdateApplicationServerLastHeartBeatDateTime(AlroraApplication.ApplicationServerKey, null);

                        if (!applicationServer.IsOwner)
                        {
                            // A delayed restart on a host that is not yet owner waits a further 15
                            // seconds, interruptible by the signal.
                            if (wasForced == true)
                            {
                                Logger.Debug("ApplicationServerSystemInitializingWait");
                                this.InterrupableSleep(15 * 1000);
                            }
                        }

                        // need to get lock before starting everything

                        if (!this.applicationLock.TryAcquire())
                        {
                            // Only a false value retries after up to 2 seconds by setting the
                            // signal; null or true wait the normal 10 seconds.
                            if (wasForced == false)
                            {
                                Logger.Debug("ApplicationServerOwnershipDelayed");
                                this.restartSignal.WaitOne(2 * 1000); // announce our presence after a couple of seconds
                                this.restartSignal.Set();
                            }

                            continue;
                        }

                        // discard any restart request received before ownership was acquired
                        this.forceClear = null;

                        Logger.DebugFormat("ApplicationServerPreclear=False");

                        if (!applicationServer.IsOwner)
                        {
                            Logger.InfoFormat("ApplicationServerReadyWaitMyWholeLifeMarch={0}", applicationServer.MachineName);
                        }

                        // grab the list of execution groups managed by this appserver
                        try
                        {
                            // Every managed group goes into the restart list, running or not, and
                            // the server's channels are marked stopped before any worker starts. A
                            // failure leaves ownership uninitialized so the next pass retries.
                            restartProcessList = (from d in ChannelMethods.Instance.GetManagedExecutionGroups(applicationServer, true)
                                                  select this.CreateProcessWrapper(d)).ToList();

                            ChannelMethods.Instance.SetChannelStateToStopped(AlroraApplication.ApplicationServerKey, null);
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorFormat(5478, "ApplicationServerHeartbeatFailureMinority={0}: {1}", applicationServer.MachineName, e.GetExceptionChain());
                            continue;
                        }

                        // mutate our state to being the new owner
                        this.newOwnerHasInitialized = true;
                    }
                    else
                    {
                        // After takeover, this query is how exited workers get restarted: anything
                        // not running with no pending command is started again.
                        restartProcessList = (from d in this.processMap.Values
                                              where !d.IsRunning && d.Command == ProcessWrapper.ProcessCommand.None
                                              select d).ToList();
                    }

                    // remove marked processes and stop those with pending commands
                    foreach (var process in this.processMap.Where(a => a.Value.Command != ProcessWrapper.ProcessCommand.None))
                    {
                        // Marked wrappers are removed from the map and their lock released; they
                        // are not stopped here. ConcurrentDictionary allows removal while it is
                        // being enumerated.
                        if (process.Value.Command == ProcessWrapper.ProcessCommand.MarkForRemoval)
                        {
                            ProcessWrapper removed;
                            if (this.processMap.TryRemove(process.Key, out removed))
                            {
                                removed.ReleaseLock();
                            }
                        }
                        else
                        {
                            process.Value.Stop();
                            process.Value.Command = ProcessWrapper.ProcessCommand.None;
                        }
                    }

                    if (restartProcessList.Count > 0)
                    {
                        Logger.DebugFormat("ApplicationServerRestartRequestPart2={0}", restartProcessList.Count);
                        foreach (var process in restartProcessList)
                        {
                            // The lock attempt's result is not checked; StartProcess is called
                            // either way.
                            process.TryAcquireLock();
                            process.StartProcess();
                        }
                    }

                    // every 400 cycles of the heartbeat sequence, check to see if license has changed - only check if 400 cycles has passed so machine isn't bombarded with checking on startup
                    if ((heartBeatCount % 400) == 0)
                    {
                        // check to see if we need to validate license -- license could have changed out from under us
                        if (version.HasExpired || licenseKey != configuration.LicenseKey)
                        {
                            // licenseKey is not updated after this, so once the key differs the
                            // license is verified again on every 400th pass. With full 10 second
                            // waits, 400 passes take about 4000 seconds.
                            version = LicenseValidator.VerifyLicense(LicenseValidator.GenerateHardwareKey(), configuration.Licensee, configuration.LicenseKey);
                            if (version.HasExpired)
                            {
                                Logger.Error(5649, "ApplicationServerThreadStopBecauseLicenseVersionExpired");
                                // Leaving the loop runs CleanupProcessMap, which kills every
                                // worker and releases the lock.
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors count toward the more-than-20 limit only while owner; the 1 second
                    // pause and the signal make the retry come sooner than the normal 10 second
                    // wait.
                    if (this.newOwnerHasInitialized)
                    {
                        this.consecutiveErrorCount++;
                        Thread.Sleep(1000);
                        this.restartSignal.Set();
                    }

                    Logger.ErrorFormat(5016, "ApplicationServerLoopDBError={0}: {1}", configuration.AlroraDatabaseAccount.DataSource, e.GetExceptionChain());
                }
            }

            this.CleanupProcessMap();
        }
    }

    /// <summary>
    /// Runs msWait/1000 one-second waits and stops early once the signal is set, without resetting
    /// it, so the main loop's next wait also returns at once. Example: 20000 ms gives up to 20
    /// waits, with heartbeats at counts 0 and 10.
    /// </summary>
    private void InterrupableSleep(int msWait)
    {
        int cnt = 0;

        while ((cnt < (msWait / 1000)) && !this.restartSignal.WaitOne(1000))
        {
            // re-announce our presence every 10 seconds so that we don't time-out and purge processes while we're asleep
            if ((cnt % 10) == 0)
            {
                ChannelMethods.Instance.UpdateApplicationServerLastHeartBeatDateTime(AlroraApplication.ApplicationServerKey, System.Text.Encoding.UTF8.GetBytes(Serialization.Serialize(this.systemStatus)));
            }

            cnt++;
        }
    }

    private void CleanupProcessMap()
    {
        try
        {
            // With an empty map no worker is touched, but the application lock below is still
            // released.
            if (this.processMap.Count > 0)
            {
                Logger.Debug("ApplicationServerTimerCleanup");
                // Worker locks are released first, then up to 4 seconds pass, cut short if the
                // signal is set, before any process is killed.
                this.processMap.Values.ForEach(a => a.ReleaseLock());
                this.restartSignal.WaitOne(4 * 1000);
                this.processMap.Values.ForEach(a => a.KillProcess());
                this.processMap.Clear();

                if (this.newOwnerHasInitialized)
                {
                    try
                    {
                        // Channels are marked stopped only while this host was owner; a failure
                        // here is logged and the cleanup goes on.
                        ChannelMethods.Instance.SetChannelStateToStopped(AlroraApplication.ApplicationServerKey, null);
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormat(5564, "ApplicationServerHeartbeatFailureMinority={0}: {1}", AlroraApplication.ApplicationServerKey, e.GetExceptionChain());
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.ErrorFormat(5479, "ApplicationServerHeartbeatFailure: {0}", e.GetExceptionChain());
        }

        try
        {
            // This runs even if the process cleanup above failed, so ownership is always dropped
            // after a cleanup attempt unless Release throws.
            this.applicationLock.Release();
            this.newOwnerHasInitialized = false;
        }
        catch (Exception e)
        {
            Logger.ErrorFormat(5820, "ApplicationServerLoopLockRelease: {0}", e.GetExceptionChain());
        }
    }

    private void ChildProcessStarted(object sender, EventArgs e)
    {
        var p = sender as ProcessWrapper;

        if (p == null) return;

        // The process id is stored as an invariant-culture string; UpdateProcessInfo logs failures
        // instead of throwing them into the event raiser.
        this.UpdateProcessInfo(p.ExecutionGroup, p.ProcessId.ToString(CultureInfo.InvariantCulture));

        Interlocked.Increment(ref this.runningProcessCount);
    }

    private void ChildProcessExited(object sender, EventArgs e)
    {
        // Every exit decrements the count, matching the increment in ChildProcessStarted.
        Interlocked.Decrement(ref this.runningProcessCount);

        // when shutting down, do not respond to child process exits -- assume we're shutting down
        if (this.shutdownTokenSource.IsCancellationRequested)
        {
            // wake the main loop once the last process has exited
            if (Interlocked.CompareExchange(ref this.runningProcessCount, 0, 0) == 0)
                this.restartSignal.Set();

            return;
        }

        // mark the channels of the exited execution group as stopped
        ProcessWrapper childProcess = (ProcessWrapper)sender;

        try
        {
            // Only the exited group's channels are marked stopped; the loop restarts that worker
            // on a later pass, because it is no longer running and has no command.
            ChannelMethods.Instance.SetChannelStateToStopped(AlroraApplication.ApplicationServerKey, childProcess.ExecutionGroup);
        }
        catch (Exception ex)
        {
            Logger.ErrorFormat(5565, "ApplicationServerHeartbeatFailurePipelineStopCleanup={0}: {1}", childProcess.ExecutionGroup.ToString(), ex.GetExceptionChain());
        }
    }

    private void UpdateProcessInfo(Guid executionGroup, string processId)
    {
        try
        {
            ChannelMethods.Instance.UpdateProcessInfo(executionGroup, processId);
        }
        catch (Exception ex)
        {
            Logger.ErrorFormat(5669, "ApplicationServerHeartbeatFailurePipelineStoreProcessId: {0} ", ex.GetExceptionChain());
        }
    }
}
