/*
 * Keeps per-channel run statistics in memory and packs them, together with the logger's queued
 * alerts, into a status push request. Each change bumps one shared sequence counter and stamps the
 * channel's holder with the new value. GetStatistics can then send only channels touched at or
 * after a lookback the caller supplies, and returns the current counter for the next call. Channel
 * events such as pulls, pushes, state changes and runs starting or ending map onto the Set
 * methods, and each of those locks the channel's holder while it updates it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alrora.Core;
using Alrora.Integrator.Common;

namespace Alrora.Integrator.ChannelRunner
{
  internal class ChannelRunnerStatisticsManager : IChannelRunnerStatisticsManager
  {
    #region Constructors

    public ChannelRunnerStatisticsManager()
    {
    }

    #endregion

    #region Members

    /// <summary>
    /// Keyed by channel. Entries are created lazily by GetHolder and removed only by RemoveChannel.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, StatisticsHolder> _channelStats =
        new ConcurrentDictionary<Guid, StatisticsHolder>();

    /// <summary>
    /// One sequence counter shared by all channels and raised only through Interlocked.Increment.
    /// It orders changes; it does not count them per channel.
    /// </summary>
    private int _counter;

    /// <summary>
    /// The same instance is reused by every GetStatistics call, which replaces its lists each time
    /// before handing it to the request.
    /// </summary>
    private readonly RemoteAgentStatistics _remoteAgentStatistics = new RemoteAgentStatistics();

    private StatisticsHolder GetHolder(Guid channelKey)
    {
      // A new channel is stamped with the next counter value, so it appears in the next report
      // even before any value is set. For example, with the counter at 5, the new holder gets
      // Touched 6.
      return _channelStats.GetOrAdd(channelKey,
          channel =>
          {
            var newStat = new RemoteAgentChannelStatistic { ChannelKey = channel };
            var statHolder = new StatisticsHolder(newStat);
            statHolder.Touched = Interlocked.Increment(ref _counter);
            return statHolder;
          });
    }

    public void RemoveChannel(Guid channelKey)
    {
      StatisticsHolder holder;
      _channelStats.TryRemove(channelKey, out holder);
    }

    public void SetQueued(Guid channelKey, int queued, DateTime dateQueued)
    {
      var holder = GetHolder(channelKey);

      // The lock keeps the compare-and-set of a channel's fields and its Touched stamp together
      // against concurrent updates to the same channel.
      lock (holder)
      {
        var dirty = false;
        if (holder.Statistic.Queued != queued)
        {
          holder.Statistic.Queued = queued;
          dirty = true;
        }
        // A null date always counts as a change, so the first call for a channel always restamps
        // it.
        if (!holder.Statistic.LastQueuedDateTime.HasValue || holder.Statistic.LastQueuedDateTime.Value != dateQueued)
        {
          holder.Statistic.LastQueuedDateTime = dateQueued;
          dirty = true;
        }

        // Unchanged input leaves Touched as it was, so repeating the same values does not cause
        // the channel to be reported again.
        if (!dirty) return;
        holder.Touched = Interlocked.Increment(ref _counter);
      }
    }

    public void SetProcessed(Guid channelKey, int processed, DateTime dateProcessed)
    {
      var holder = GetHolder(channelKey);

      lock (holder)
      {
        var dirty = false;
        if (holder.Statistic.Processed != processed)
        {
          holder.Statistic.Processed = processed;
          dirty = true;
        }
        if (!holder.Statistic.LastProcessedDateTime.HasValue ||
            holder.Statistic.LastProcessedDateTime.Value != dateProcessed)
        {
          holder.Statistic.LastProcessedDateTime = dateProcessed;
          dirty = true;
        }

        if (!dirty) return;
        holder.Touched = Interlocked.Increment(ref _counter);
      }
    }

    public void SetErrored(Guid channelKey, int errored, DateTime dateErrored)
    {
      var holder = GetHolder(channelKey);

      lock (holder)
      {
        var dirty = false;
        if (holder.Statistic.Errored != errored)
        {
          holder.Statistic.Errored = errored;
          dirty = true;
        }
        if (!holder.Statistic.LastErroredDateTime.HasValue || holder.Statistic.LastErroredDateTime.Value != dateErrored)
        {
          holder.Statistic.LastErroredDateTime = dateErrored;
          dirty = true;
        }
        if (!dirty) return;
        holder.Touched = Interlocked.Increment(ref _counter);
      }
    }

    public void SetState(Guid channelKey, ChannelState requestedState, ChannelState actualState)
    {
      var holder = GetHolder(channelKey);

      lock (holder)
      {
        var dirty = false;
        if (holder.Statistic.RequestedState != requestedState)
        {
          holder.Statistic.RequestedState = requestedState;
          dirty = true;
        }
        if (holder.Statistic.ActualState != actualState)
        {
          holder.Statistic.ActualState = actualState;
          dirty = true;
        }
        if (!dirty) return;
        holder.Touched = Interlocked.Increment(ref _counter);
      }
    }

    public void SetChannelVersion(Guid channelKey, Guid versionKey)
    {
      var holder = GetHolder(channelKey);

      lock (holder)
      {
        var dirty = false;
        if (!holder.Statistic.ChannelVersion.HasValue || holder.Statistic.ChannelVersion.Value != versionKey)
        {
          holder.Statistic.ChannelVersion = versionKey;
          dirty = true;
        }
        if (!dirty) return;
        holder.Touched = Interlocked.Increment(ref _counter);
      }
    }

    public void GetStatistics(PushStatusRequest statRequest, int batchLookback, out int packCount)
    {
      List<RemoteAgentChannelStatistic> statistics;
      List<Entity.AlertDto> alerts;

      // CompareExchange with 0 and 0 is an atomic read of the counter. A caller that passes this
      // value back as batchLookback next time receives only channels stamped at or after it.
      packCount = Interlocked.CompareExchange(ref _counter, 0, 0);

      statistics = new List<RemoteAgentChannelStatistic>(_channelStats.Count);
      _remoteAgentStatistics.ChannelStatistics = statistics;

      // For example, holders stamped 3, 7 and 9 with a lookback of 7 yield the last two.
      statistics.AddRange(
          _channelStats.Where(kv => kv.Value.Touched >= batchLookback).Select(kv => kv.Value.Statistic));

      // This is only a capacity hint. GetAlerts adds at most MaxQueuedAlerts alerts in total.
      alerts = new List<Entity.AlertDto>(_remoteAgentStatistics.ChannelStatistics.Count * ChannelRunnerLogger.Instance.MaxQueuedAlerts);
      // Alerts are not filtered by batchLookback; whatever the logger holds at this moment goes
      // into this request.
      ChannelRunnerLogger.Instance.GetAlerts(alerts);

      _remoteAgentStatistics.Alerts = alerts;
      statRequest.SetStatistics(_remoteAgentStatistics);
    }

    /// <summary>
    /// A channel starts running the given configuration.
    /// </summary>
    public void BeginChannelRun(Guid channelKey, Guid channelConfigurationKey)
    {
      SetChannelVersion(channelKey, channelConfigurationKey);
    }

    public void UpdateChannelRun(Guid channelKey, ChannelState requestedState, ChannelState actualState)
    {
      SetState(channelKey, requestedState, actualState);
    }

    /// <summary>
    /// A deleted channel is no longer reported.
    /// </summary>
    public void EndChannelRun(Guid channelKey)
    {
      RemoveChannel(channelKey);
    }

    public void StateChanged(Guid channelGuid, ChannelState sourceChannelState, ChannelState targetChannelState)
    {
      // The requested state is read back and kept as it is, so only the actual state changes, to
      // the target state.
      SetState(channelGuid, GetHolder(channelGuid).Statistic.RequestedState, targetChannelState);
    }

    /// <summary>
    /// A batch pulled into the channel counts as queued, a batch pushed out of it as processed.
    /// </summary>
    public void PayloadPulled(Guid channelGuid, int batchId, DateTime pulledDate)
    {
      // The new count is the holder's current value plus one; the batch id does not enter the
      // statistic.
      SetQueued(channelGuid, GetHolder(channelGuid).Statistic.Queued + 1, pulledDate);
    }

    public void PayloadPushed(Guid channelGuid, int batchId, DateTime pushedDate)
    {
      SetProcessed(channelGuid, GetHolder(channelGuid).Statistic.Processed + 1, pushedDate);
    }

    /// <summary>
    /// Pairs a channel's statistic with the counter value of its last change. The holder is also
    /// the lock object for that channel.
    /// </summary>
    private class StatisticsHolder
    {
      #region Constructors

      public StatisticsHolder(RemoteAgentChannelStatistic statistic)
      {
        Statistic = statistic;
      }

      #endregion

      #region Members

      public RemoteAgentChannelStatistic Statistic { get; private set; }
      public int Touched { get; set; }

      #endregion
    }

    #endregion
  }
}
