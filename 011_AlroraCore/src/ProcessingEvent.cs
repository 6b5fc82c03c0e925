/*
 * Records processing events tagged by severity and collects them in a list that remembers the
 * first error and the first warning it is given. ProcessingEvent holds one entry with a UTC
 * timestamp and a local-time display string. ProcessingEventCollection wraps a List and sends
 * events from Add and every AddEvent overload through Add, which updates FirstError and
 * FirstWarning before appending. The AddEvent overloads build an event from a message with
 * optional format arguments and an optional path, or from an exception. Only Add sets FirstError
 * and FirstWarning and only Clear resets them, and HasErrors and HasWarnings just test those two.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Alrora.Core.HL7;

namespace Alrora.Core
{
    [DataContract]
    public class ProcessingEvent
    {
        [DataMember(Order = 1)]
        public EventSeverity Severity {get; internal set; }

        [DataMember(Order = 2)]
        public string Message { get; internal set; }

        [DataMember(Order = 3)]
        public string Exception { get; internal set; }

        [DataMember(Order = 4)]
        public string Path { get; internal set; }

        [DataMember(Order = 5)]
        public DateTime EventDateTimeUtc { get; set; }

        public string DateTime
        {
            // An unset timestamp (the default DateTime) yields an empty string. Otherwise the UTC
            // value is converted to local time and printed down to milliseconds in year-month-day
            // order.
            get { return EventDateTimeUtc != default(DateTime) ? EventDateTimeUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") : string.Empty; }
        } 

        public Guid DeviceKey { get; set; }

        public string DeviceName { get; set; }

        public int Grouping { get; set; }

        public override string ToString()
        {
            return string.Format("{0} - {1} {2}", Severity, Message, Path);
        }
    }

    [DataContract]
    public class ProcessingEventCollection : IList<ProcessingEvent>
    {
        private readonly List<ProcessingEvent> _processingEvents = new List<ProcessingEvent>();

        #region Properties
        public bool HasErrors
        {
            get { return FirstError != null; }
        }

        public bool HasWarnings
        {
            get { return FirstWarning != null; }
        }

        public ProcessingEvent FirstError { get; private set; }

        public ProcessingEvent FirstWarning { get; private set; }

        #endregion

        #region Interface
        public bool Remove(ProcessingEvent item)
        {
            return _processingEvents.Remove(item);
        }

        public int Count
        {
            get { return _processingEvents.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(ProcessingEvent pe)
        {
            // A null pe throws here because Severity is read. Later errors or warnings leave
            // FirstError and FirstWarning unchanged, and other severities are only appended.
            switch (pe.Severity)
            {
                case EventSeverity.Error:
                    if (FirstError == null)
                        FirstError = pe;
                    break;
                case EventSeverity.Warning:
                    if (FirstWarning == null)
                        FirstWarning = pe;
                    break;
            }

            _processingEvents.Add(pe);
        }

        public void Clear()
        {
            // Resetting both remembered entries makes HasErrors and HasWarnings report false
            // again.
            FirstError = null;
            FirstWarning = null;

            _processingEvents.Clear();
        }

        public bool Contains(ProcessingEvent item)
        {
            return _processingEvents.Contains(item);
        }

        public void CopyTo(ProcessingEvent[] array, int arrayIndex)
        {
            _processingEvents.CopyTo(array, arrayIndex);
        }

        public void AddEvent(EventSeverity severity, string message)
        {
            AddEventInternal(severity, null, message, null);
        }

        public void AddEvent(EventSeverity severity, string message, params object[] args)
        {
            AddEventInternal(severity, null, message, args);
        }

        public void AddEvent(EventSeverity severity, IPath path, string message, params object[] args)
        {
            AddEventInternal(severity, path, message, args);
        }

        public void AddEvent(EventSeverity severity, Exception ex)
        {
            // Message takes the inner exception's message when there is one, otherwise
            // GetExceptionChain(false). Exception keeps the full ToString text, Path stays null,
            // and ex must not be null because its members are read.
            var pe = new ProcessingEvent
                     {
                         Severity = severity,
                         Exception = ex.ToString(),
                         Message = ex.InnerException == null ? ex.GetExceptionChain(false) : ex.InnerException.Message,
                         EventDateTimeUtc = DateTime.UtcNow,
                     };

            Add(pe);
        }

        private void AddEventInternal(EventSeverity severity, IPath path, string message, params object[] args)
        {
            var processingEvent = new ProcessingEvent
            {
                Severity = severity,
                Message = message,
                Path = path == null ? null : path.ToString(),
                EventDateTimeUtc = DateTime.UtcNow,
            };

            // Formatting runs only when arguments are given, so a message with braces but no
            // arguments is stored exactly as written.
            if (args != null && args.Length > 0)
            {
                try
                {
                    processingEvent.Message = string.Format(message, args);
                }
                catch(Exception)
                {
                    // If the format does not match the arguments, for example "{1}" with a single
                    // argument, an extra Error event describing the mismatch is added first. The
                    // event itself then keeps the unformatted message. That extra event becomes
                    // FirstError if there was none.
                    Add(new ProcessingEvent
                        {
                            Severity = EventSeverity.Error,
                            Message = string.Format("string.Format parameter mismatch: in {0}", message),
                            EventDateTimeUtc = DateTime.UtcNow,
                        });
                }
            }
            else
                processingEvent.Message = message;

            Add(processingEvent);
        } 

        public IEnumerator<ProcessingEvent> GetEnumerator()
        {
            return _processingEvents.GetEnumerator();
        }

        public override string ToString()
        {
            if (_processingEvents.Count == 0)
                return string.Empty;

            var sb = new StringBuilder();
            // Each event becomes one line ending in a newline, in list order. A null Path leaves a
            // trailing space.
            _processingEvents.ForEach(pe => sb.AppendFormat("{0} - {1} {2}\n", pe.Severity, pe.Message, pe.Path));
            return sb.ToString();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(ProcessingEvent item)
        {
            return _processingEvents.IndexOf(item);
        }

        /// <summary>
        /// Insert and the indexer setter bypass Add, so events placed this way never become
        /// FirstError or FirstWarning.
        /// </summary>
        public void Insert(int index, ProcessingEvent item)
        {
            _processingEvents.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _processingEvents.RemoveAt(index);
        }

        public ProcessingEvent this[int index]
        {
            get { return _processingEvents[index]; }
            set { _processingEvents[index] = value; }
        }
        #endregion
    }
}
