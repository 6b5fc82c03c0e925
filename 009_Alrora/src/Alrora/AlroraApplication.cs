/*
 * Keeps one running instance of the application per machine by owning a named, system-wide event,
 * and coordinates start-up and shutdown around it. Start waits in Acquire until TryAcquire creates
 * that event, then starts the local database instance when the install configuration asks for one
 * and resets device statuses. InitiateShutdown sets a process-wide shutdown event that Sleep, and
 * so the retry loop in Acquire, watches, and closes the owned event. Shutdown stops the local
 * database only if Start recorded a local-database configuration. The ownership and shutdown flags
 * are changed under one lock object.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SR = System.Reflection;
using Alrora.Core;
using Alrora.Core.Extensions;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Queue;

namespace Alrora
{
    public static class AlroraApplication
    {
        static readonly ILogger s_logger = LogManager.GetLogger(SR.MethodBase.GetCurrentMethod().GetFullName());

        /// <summary>
        /// Handle of the named event, kept open only when this process created it; closing it gives
        /// up ownership.
        /// </summary>
        static EventWaitHandle s_exitEvent;
        /// <summary>
        /// Manual-reset, so once set it stays signalled and every later Sleep call returns true
        /// immediately.
        /// </summary>
        static readonly ManualResetEvent s_shutDownEvent = new ManualResetEvent(initialState: false);
        static bool s_isShuttingDown;
        static bool s_ownsLock;
        static Guid? s_applicationServerKey;
        static readonly object s_lock = new object();
        /// <summary>
        /// Set by Start only for local-database installs; Shutdown checks it to decide whether to
        /// stop the instance.
        /// </summary>
        static InstallConfiguration s_installConfiguration;
        static Action s_shutDownAction;
 

        public static Guid ApplicationServerKey
        {
            get
            {
                // Read once from the install configuration and cached, so later reads return the
                // same key.
                if (!s_applicationServerKey.HasValue)
                {
                    s_applicationServerKey = Initializer.GetInstance<InstallConfiguration>().ApplicationServerKey;
                }
                return s_applicationServerKey.Value;
            }
        }

         
        ///
        /// Returns true if alrora is shutting down meanwhile time
        /// 
        public static bool Sleep(int milliseconds)
        {
            return s_shutDownEvent.WaitOne(milliseconds);
        }

        public static bool Start(Action<int> startAttempFailedAction = null)
        {
            // A timeout of -1 retries until ownership is won or shutdown begins; the callback
            // receives the attempt number 1, 2, 3 and so on.
            var isStarted = Acquire(-1, startAttempFailedAction);
            if (!isStarted)
            {
                return false;
            }
            InstallConfiguration config = Initializer.TryGetInstance<InstallConfiguration>();
            if (config != null && config.IsLocalDbInstall)
            {
                s_installConfiguration = config;
                // Failures here and in the device status reset below are only logged, so Start
                // still returns true once ownership is held.
                try
                {
                    SqlLocalDbUtility.StartInstance(SqlLocalDbUtility.AlroraSqlLocalDbInstanceName);
                }
                catch (Exception ex)
                {
                    s_logger.ErrorFormat(5610, "AlroraApplication.Start: Failed to start the instance. ExceptionChain: {0}", ex.GetExceptionChain());
                }
            }

            try
            {
                ChannelMethods.Instance.ResetDeviceStatus();
            }
            catch (Exception ex)
            {
                s_logger.ErrorFormat(5611, "AlroraApplication.Start: Failed resetting device statuses. ExceptionChain: {0}", ex.GetExceptionChain());
            }

            return true;
        }

        public static void InitiateShutdown()
        {
            if (s_isShuttingDown) return;
            lock (s_lock)
            {
                // Checked again under the lock so only one caller sets the event and closes the
                // handle.
                if (s_isShuttingDown) return;
                s_isShuttingDown = true;
                s_shutDownEvent.Set();
                if (s_exitEvent != null) s_exitEvent.Close();
            }
        }

        public static void Shutdown()
        {
            if (s_installConfiguration != null && s_installConfiguration.IsLocalDbInstall)
            {
                if (s_shutDownAction == null)
                {
                    s_shutDownAction = () =>
                    {
                        try
                        {
                            SqlLocalDbUtility.StopInstance(SqlLocalDbUtility.AlroraSqlLocalDbInstanceName);
                        }
                        catch (Exception ex)
                        {
                            s_logger.ErrorFormat(5612, "AlroraApplication.Shutdown: Failed stopping the instance. ExceptionChain: {0}", ex.GetExceptionChain());
                        }
                    };
                }
                // Runs on the thread pool and is not awaited, so Shutdown returns before the
                // instance has stopped and errors reach only the log.
                Task.Run(s_shutDownAction);
            }
        }

        public static bool IsShuttingDown
        {
            get
            {
                return s_isShuttingDown;
            }
        }

        public static bool OwnsLock
        {
            get
            {
                return s_ownsLock;
            }
        }

        public static bool Acquire(int timeoutInMilliseconds, Action<int> acquireAttempFailedAction = null)
        {
            EventWaitHandleSecurity security = null;
            var n = 0;
            // The retry interval is a fifth of the timeout but at least 2000 ms: 30000 gives 6000,
            // while -1 gives 2000.
            var milliseconds = Math.Max(2000, timeoutInMilliseconds / 5);
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (TryAcquire(ref security))
                {
                    return true;
                }

                if (acquireAttempFailedAction != null)
                {
                    n += 1;
                    acquireAttempFailedAction(n);
                }

                // Returns false as soon as shutdown is signalled during the wait, ending the
                // retries.
                if (Sleep(milliseconds))
                {
                    return false;
                }

                if (timeoutInMilliseconds == -1)
                {
                    continue;
                }

                // Checked only after a failed attempt and a full wait, so with 30000 and a 6000
                // interval the loop can run until about 36000 ms.
                if (sw.ElapsedMilliseconds > timeoutInMilliseconds)
                {
                    return false;
                }
            }
        }

        public static bool TryAcquire()
        {
            EventWaitHandleSecurity security = null;
            return TryAcquire(ref security);
        }
        
        
        private static bool TryAcquire(ref EventWaitHandleSecurity security)
        {
            if (IsShuttingDown)
            {
                return false;
            }

            if (security == null)
            {
                // The event is made reachable by every account, with deny entries for changing its
                // permissions and deleting it; the rules are built once and reused across retries
                // through the ref parameter.
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                security = new EventWaitHandleSecurity();
                security.AddAccessRule(new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.FullControl, AccessControlType.Allow));
                security.AddAccessRule(new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.ChangePermissions, AccessControlType.Deny));
                security.AddAccessRule(new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.Delete, AccessControlType.Deny));
            }
            
            // Fast path without the lock; the same check is repeated once the lock is held.
            if (s_ownsLock)
                return true;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(s_lock, ref lockTaken);
                if (s_ownsLock)
                    return true;

                EventWaitHandle e = null;

                try
                {
                    // createdNew is true only when no event of this name existed yet, and the
                    // result is written straight into s_ownsLock.
                    e = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset, name: "Alrora.Main", createdNew: out s_ownsLock, eventSecurity: security);
                    if (s_ownsLock)
                    {
                        s_exitEvent = e;
                        e = null;
                    }
                }
                catch (Exception)
                {
                    // Ignore all event wait handle creation errors
                }
                finally
                {
                    // A handle opened on an event some other process created is closed at once so
                    // it does not keep that event alive.
                    if (e != null)
                    {
                        e.Close();
                    }
                }

                return s_ownsLock;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(s_lock);
                }
            }
        }
    }
}
