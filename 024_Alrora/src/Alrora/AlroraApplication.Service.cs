using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Queue;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora
{
	public static class AlroraApplication
	{
		private static readonly ILogger Logger = LogManager.GetLogger( "AlroraApplication" );

		private static readonly ManualResetEvent SleepEvent = new ManualResetEvent( false );
		private static EventWaitHandle m_Locker;
		private static bool m_IsShuttingDown;
		private static bool m_OwnsLock;
		private static readonly object LockSyncRoot = new object();

		private static Guid? m_ApplicationServerKey;
		public static Guid ApplicationServerKey {
			get {
				if ( m_ApplicationServerKey == null )
					m_ApplicationServerKey = Initializer.GetInstance<InstallConfiguration>().ApplicationServerKey;
				return m_ApplicationServerKey.Value;
			}
		}

		public static bool Sleep( int milliseconds )
		{
			return SleepEvent.WaitOne( milliseconds );
		}

		/// <summary>
		/// Starts the application, ensuring that no other instance is running by acquiring a global lock.
		/// </summary>
		/// <param name="startAttempFailedAction">
		/// An <see cref="Action&lt;int&gt;"/> delegate that is executed each time an unsuccessful attempt to acquire the lock is made. 
		/// The delegate accepts a single int parameter where the value is the number of failed attempts so far.
		/// If the <paramref name="startAttempFailedAction"/> is <c>null</c> then no action is taken between attempts.
		/// </param>
		/// <returns><see langword="true"/> if the application lock was acquired; otherwise <see langword="false"/>.</returns>
		public static bool Start( Action<int> startAttempFailedAction = null )
		{
			var acquired = Acquire( -1, startAttempFailedAction );

			if ( acquired )
			{
				// The LocalDB instance is started only by the instance holding the lock; a start
				// failure is logged and does not undo the acquisition.
				InstallConfiguration installConfig = Initializer.TryGetInstance<InstallConfiguration>();

				if ( installConfig != null && installConfig.IsLocalDbInstall )
				{
					// Kept so Shutdown stops only an instance that this process started.
					m_LocalDbInstallConfiguration = installConfig;

					try
					{
						SqlLocalDbUtility.StartInstance( ResourceStrings.vh( 33111 ) );
					}
					catch ( Exception exception )
					{
						Logger.ErrorFormat( Event.StartingSqlLocalDbInstance, "Failed to start SqlLocalDb instance with an exception:\n{0}", exception.GetExceptionChain() );
					}
				}
			}

			return acquired;
		}

		public static void InitiateShutdown()
		{
			// Unlocked fast path; the check is repeated under the lock so shutdown runs only once.
			if ( m_IsShuttingDown )
				return;

			lock ( LockSyncRoot )
			{
				if ( m_IsShuttingDown )
					return;
				m_IsShuttingDown = true;
				// Wakes any thread waiting in Sleep, which stops Acquire loops.
				SleepEvent.Set();

                if ( m_Locker != null )
					m_Locker.Close();
			}
		}

		private static InstallConfiguration m_LocalDbInstallConfiguration;

		public static void Shutdown()
		{
            if ( m_LocalDbInstallConfiguration != null && m_LocalDbInstallConfiguration.IsLocalDbInstall )
				Task.Run( () => {
					try
					{
						SqlLocalDbUtility.StopInstance( ResourceStrings.vh( 33111 ) );
					}
					catch ( Exception exception )
					{
						Logger.ErrorFormat( Event.StoppingSqlLocalDbInstance, "Failed to stop SqlLocalDb instance with an exception:\n{0}", exception.GetExceptionChain() );
					}
				} );
		}

		public static bool IsShuttingDown {
			get { return m_IsShuttingDown; }
		}

		public static bool OwnsLock {
			get { return m_OwnsLock; }
		}

		/// <summary>
		/// Tries to acquires a global lock with an optional timeout.
		/// </summary>
		/// <param name="timeoutInMilliseconds">
		/// The time, in milliseconds, to make attempts to acquire the lock before giving up and returning <see langword="false"/>.
		/// If the <paramref name="timeoutInMilliseconds"/> value is <c>-1</c> then the method will wait indefinitely.
		/// </param>
		/// <param name="acquireAttempFailedAction">
		/// An <see cref="Action&lt;int&gt;"/> delegate that is executed each time an unsuccessful attempt to acquire the lock is made. 
		/// The delegate accepts a single int parameter where the value is the number of failed attempts so far.
		/// If the <paramref name="acquireAttempFailedAction"/> is <c>null</c> then no action is taken between attempts.
		/// </param>
		/// <returns><see langword="true"/> if the lock was acquired; otherwise <see langword="false"/>.</returns>
		public static bool Acquire( int timeoutInMilliseconds, Action<int> acquireAttempFailedAction = null )
		{
			EventWaitHandleSecurity security = null;

			var failAttempts = 0;
			// The retry interval is a fifth of the timeout but never under two seconds: 20000
			// gives 4000 ms, while -1 or 5000 give 2000 ms.
			int sleepTimeInMilliseconds = Math.Max( 2000, timeoutInMilliseconds / 5 );
			var timeout = Stopwatch.StartNew();

			while ( true )	// Loop until acquired, timeout or the application is shutting down.
			{
				if ( TryAcquire( ref security ) )
					return true;

				if ( acquireAttempFailedAction != null )
					acquireAttempFailedAction( ++failAttempts );

				// Sleep returns true only once InitiateShutdown has set SleepEvent, so a shutdown
				// ends the wait with false instead of a further attempt.
				if ( Sleep( sleepTimeInMilliseconds ) )
					return false;

				if ( timeoutInMilliseconds == -1 )
					continue;

				// The timeout is checked only after a full sleep, so the call can take up to one
				// interval longer than the timeout.
				if ( timeout.ElapsedMilliseconds > timeoutInMilliseconds )
					return false;
			}
		}

		public static bool TryAcquire()
		{
			EventWaitHandleSecurity security = null;
			return TryAcquire( ref security );
		}

		private static bool TryAcquire( ref EventWaitHandleSecurity eventWaitHandleSecurity )
		{
			if ( m_IsShuttingDown )
				return false;

			// The security descriptor is built once per Acquire call and reused through the ref
			// parameter on every retry.
			if ( eventWaitHandleSecurity == null )
			{
				var everyoneSid = new SecurityIdentifier( WellKnownSidType.WorldSid, null );
				eventWaitHandleSecurity = new EventWaitHandleSecurity();

				eventWaitHandleSecurity.AddAccessRule( new EventWaitHandleAccessRule( everyoneSid, EventWaitHandleRights.FullControl, AccessControlType.Allow ) );
				eventWaitHandleSecurity.AddAccessRule( new EventWaitHandleAccessRule( everyoneSid, EventWaitHandleRights.ChangePermissions, AccessControlType.Deny ) );
				eventWaitHandleSecurity.AddAccessRule( new EventWaitHandleAccessRule( everyoneSid, EventWaitHandleRights.Delete, AccessControlType.Deny ) );
			}

			if ( m_OwnsLock )
				return true;

			// Rechecked under LockSyncRoot so two threads cannot both create the handle and
			// overwrite m_Locker.
			lock ( LockSyncRoot )
			{
				if ( m_OwnsLock )
					return true;

				EventWaitHandle eventWaitHandle = null;
				try
				{
					// Ownership is decided only by whether this call created the named event;
					// keeping the handle open keeps the name alive so every later creator gets
					// false.
					eventWaitHandle = new EventWaitHandle( false, EventResetMode.ManualReset, "AlroraApplicationLock", out m_OwnsLock, eventWaitHandleSecurity );

					if ( m_OwnsLock )
					{
						m_Locker = eventWaitHandle;
						// Cleared so the finally block does not close the handle that now holds
						// the lock.
						eventWaitHandle = null;
					}
				}
				catch ( Exception ) {}
				finally
				{
					// A handle to an event created elsewhere is closed at once so this process
					// does not keep another instance's name alive.
					if ( eventWaitHandle != null )
						eventWaitHandle.Close();
				}
			}

			return m_OwnsLock;
		}
	}
}
