/*
 * Adapts an NLog logger to the program's ILogger and ILog interfaces. Level methods check that
 * their level is enabled, build an NLog LogEventInfo and pass it to PublishLogEvent.
 * PublishLogEvent adds an event id for warnings and above, runs the internal delegate and the
 * LoggingEvent handlers, then writes through NLog. Write marks events as user events and moves
 * small ids into the user range, while Audit tags events with user and endpoint and writes to NLog
 * directly.
 */
using Alrora.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Alrora.Share.Logger
{
	public class Logger : Alrora.Core.ILogger, ILog
	{
		/// <summary>
		/// Write treats any id below this value as a system id and shifts it up by this amount.
		/// </summary>
		public const int StartOfUserEventIds = 10000;

		private readonly NLog.Logger m_logger;

		// Using an event causes problems with AppDomain unloading and with add and remove handlers not being able to set the delegate to null
		private LogDelegate m_logDelegate;

		/// <summary>
		/// Subscriptions use a compare-and-exchange loop instead of a lock. Each pass combines the
		/// handler with the value last read and stores the result only if the field still holds
		/// that value; otherwise the loop retries with the newer value.
		/// </summary>
		internal event LogDelegate LogDelegate
		{
			add
			{
				LogDelegate comparand = m_logDelegate;
				LogDelegate logDelegate;

				do
				{
					logDelegate = comparand;
					LogDelegate newValue = (LogDelegate)Delegate.Combine( logDelegate, value );
					comparand = Interlocked.CompareExchange( ref m_logDelegate, newValue, logDelegate );
				} while( comparand != logDelegate );
			}
			remove
			{
				LogDelegate comparand = m_logDelegate;
				LogDelegate logDelegate;

				do
				{
					logDelegate = comparand;
					// Removal uses the same retry loop, and removing the last handler leaves the
					// field null.
					LogDelegate newValue = (LogDelegate)Delegate.Remove( logDelegate, value );
					comparand = Interlocked.CompareExchange( ref m_logDelegate, newValue, logDelegate );
				} while( comparand != logDelegate );
			}
		}

		/// <summary>
		/// This is a public delegate field, not an event, so callers can assign it as well as add
		/// to it. Each published event gets a new LogEventArgs.
		/// </summary>
		public EventHandler<LogEventArgs> LoggingEvent;

		private string m_Name;

		public Logger( NLog.Logger logger )
		{
			m_logger  = logger;
			m_Name    = logger.Name;
		}

		#region ILogger Members
		//
		public String Name
		{
			// The constructor fills this from NLog. If the setter later stores null, the getter
			// falls back to the NLog name and caches it.
			get { return m_Name ?? (m_Name = m_logger.Name); }
			set { m_Name = value; }
		}

		public void Write( EventSeverity severity, string format, params object[] args )
		{
			Write( severity, 0, format, args );
		}

		public void Write( EventSeverity severity, Int32 errorId, string format, params object[] args )
		{
			// EventSeverity and NLog levels are matched by ordinal, so both must use the same
			// numbering.
			LogLevel level = LogLevel.FromOrdinal( (int)severity );
			if( !m_logger.IsEnabled( level ) )
				return;

			var logEventInfo = new LogEventInfo( level, Name, null, format, args );

			// default to a user event.
			logEventInfo.Properties[ "IsUserEvent" ] = null;

			// Convert system event ids to user event ids
			if( errorId < StartOfUserEventIds )
				errorId += StartOfUserEventIds;

			// For example, id 0 becomes 10000 and 5148 becomes 15148, while 12000 stays 12000.
			PublishLogEvent( logEventInfo, errorId );
		}

		/// <summary>
		/// Only the key's presence matters, since Write stores null under it. Events from Trace,
		/// Info, Error and the other level methods never carry this key.
		/// </summary>
		public static bool IsUserEvent( LogEventInfo logEvent ) => logEvent.Properties.ContainsKey( "IsUserEvent" );

		/// <summary>
		/// Audit is used as an extension of the ILogger interface to just redirect to the NLog-base ILogging object.
		/// </summary>
		public void Audit( OperationContext operationContext, EventSeverity severity, string format, params object[] args )
		{
			Audit( GetUserFromContext( operationContext ), GetUserIpAddressFromContext( operationContext ), severity, format, args );
		}

		public static String GetUserIpAddressFromContext( OperationContext operationContext )
		{
			try
			{
				// A null context, a missing remote endpoint property or any exception returns an
				// empty string.
				return operationContext?.IncomingMessageHeaders != null && operationContext.IncomingMessageProperties.ContainsKey( RemoteEndpointMessageProperty.Name )
					? ((RemoteEndpointMessageProperty)operationContext.IncomingMessageProperties[ RemoteEndpointMessageProperty.Name ]).Address
					: string.Empty;
			}
			catch { return string.Empty; }
		}

		public static String GetUserFromContext( OperationContext operationContext )
		{
			try
			{
				// The name is taken from the context identity, then the current service security
				// context, then the current or anonymous Windows identity. Any exception returns
				// an empty string.
				return operationContext?.ServiceSecurityContext?.PrimaryIdentity?.Name
				    ?? ServiceSecurityContext.Current?.PrimaryIdentity?.Name
					?? (System.Security.Principal.WindowsIdentity.GetCurrent() ?? System.Security.Principal.WindowsIdentity.GetAnonymous() ).Name;
			}
			catch { return string.Empty; }
		}

		public void Audit( string user, string endpoint, EventSeverity severity, string format, params object[] args )
		{
			LogLevel level = LogLevel.FromOrdinal( (int)severity );
			if( !m_logger.IsEnabled( level ) )
				return;

			var logEventInfo = new LogEventInfo( level, Name, null, format, args );

			logEventInfo.Properties[ "IsAuditEvent" ] = user;
			logEventInfo.Properties[ "AuditEndpoint" ] = endpoint;

			// Audit events skip PublishLogEvent, so they carry no EventId and neither the delegate
			// nor LoggingEvent handlers see them.
			m_logger.Log( CallerType, logEventInfo );
		}

		public static bool IsAuditEvent( LogEventInfo logEvent ) => logEvent.Properties.ContainsKey( "IsAuditEvent" );

		public void Trace( object message )
		{
			if( IsTraceEnabled )
				PublishLogEvent( 0, LogLevel.Trace, message );
		}

		public void TraceFormat( string format, params object[] args )
		{
			if( IsTraceEnabled )
				PublishLogEvent( 0, LogLevel.Trace, null, format, args, null );
		}

		public void TraceFormat( IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsTraceEnabled )
				PublishLogEvent( 0, LogLevel.Trace, formatProvider, format, args, null );
		}

		public void Debug( object message )
		{
			if( IsDebugEnabled )
				PublishLogEvent( 0, LogLevel.Debug, message );
		}

		public void DebugFormat( string format, params object[] args )
		{
			if( IsDebugEnabled )
				PublishLogEvent( 0, LogLevel.Debug, null, format, args, null );
		}
		public void DebugFormat( IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsDebugEnabled )
				PublishLogEvent( 0, LogLevel.Debug, formatProvider, format, args, null );
		}

		public void Info( object message )
		{
			if( IsInfoEnabled )
				PublishLogEvent( 0, LogLevel.Info, message );
		}

		public void InfoFormat( string format, params object[] args )
		{
			if( IsInfoEnabled )
				PublishLogEvent( 0, LogLevel.Info, null, format, args, null );
		}

		public void InfoFormat( IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsInfoEnabled )
				PublishLogEvent( 0, LogLevel.Info, formatProvider, format, args, null );
		}

		public void Warn( Int32 eventId, object message )
		{
			if( IsWarnEnabled )
				PublishLogEvent( eventId, LogLevel.Warn, message );
		}

		public void WarnFormat( string format, params object[] args )
		{
			WarnFormat( 0, format, args );
		}

		public void WarnFormat( int eventId, string format, params object[] args )
		{
			if( IsWarnEnabled )
				PublishLogEvent( eventId, LogLevel.Warn, null, format, args, null );
		}

		public void WarnFormat( int eventId, IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsWarnEnabled )
				PublishLogEvent( eventId, LogLevel.Warn, formatProvider, format, args, null );
		}

		public void Error( Int32 eventId, object message )
		{
			if( IsErrorEnabled )
				PublishLogEvent( eventId, LogLevel.Error, message );
		}

		public void ErrorFormat( int eventId, string format, params object[] args )
		{
			if( IsErrorEnabled )
				PublishLogEvent( eventId, LogLevel.Error, null, format, args, null );
		}

		public void ErrorFormat( int eventId, IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsErrorEnabled )
				PublishLogEvent( eventId, LogLevel.Error, formatProvider, format, args, null );
		}

		public void Fatal( Int32 eventId, object message )
		{
			if( IsFatalEnabled )
				PublishLogEvent( eventId, LogLevel.Fatal, message );
		}

		public void FatalFormat( int eventId, string format, params object[] args )
		{
			if( IsFatalEnabled )
				PublishLogEvent( eventId, LogLevel.Fatal, null, format, args, null );
		}

		public void FatalFormat( int eventId, IFormatProvider formatProvider, string format, params object[] args )
		{
			if( IsFatalEnabled )
				PublishLogEvent( eventId, LogLevel.Fatal, formatProvider, format, args, null );
		}

		public bool IsEnabled( EventSeverity severity ) => m_logger.IsEnabled( LogLevel.FromOrdinal( (int)severity ) );

		public bool IsTraceEnabled => m_logger.IsTraceEnabled;

		public bool IsDebugEnabled => m_logger.IsDebugEnabled;

		public bool IsInfoEnabled => m_logger.IsInfoEnabled;

		public bool IsWarnEnabled => m_logger.IsWarnEnabled;

		public bool IsErrorEnabled => m_logger.IsErrorEnabled;

		public bool IsFatalEnabled => m_logger.IsFatalEnabled;

		#endregion

		private void PublishLogEvent( Int32 eventId, LogLevel logLevel, object objectMessage )
		{
			// A null message is logged as an empty string, with no arguments. The event is named
			// from the NLog logger rather than the Name property, so a name set through the setter
			// does not apply here.
			var logEventInfo = new LogEventInfo( logLevel, m_logger.Name, null, ( objectMessage ?? string.Empty ).ToString(), null );
			PublishLogEvent( logEventInfo, eventId );
		}

		private void PublishLogEvent( int eventId, LogLevel logLevel, IFormatProvider formatProvider, string message, object[] args, Exception exception )
		{
			var logEventInfo = new LogEventInfo( logLevel, Name, formatProvider, message, args, exception );
			PublishLogEvent( logEventInfo, eventId );
		}

		private void PublishLogEvent( LogEventInfo logEventInfo, Int32 errorId )
		{
			var logLevel = logEventInfo.Level.Ordinal;
			// Only Warn, Error and Fatal events get an EventId, and only for ids 1 to 65535; for
			// example, Error with id 70000 is logged without one.
			if( logLevel >= LogLevel.Warn.Ordinal )
			{
				if( errorId > 0 && errorId <= 65535 )
					logEventInfo.Properties[ "EventId" ] = errorId;
			}

			// Handlers run synchronously before NLog writes the event, so an exception from a
			// handler keeps the event from reaching NLog.
			if( m_logDelegate != null )
				m_logDelegate.Invoke( this, logEventInfo );

			if( LoggingEvent != null )
				LoggingEvent( this, new LogEventArgs( logEventInfo ) );

			m_logger.Log( CallerType, logEventInfo );
		}

		/// <summary>
		/// This type is passed to NLog with each write so NLog can skip this wrapper's frames when
		/// finding the call site.
		/// </summary>
		private static readonly Type CallerType = typeof( Logger );
	}
}
