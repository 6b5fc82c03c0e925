/*
 * Logging contract on top of ILog with six levels, Trace through Fatal. Each level has a
 * plain-object call plus format overloads that take params arguments and, optionally, an
 * IFormatProvider. Warn, Error and Fatal take an int event id first. The Is…Enabled flags let
 * callers check a level before building an expensive message.
 */
using System;
using Alrora.Share;

namespace Alrora.Core
{
	public interface ILogger : ILog
	{
		void Trace(object message);
		void TraceFormat(string format, params object[] args);
		void TraceFormat(IFormatProvider formatProvider, string format, params object[] args);

		void Debug(object message);
		void DebugFormat(string format, params object[] args);
		void DebugFormat(IFormatProvider formatProvider, string format, params object[] args);

		void Info(object message);
		void InfoFormat(string format, params object[] args);
		void InfoFormat(IFormatProvider formatProvider, string format, params object[] args);

		void Warn(int eventId, object message);
		void WarnFormat(int eventId, string format, params object[] args);
		/// <summary>
		/// This is the only warning-or-above overload without an event id. Warn, Error and Fatal
		/// themselves have no such form.
		/// </summary>
		void WarnFormat(string format, params object[] args);
		void WarnFormat(int eventId, IFormatProvider formatProvider, string format, params object[] args);

		void Error(int eventId, object message);
		void ErrorFormat(int eventId, string format, params object[] args);
		void ErrorFormat(int eventId, IFormatProvider formatProvider, string format, params object[] args);

		void Fatal(int eventId, object message);
		void FatalFormat(int eventId, string format, params object[] args);
		void FatalFormat(int eventId, IFormatProvider formatProvider, string format, params object[] args);

		/// <summary>
		/// One read-only flag per level, matching the six method groups above.
		/// </summary>
		bool IsTraceEnabled { get; }
		bool IsDebugEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
	}
}
