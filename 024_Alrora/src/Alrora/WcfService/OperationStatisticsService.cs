/*
 * Keeps an in-memory StatisticsManager current by polling channel, device, channel-group,
 * application-server and repository statistics while clients are active. NotifyClientAttached
 * records client activity and, if polling is idle, seeds channel-group states and runs one poll
 * synchronously. Each poll then re-arms a one-shot timer from its finally block, so the timer
 * never fires periodically on its own. Rowversion byte arrays remember the last row seen of each
 * kind and are passed back on the next query. Polling lapses when no client activity falls within
 * two minutes before a poll starts, or when Stop is called, and repeated error logs are throttled
 * per key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Queue;
using Alrora.Share.Logger;
using Alrora.Core;
using Alrora.License;

namespace Alrora.WcfService
{
  public class OperationStatisticsService
  {
    private static readonly ILogger logger = LogManager.GetLogger(ResourceStrings.vh(38020));
    private readonly StatisticsManager statisticsManager = new StatisticsManager();
    /// <summary>
    /// One debounce entry per application server key or repository key, created on first use and
    /// guarded by locking the dictionary itself.
    /// </summary>
    private readonly Dictionary<Guid, ErrorDebounce> errorDebounces = new Dictionary<Guid, ErrorDebounce>();
    private readonly Timer timer;
    /// <summary>
    /// Target gap between poll starts; the time a poll took is subtracted from it, with a floor of
    /// 2500 ms.
    /// </summary>
    private const int PollIntervalMs = 5000;
    private bool isPolling;
    private DateTime lastClientActivity;
    /// <summary>
    /// Start as null and hold the Rowversion of the last row received of each kind; they are sent
    /// back on the next query.
    /// </summary>
    private byte[] channelStatisticsVersion;
    private byte[] deviceStateVersion;
    private byte[] channelGroupVersion;
    private readonly ServiceHost serviceHost;
    private readonly bool isRemoteMachine;
    /// <summary>
    /// Pre-incremented from 1, so the sweep first runs on the 29th poll and then on every 30th
    /// poll.
    /// </summary>
    private long pollCount = 1L;

    public OperationStatisticsService(ServiceHost serviceHost)
    {
      this.serviceHost = serviceHost;
      this.timer = new Timer(new TimerCallback(this.OnTimer));
      // True when this machine's name differs, ignoring case, from the licensed machine name;
      // offline application servers are then logged only once each.
      this.isRemoteMachine = string.Compare(Environment.MachineName, LicenseValidator.MachineName, StringComparison.OrdinalIgnoreCase) != 0;
    }

    public StatisticsManager StatisticsManager => this.statisticsManager;

    /// <summary>
    /// Counts as client activity, so it can start polling and block on the first poll before
    /// reading the status.
    /// </summary>
    public OperationalStatus GetOperationalStatus(long channelVersion)
    {
      this.NotifyClientAttached();
      return this.statisticsManager.GetOperationalStatus(channelVersion);
    }

    public void NotifyClientAttached()
    {
      bool startPolling = false;
      // This lock guards isPolling, lastClientActivity and timer changes, and is shared with Stop
      // and the poll's finally block.
      lock (this.statisticsManager)
      {
        this.lastClientActivity = DateTime.UtcNow;
        if (!this.isPolling)
        {
          List<ChannelGroupState> channelGroupStates = ChannelMethods.Instance.GetChannelGroupStates(this.channelGroupVersion);
          if (channelGroupStates.Count > 0)
          {
            this.channelGroupVersion = channelGroupStates.Last().Rowversion;
            this.statisticsManager.Update(channelGroupStates);
          }
          // Setting the flag inside the lock keeps concurrent callers from starting a second poll.
          // The poll itself runs outside the lock because its finally block takes the same lock.
          this.isPolling = startPolling = true;
        }
      }
      if (!startPolling)
        return;
      // Waiting makes the caller's next status read see fresh data; this poll also arms the timer
      // for the next one.
      this.PollStatisticsAsync().Wait();
    }

    public void Stop()
    {
      lock (this.statisticsManager)
      {
        // With isPolling false, a poll that is still running does not re-arm the timer when it
        // finishes.
        this.isPolling = false;
        // Timeout.Infinite disables the timer until Change is called again.
        this.timer.Change(Timeout.Infinite, Timeout.Infinite);
      }
    }

    private bool ShouldReportError(Guid key, int ignoreSecs)
    {
      ErrorDebounce errorDebounce;
      return this.ShouldReportError(key, ignoreSecs, out errorDebounce);
    }

    /// <summary>
    /// A new entry has the default LastErrorDateTime, so the first error for a key is always
    /// reported. For example, with ignoreSecs 300, a report 200 s ago gives false and one 301 s ago
    /// gives true, and the time is then reset. Math.Abs also allows a report when the clock moved
    /// back by more than ignoreSecs.
    /// </summary>
    private bool ShouldReportError(Guid key, int ignoreSecs, out ErrorDebounce errorDebounce)
    {
      lock (this.errorDebounces)
      {
        if (!this.errorDebounces.TryGetValue(key, out errorDebounce))
        {
          errorDebounce = new ErrorDebounce();
          this.errorDebounces.Add(key, errorDebounce);
        }
        DateTime utcNow = DateTime.UtcNow;
        if (Math.Abs((utcNow - errorDebounce.LastErrorDateTime).TotalSeconds) > ignoreSecs)
        {
          errorDebounce.LastErrorDateTime = utcNow;
          return true;
        }
        return false;
      }
    }

    private void OnTimer(object state)
    {
      // The returned task is not awaited; the poll reschedules itself in its finally block.
      this.PollStatisticsAsync();
    }

    private async Task PollStatisticsAsync()
    {
      DateTime startTime = DateTime.UtcNow;
      try
      {
        try
        {
          ChannelMethods.ChannelAndDeviceEvents events = await ChannelMethods.Instance.GetChannelAndDeviceStatistics(this.channelStatisticsVersion, this.deviceStateVersion, this.channelGroupVersion);
          if (events.ChannelStatistics.Count > 0)
          {
            // Only the last row's Rowversion is stored, and it becomes the starting point for the
            // next query.
            this.channelStatisticsVersion = events.ChannelStatistics.Last().Rowversion;
            this.statisticsManager.Update(events.ChannelStatistics);
          }
          if (events.DeviceOperationalStates.Count > 0)
          {
            this.deviceStateVersion = events.DeviceOperationalStates.Last().Rowversion;
            this.statisticsManager.Update(events.DeviceOperationalStates);
          }
          if (events.ChannelGroupStates.Count > 0)
          {
            this.channelGroupVersion = events.ChannelGroupStates.Last().Rowversion;
            this.statisticsManager.Update(events.ChannelGroupStates);
          }
          if (events.ErrorSummary != null)
            this.statisticsManager.Update(events.ErrorSummary);
          // Only enabled servers that have been offline for at least 60 seconds are considered for
          // logging.
          foreach (ApplicationServerStatus asStatus in events.ApplicationServerStatuses.Where(status => !status.IsDisabled && !(status.OfflineDurationInSeconds < 60)))
          {
            ErrorDebounce errorDebounce;
            // Logs at most once per 300 s per server, and on a remote machine only the first time
            // for each server. The duration is given in minutes, so 150 s logs as 2.5.
            if (this.ShouldReportError(asStatus.ApplicationServerKey, 300, out errorDebounce) && (!this.isRemoteMachine || errorDebounce.ErrorsReported == 0))
            {
              logger.ErrorFormat(5499, ResourceStrings.vh(38751), asStatus.MachineName, asStatus.OfflineDurationInSeconds / 60.0);
              errorDebounce.ErrorsReported = errorDebounce.ErrorsReported + 1;
            }
          }
          // Every status is passed on, including disabled or briefly offline servers.
          this.statisticsManager.Update(events.ApplicationServerStatuses);
          ConcurrentDictionary<Guid, RepositoryEntry> repositoryStates = new ConcurrentDictionary<Guid, RepositoryEntry>();
          try
          {
            using (CancellationTokenSource cancellation = new CancellationTokenSource())
            {
              // Repository refreshes run concurrently but are capped at 2500 ms, after which the
              // token is cancelled. Repositories that have not finished have no entry yet and are
              // skipped this round.
              await Task.WhenAny(Task.Delay(2500, cancellation.Token), Task.WhenAll(events.Repositories.Select(repositoryKey => this.RefreshRepositoryAsync(repositoryKey, repositoryStates, cancellation.Token))));
              cancellation.Cancel();
            }
          }
          catch (Exception ex)
          {
            logger.ErrorFormat(5573, ResourceStrings.vh(38659), ex.GetExceptionChain(false));
          }
          foreach (KeyValuePair<Guid, RepositoryEntry> keyValuePair in repositoryStates)
          {
            // A null proxy means the repository lookup failed and Failure holds the reason; it is
            // logged at most once per 60 s per repository.
            if (keyValuePair.Value.Proxy == null)
            {
              if (this.ShouldReportError(keyValuePair.Key, 60))
                logger.ErrorFormat(5500, ResourceStrings.vh(38884), keyValuePair.Key, keyValuePair.Value.Failure);
            }
            else
            {
              if (keyValuePair.Value.DeviceStatistics != null && keyValuePair.Value.DeviceStatistics.Any())
                this.statisticsManager.Update(keyValuePair.Key, keyValuePair.Value.DeviceStatistics);
              // A failed fetch leaves DeviceStatistics null, so only the error is logged and
              // recorded as a RepositoryStatus.
              if (keyValuePair.Value.Failure != null && this.ShouldReportError(keyValuePair.Key, 60))
              {
                logger.ErrorFormat(5501, ResourceStrings.vh(38825), keyValuePair.Value.Proxy.Repository.DataSource, keyValuePair.Value.Proxy.Repository.Catalog, keyValuePair.Value.Failure.GetExceptionChain(false));
                RepositoryStatus repositoryStatus = new RepositoryStatus()
                {
                  RepositoryKey = keyValuePair.Key,
                  DataSource = keyValuePair.Value.Proxy.Repository.DataSource,
                  Catalog = keyValuePair.Value.Proxy.Repository.Catalog,
                  LastError = keyValuePair.Value.Failure.GetExceptionChain(false)
                };
                this.statisticsManager.Update(repositoryStatus);
              }
            }
          }
          // Statistics are forwarded through the connection manager only on a remote instance with
          // distributed services enabled.
          if (this.serviceHost.Configuration.IsRemoteInstance && this.serviceHost.Configuration.EnableDistributedServices)
            this.serviceHost.ConnectionManager.SendStats();
          ClientCallbackManager.PushStatsToConnectedClients(null);
          if (++this.pollCount % 30L == 0L)
          {
            try
            {
              // A failing sweep is logged and does not stop the rest of the poll.
              this.statisticsManager.SweepDeletedEntries();
            }
            catch (Exception ex)
            {
              logger.ErrorFormat(5574, ResourceStrings.vh(38506), ex.GetExceptionChain(false));
            }
          }
        }
        catch (Exception ex)
        {
          // Any other failure ends this poll early, but the finally block still decides whether to
          // reschedule.
          logger.ErrorFormat(5502, ResourceStrings.vh(38437), ex.GetExceptionChain(false));
        }
      }
      finally
      {
        lock (this.statisticsManager)
        {
          // Activity is measured against the poll's start time. After more than two idle minutes
          // the timer is not re-armed, and the next NotifyClientAttached restarts polling.
          if ((startTime - this.lastClientActivity).TotalMinutes > 2.0)
          {
            this.isPolling = false;
          }
          else if (this.isPolling)
          {
            int elapsed = Math.Abs((int) (DateTime.UtcNow - startTime).TotalMilliseconds);
            if (elapsed >= 2500)
              logger.WarnFormat(5575, ResourceStrings.vh(38424), elapsed);
            // For example, a 1200 ms poll schedules the next one in 3800 ms, while a 3000 ms poll
            // logs a warning and waits the 2500 ms floor.
            int dueTime = Math.Max(PollIntervalMs - elapsed, 2500);
            this.timer.Change(dueTime, Timeout.Infinite);
          }
        }
      }
    }

    /// <summary>
    /// Exceptions are caught into the entry, so this task does not fail WhenAll. TryAdd keeps the
    /// first entry if a key appears twice.
    /// </summary>
    private async Task RefreshRepositoryAsync(
      Guid repositoryKey,
      ConcurrentDictionary<Guid, RepositoryEntry> repositoryStates,
      CancellationToken cancelToken)
    {
      RepositoryEntry entry = new RepositoryEntry(repositoryKey);
      if (entry.Proxy != null)
      {
        try
        {
          entry.DeviceStatistics = await entry.Proxy.GetTodaysStatistics(cancelToken);
        }
        catch (Exception ex)
        {
          entry.Failure = ex;
        }
      }
      repositoryStates.TryAdd(repositoryKey, entry);
    }

    /// <summary>
    /// Per-key throttling state: the time of the last report and how many reports were made.
    /// </summary>
    internal class ErrorDebounce
    {
      private DateTime lastErrorDateTime;
      private int errorsReported;

      public DateTime LastErrorDateTime
      {
        get
        {
          return this.lastErrorDateTime;
        }
        set
        {
          this.lastErrorDateTime = value;
        }
      }

      public int ErrorsReported
      {
        get
        {
          return this.errorsReported;
        }
        set
        {
          this.errorsReported = value;
        }
      }
    }

    /// <summary>
    /// Result of refreshing one repository. A null Proxy means Failure explains the failed lookup;
    /// otherwise DeviceStatistics or Failure is set.
    /// </summary>
    private class RepositoryEntry
    {
      private readonly RepositoryProxy proxy;
      private List<DeviceStatistic> deviceStatistics;
      private Exception failure;

      /// <summary>
      /// Lookup exceptions are turned into Failure with their exception chain, so constructing an
      /// entry does not throw from the lookup.
      /// </summary>
      public RepositoryEntry(Guid repositoryKey)
      {
        this.Failure = null;
        this.proxy = null;
        this.DeviceStatistics = null;
        try
        {
          this.proxy = RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repositoryKey);
          if (this.proxy == null)
            this.Failure = new Exception(string.Format(ResourceStrings.vh(37792), repositoryKey));
        }
        catch (Exception ex)
        {
          this.Failure = new Exception(string.Format(ResourceStrings.vh(38767), repositoryKey, ex.GetExceptionChain(false)));
        }
      }

      public RepositoryProxy Proxy => this.proxy;

      public List<DeviceStatistic> DeviceStatistics
      {
        get
        {
          return this.deviceStatistics;
        }
        set
        {
          this.deviceStatistics = value;
        }
      }

      public Exception Failure
      {
        get
        {
          return this.failure;
        }
        set
        {
          this.failure = value;
        }
      }
    }
  }
}
