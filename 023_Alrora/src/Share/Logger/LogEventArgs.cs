/*
 * Wraps an NLog event for the Logger.LoggingEvent handlers, exposing its timestamp, formatted text
 * and level, with the NLog level ordinal cast straight to EventSeverity.
 */
using Alrora.Core;
using System;

namespace Alrora.Share.Logger
{
	public class LogEventArgs : EventArgs
	{
		private readonly NLog.LogEventInfo m_logEventInfo;

		public LogEventArgs( NLog.LogEventInfo logEventInfo )
		{
			m_logEventInfo = logEventInfo;
		}

		public DateTime CreatedDateTime
		{
			get { return m_logEventInfo.TimeStamp; }
		}

		public EventSeverity EventSeverity
		{
			get { return (EventSeverity) m_logEventInfo.Level.Ordinal; }
		}

		public string FormattedMessage
		{
			get { return m_logEventInfo.FormattedMessage; }
		}
	}
}
