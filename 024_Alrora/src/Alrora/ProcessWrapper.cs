/*
 * Runs one child process per execution group, guarded by a named system-wide mutex whose name
 * includes the group's GUID. A caller acquires the mutex with TryAcquireLock before StartProcess,
 * which refuses to start without it and throttles rapid restarts. When the child exits,
 * ProcessExited sets Command to Restart, flags the exit as unexpected if IsRunning is still true,
 * and raises Exited. Stop releases the mutex, waits for the child to exit, kills it if needed,
 * then acquires the mutex again and starts a new child. The m_SyncRoot monitor serializes
 * starting, releasing, killing and exit handling.
 */
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora
{
    internal class ProcessWrapper
    {
        private static readonly ILogger Logger = LogManager.GetLogger( "ProcessWrapper" );

        private readonly ProcessStartInfo m_ProcessStartInfo;
        private Process m_Process;
        private Mutex m_Lock;
        private readonly string m_LockName;

        private readonly object m_SyncRoot = new object();

        public EventHandler Exited;
        public EventHandler Started;

        public ProcessWrapper( Guid executionGroup, string hostWindowAppPath )
        {
            ExecutionGroup = executionGroup;
            // ToString returns this name, so log lines that format the instance show it.
            m_LockName = "AlroraGroup-" + executionGroup;
            m_ProcessStartInfo = new ProcessStartInfo
            {
                FileName = hostWindowAppPath,
                Arguments = string.Format( @"{0} /gui", ExecutionGroup ),
                LoadUserProfile = false,
                CreateNoWindow = false,
                UseShellExecute = true	// NOTE: UseShellExecute must be true in order to start the process in 
                // its own Session, without the current user's security token.
            };
			RestartAttempts = 0;
		}

        public Guid ExecutionGroup { get; private set; }

        public bool IsRunning { get; private set; }

		private int RestartAttempts { get; set; }
		/// <summary>
		/// Starts at DateTime.MinValue, so the first StartProcess call always falls outside the
		/// two-minute window and resets the counter.
		/// </summary>
		private DateTime LastRestart { get; set; }

		public ProcessCommand Command { get; set; }

        public bool OwnsLock {
            get { return m_Lock != null; }
        }

        public int ProcessId { get; set; }

        /// <summary>
        /// <see langword="true"/> if the process terminated unexpectedly; <see langword="false"/> if the process terminated as it as intended.
        /// </summary>
        public bool DiedUnexpectedly { get; private set; }

        /// <summary>
        /// NOTE: Using a lock prevents the possiblity of one branch attempting to starting  
        /// a process AFTER another branch starts one and before the lock is written to the 
        /// database.This can result in excess/orphaned processes being started in the cluster.
        /// </summary>
        public bool TryAcquireLock()
        {
            // Returns true at once if this instance already holds the mutex, so repeated calls are
            // harmless.
            if ( m_Lock != null )
                return true;

            var everyoneSid = new SecurityIdentifier( WellKnownSidType.WorldSid, null );
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule( new MutexAccessRule( everyoneSid, MutexRights.FullControl, AccessControlType.Allow ) );
            mutexSecurity.AddAccessRule( new MutexAccessRule( everyoneSid, MutexRights.ChangePermissions, AccessControlType.Deny ) );
            mutexSecurity.AddAccessRule( new MutexAccessRule( everyoneSid, MutexRights.Delete, AccessControlType.Deny ) );

            bool createdNew;
            // The initiallyOwned flag takes effect only when the named mutex is created new; if it
            // already exists, createdNew is false and this handle does not own it.
            m_Lock = new Mutex( true, m_LockName, out createdNew, mutexSecurity );

            if ( !createdNew )
            {
                // Closing only this handle leaves the mutex held by whoever created it.
                m_Lock.Close();
                m_Lock = null;
                Logger.ErrorFormat( Event.ProcessIsBusyStartingOrBeingStarted, "The {0} process appears to be busy starting or is already being started. Data is possibly corrupt.", ExecutionGroup );
                return false;    // Early exit where not created new implies not acquired.
            }

            return true;
        }

        public bool StartProcess()
        {
            lock ( m_SyncRoot )
            {
                // An already running child counts as success and no second process is started.
                if ( IsRunning )
                    return true;

                if ( !OwnsLock )
                    return false;  // Early exit where lock is not held.

                try
                {
	                var currentDateTime = DateTime.UtcNow;

					// The window is measured from the most recent start, and Math.Abs also accepts
					// a clock that moved backwards. For example, with starts one minute apart the
					// counter reaches 5 after the fifth start, and a sixth call within two minutes
					// of it is refused.
					if ( Math.Abs( (currentDateTime - LastRestart).TotalMinutes ) > 2 )
					{ // It's been at least 2 minutes since the process last died.
						RestartAttempts = 0;
					}
					else if ( RestartAttempts > 4 )
					{ // The process has died 5 times in the last 2 minutes. This is a VERY bad thing.
						Logger.Error( Event.ProcessHasDiedMoreThanFiveTimesInFewerthanTwoMinutes, string.Format( @"{0} has restarted more than 5 times in less than 2 minutes. Either there is a bug, or somebody has done something bad in code.", ExecutionGroup ) );
						return false;
					}

					// A new Process object is created for each start, and EnableRaisingEvents is
					// needed for ProcessExited to fire.
					m_Process = new Process { StartInfo = m_ProcessStartInfo, EnableRaisingEvents = true };
					m_Process.Exited += ProcessExited;

					Logger.DebugFormat( @"Starting an instance to host {0} with an independent session.", ExecutionGroup );

					m_Process.Start();

					ProcessId = m_Process.Id;
					LastRestart = currentDateTime;
					RestartAttempts++;

					IsRunning = true;
					if ( Started != null )
						Started( this, new ProcessEventArgs( ExecutionGroup, m_Process.Id ) );
				}
                catch ( Exception exception )
                {
                    Logger.ErrorFormat( Event.FailedToStartWithAnException, "Failed to start {0} with an exception:\n{1}", ExecutionGroup, exception.GetExceptionChain() );
                }

                return IsRunning;
            }
        }

        public void ReleaseLock()
        {
            lock ( m_SyncRoot )
            {
                if ( m_Lock == null )
                    return;

                // Clearing IsRunning before the exit is seen makes ProcessExited treat a following
                // exit as intended rather than unexpected.
                IsRunning = false;

                Mutex mutex = m_Lock;
                m_Lock = null;

                try
                {
                    // Mutex ownership belongs to a thread, so this call succeeds only on the
                    // thread that acquired it; a failure is logged and the handle is still
                    // disposed in the finally block.
                    mutex.ReleaseMutex();
                    mutex.Close();
					// An intended release clears the restart throttle.
					RestartAttempts = 0;
					Logger.DebugFormat( "Released exclusive start process lock within {0}.", this );
                }
                catch ( Exception e )
                {
                    Logger.ErrorFormat( Event.FailedToReleaseExclusiveStartLock, "Failed to release exclusive start process lock within {0} with an exception:\n{1}", this, e.GetExceptionChain() );
                }
                finally
                {
                    mutex.Dispose();
                }
            }
        }

	    private void ProcessExited(object sender, EventArgs args)
        {
            lock ( m_SyncRoot )
            {
                // Every exit, expected or not, leaves Restart as the pending command.
                Command = ProcessCommand.Restart;

                Logger.DebugFormat( "{0} exited; checking to see if it died unexpectedly.", ExecutionGroup );
                // IsRunning is still true only if no ReleaseLock happened before the exit.
                if ( IsRunning )
                {
                    Logger.ErrorFormat( Event.ProcessDiedUnexpectedly, "{0} died unexpectedly. Yikes!", ExecutionGroup );
                    DiedUnexpectedly = true;
                    IsRunning = false;
                }

                // Handlers run while m_SyncRoot is held; the monitor is reentrant, so a handler on
                // this thread may call StartProcess.
                if ( Exited != null )
                    Exited( this, args );
            }
        }

        internal enum ProcessCommand
        {
            None,
            MarkForRemoval,
            Restart
        }

        public void KillProcess()
        {
            lock ( m_SyncRoot )
            {
                try
                {
                    // Does nothing if no process was ever started or it has already ended.
                    if ( m_Process == null || m_Process.HasExited )
                        return;

                    Logger.DebugFormat( "Attempting to kill {0}.", this );
                    m_Process.Kill();
                }
                catch ( Exception exception )
                {
                    Logger.ErrorFormat( Event.FailedToKillProcess, "Failed to kill {0} with an exception:\n{1}", this, exception.GetExceptionChain() );
                }
            }
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return m_LockName;
        }

	    public void Stop()
	    {
		    try
		    {
			    if ( m_Process != null && m_Process.HasExited == false )
			    {
					// Attempt to let the process terminate gracefully
				    var managedKillEvent = new ManualResetEventSlim( false );
					try
				    {
					    // Subscribing before ReleaseLock ensures an exit triggered by the release
					    // is seen.
					    m_Process.Exited += ( sender, e ) => managedKillEvent.Set();
					    ReleaseLock();
						// The child gets 20 seconds to end by itself before it is killed.
						if ( managedKillEvent.Wait( 20000 ) == false )
						{
							KillProcess();
						}
				    }
				    finally
				    {
					    if ( managedKillEvent != null )
						    managedKillEvent.Dispose();
				    }
			    }
				
		    }
		    catch ( Exception exception )
		    {
			    Logger.ErrorFormat( Event.FailedToGracefullyShutdownProcess, "Attempted to gracefully shut down {0}, but ultimately failed with an exception:\n{1}", this, exception.GetExceptionChain() );
		    }
			
			// Stop ends by restarting: if TryAcquireLock fails, StartProcess returns false because
			// OwnsLock is false, so no process is started.
			try
		    {
				TryAcquireLock();
				StartProcess();
		    }
		    catch ( Exception exception )
		    {
			    Logger.ErrorFormat( Event.FailedToRecoverProcess, "Failed to kill {0} with an exception:\n{1}", this, exception.GetExceptionChain() );
		    }
		}
    }
}
