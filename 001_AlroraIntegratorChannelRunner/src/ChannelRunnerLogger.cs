using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Integrator.Entity;
using Alrora.Share;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Alrora.Integrator.ChannelRunner
{
  [Target("ChannelRunnerLogger")]
  internal sealed partial class ChannelRunnerLogger : TargetWithLayout
  {
    #region Constructors

    /// <summary>
    /// Runs once, from the static Instance, so the console rules are removed and this target is
    /// registered before any alert is queued.
    /// </summary>
    private ChannelRunnerLogger(int maxQueuedAlerts)
    {
      MaxQueuedAlerts = maxQueuedAlerts;

      RemoveConsoleTarget();
      RegisterTarget();
    }

    #endregion

    #region Members

    private static bool _registered;

    /// <summary>
    /// Built at type load with a cap of 20 queued alerts.
    /// </summary>
    internal static readonly ChannelRunnerLogger Instance = new ChannelRunnerLogger(20);
    private readonly ConcurrentQueue<AlertDto> _alerts = new ConcurrentQueue<AlertDto>();
    private int _maxQueuedAlerts;

    public int MaxQueuedAlerts
    {
      get { return _maxQueuedAlerts; }
      set { _maxQueuedAlerts = value; }
    }

    /// <summary>
    /// Moves at most MaxQueuedAlerts alerts into the list, oldest first, and stops early once the
    /// queue is empty. Dequeued alerts are gone, so each is returned only once. The cap applies to
    /// the whole queue, not to each channel.
    /// </summary>
    public void GetAlerts(List<AlertDto> alerts)
    {
      for (var channelAlert = 0; channelAlert < MaxQueuedAlerts; channelAlert++)
      {
        AlertDto logAlert;
        if (!_alerts.TryDequeue(out logAlert))
          break;
        
        alerts.Add(logAlert);
      }
    }

    #endregion

    #region overrides

    /// <summary>
    /// Exceptions go to the emergency log rather than back into NLog, so a failing alert never
    /// breaks the caller's logging.
    /// </summary>
    protected override void Write(LogEventInfo logEvent)
    {
      try
      {
        _alerts.Enqueue(ToAlert(logEvent));

        // Drops the oldest entries so the queue keeps only the newest MaxQueuedAlerts, e.g. a
        // 21st error with a cap of 20 evicts the first.
        while (_alerts.Count > MaxQueuedAlerts)
        {
          AlertDto alert;
          if (!_alerts.TryDequeue(out alert))
            break;
        }
      }
      catch (System.Exception ex)
      {
        AssemblyResolver.EmergencyLogMessage("Error writing to AlroraLogger {0}", ex.GetExceptionChain());
      }
    }

    #endregion

    #region private methods

    public void RemoveConsoleTarget()
    {
      try
      {
        var reconfigure = false;
        var consoleType = typeof (ColoredConsoleTarget);
        // ToList takes a snapshot, because removing rules while enumerating LoggingRules would
        // throw.
        foreach (
            var ruleRemove in
                LogManager.Configuration.LoggingRules.Where(rule => rule.Targets.Any(t => t.GetType() == consoleType))
                    .ToList())
        {
          LogManager.Configuration.LoggingRules.Remove(ruleRemove);
          reconfigure = true;
        }
        if (reconfigure)
          LogManager.ReconfigExistingLoggers();
      }
      catch (System.Exception ex)
      {
        AssemblyResolver.EmergencyLogMessage("Error Removing ConsoleLogger {0}", ex.GetExceptionChain());
      }
    }

    public void RegisterTarget()
    {
      // A second registration would add a duplicate rule, and each error would then be queued
      // twice.
      if (_registered) return;
      _registered = true;
      try
      {
        LogManager.Configuration.AddTarget("ChannelRunnerLogger", this);

        Layout = "[${logger}] - ${message}";

        // Only Error and above, from every logger, become alerts.
        var rule1 = new LoggingRule("*", LogLevel.Error, this);
        LogManager.Configuration.LoggingRules.Add(rule1);

        LogManager.ReconfigExistingLoggers();
      }
      catch (System.Exception ex)
      {
        AssemblyResolver.EmergencyLogMessage("Error registering AlroraLogger {0}",
            ex.GetExceptionChain());
      }
    }

    #endregion
  }
}
