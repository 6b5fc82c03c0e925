/*
 * Forces garbage collections, either on demand through RunGC or from a periodic timer, and can ask
 * the runtime to compact the large object heap on the next full collection. The timer starts idle
 * and begins ticking only when StartLobCompactionService reads a positive interval from
 * configuration. On each tick, compaction is requested only when managed memory exceeds
 * LobCompactionMemoryTrigger. All state is static and shared across the process.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Runtime;
using System.Threading;
using Alrora.Core;
using Alrora.Share.Logger;
using Microsoft.Win32;

namespace Alrora.Share
{
    public class GCHelper
    {
        private static readonly ILogger _log;
        /// <summary>
        /// Created with no due time or period, so it never fires until Change is called.
        /// </summary>
        private static readonly Timer _timer;
        /// <summary>
        /// Setter of GCSettings.LargeObjectHeapCompactionMode, found by reflection; it stays null
        /// if the property or the lookup is missing, and compaction requests then do nothing.
        /// </summary>
        private static readonly MethodInfo _gcForceFullCompaction;
        /// <summary>
        /// Interval in milliseconds; int.MinValue marks that no interval has been set yet.
        /// </summary>
        private static int _beginScheduleTimer;
        private static long _lohCompactionMemoryTrigger;

        static GCHelper()
        {
            _log = LogManager.GetLogger("Alrora.Core.GCHelper");
            _beginScheduleTimer = int.MinValue;

            try
            {
                _timer = new Timer(CompactOnTimer);
                PropertyInfo prop = typeof(GCSettings).GetProperty("LargeObjectHeapCompactionMode", BindingFlags.Static | BindingFlags.Public);
                if (null != prop)
                    _gcForceFullCompaction = prop.GetSetMethod();
            }
            catch (Exception e)
            {
                _log.ErrorFormat(5465, "Failed to schedule the next LOB compaction {0}",
                    e.GetExceptionChain());
            }

            // Default memory trigger is 500MB
            LobCompactionMemoryTrigger = 500 * 1024 * 1024;
        }

        public static long LobCompactionMemoryTrigger
        {
            get { return _lohCompactionMemoryTrigger; }
            set { _lohCompactionMemoryTrigger = value; }
        }

        public static void StartLobCompactionService()
        {
            try
            {
                int timerDue;
                // A setting of 15 makes the timer first fire after 900,000 ms and then repeat at
                // that period; a missing, non-numeric, zero or negative value leaves the timer
                // idle.
                if (int.TryParse(ConfigurationManager.AppSettings["LobCompactionFrequencyMinutes"], out timerDue))
                {
                    if (timerDue > 0)
                    {
                        _beginScheduleTimer = timerDue * 60 * 1000;
                        _timer.Change(_beginScheduleTimer, _beginScheduleTimer);
                    }
                }
            }
            catch (Exception e)
            {
                _log.DebugFormat("Unable to schedule the next scheduled LOB compaction {0}",
                    e.GetExceptionChain());
            }

            // No scheduling specified, defaulting to 1 hour
            if (_beginScheduleTimer == int.MinValue)
                _beginScheduleTimer = 3600 * 1000;
        }

        public static void RunGC(bool scheduleLohCompaction)
        {
            try
            {
                if (_log.IsTraceEnabled)
                    _log.Trace(string.Format("GC started, scheduling LOB compaction: {0}, Memory:{1} MB", scheduleLohCompaction, GC.GetTotalMemory(false) / 1024 / 1024));

                // The compaction mode must be set first, because it takes effect only on the next
                // blocking full collection, which GC.Collect below performs once finalizers have
                // run.
                if (scheduleLohCompaction)
                    CompactOnTimer();
                GC.WaitForPendingFinalizers();

                // Release and clean memory used by framework if apply
                GC.Collect();
            }
            catch (Exception e)
            {
                _log.Error(5964, string.Format("Exception occured during GC {0}", e.GetExceptionChain()));
            }
        }

        /// <summary>
        /// Returns true when the compaction mode was set, and false when the setter is unavailable
        /// or the invocation throws.
        /// </summary>
        private static bool CompactOnTimer()
        {
            if (_gcForceFullCompaction != null)
            {
                try
                {
                    // GCLargeObjectHeapCompactionMode.CompactOnce
                    _gcForceFullCompaction.Invoke(null, new object[] { 2 });
                    return true;
                }
                catch
                {
                    // Pass thru
                }
            }
            return false;
        }

        /// <summary>
        /// With the default 500 MB trigger, compaction is requested only above 524,288,000 bytes; a
        /// collection runs either way.
        /// </summary>
        private static void CompactOnTimer(object state)
        {
            RunGC(GC.GetTotalMemory(false) > LobCompactionMemoryTrigger);
        }
    }
}
