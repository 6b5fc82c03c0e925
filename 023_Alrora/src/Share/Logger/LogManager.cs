using System;
using System.Linq;
using Alrora.Core;

namespace Alrora.Share.Logger
{
	public class LogManager
	{
		public static Logger GetLogger( Type type )
		{
			return GetLogger( type.FullName );
		}

		public static Logger GetLogger( String name )
		{
			return new Logger( NLog.LogManager.GetLogger( name ) );
		}

		/// <summary>
		/// Removes the ConsoleLogger.
		/// This is useful when used in a WinForms application.
		/// </summary>
		public static void RemoveConsoleLogger()
		{
			try
			{
				bool changed = false;

				Type target = typeof( NLog.Targets.ColoredConsoleTarget );
				// ToList takes a snapshot so rules can be removed from the collection while
				// looping.
				foreach( NLog.Config.LoggingRule rule in NLog.LogManager.Configuration.LoggingRules.Where( rule => rule.Targets.Any( a => a.GetType() == target ) ).ToList() )
				{
					NLog.LogManager.Configuration.LoggingRules.Remove( rule );
					changed = true;
				}

				// Loggers are reconfigured only when a rule was actually removed.
				if( changed )
					NLog.LogManager.ReconfigExistingLoggers();
			}
			catch( Exception x )
			{
				AssemblyResolver.EmergencyLogMessage( "LogManager.RemoveConsoleLogger failed {0}", x.GetExceptionChain( false ) );
			}
		}


		public static void SetDebugFileTarget( ILogger iLogger, bool enable )
		{
			if( !( iLogger is Logger logger ) )
				return;

			try
			{
				// Debug file output needs a configured target named "File"; without it the call
				// does nothing.
				var target = NLog.LogManager.Configuration.ConfiguredNamedTargets.FirstOrDefault( a => a.Name == "File" );
				if( target == null )
					return;

				// Find the right LoggingRule
				var loggingRule = NLog.LogManager.Configuration.LoggingRules.FirstOrDefault( a => a.LoggerNamePattern == logger.Name );

				// We're asked to remove it and it's here so remove it.
				if( !enable )
				{
					// Disabling removes whichever rule has this exact name, even one not added
					// here.
					if( loggingRule != null )
					{
						NLog.LogManager.Configuration.LoggingRules.Remove( loggingRule );
						NLog.LogManager.ReconfigExistingLoggers();
					}

					return;
				}

				// We're asked to add it and the rule does not exist so add it with Debug level enabled.
				if( loggingRule == null )
				{
					// Final stops later rules from also handling this logger's events, and only
					// the Debug level is enabled on the rule.
					loggingRule = new NLog.Config.LoggingRule( logger.Name, target ) { Final = true };

					loggingRule.EnableLoggingForLevel( NLog.LogLevel.Debug );
					NLog.LogManager.Configuration.LoggingRules.Add( loggingRule );
					NLog.LogManager.ReconfigExistingLoggers();
				}
			}
			catch( Exception )
			{
			}
		}
	}
}
