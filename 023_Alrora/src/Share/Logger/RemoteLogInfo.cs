/*
 * Turns NLog events into a flat, protobuf-serializable form so they can travel as bytes, and turns
 * them back into NLog events on the receiving side. TranslateEvent on the collection maps each
 * queued event through RemoteLogInfo.TranslateEvent, and Serialize produces the bytes.
 * ToLogEventInfo rebuilds events lazily. Exceptions and property values travel only as strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using Alrora.Core;
using NLog;
using NLog.Common;

namespace Alrora.Share.Logger
{
    [DataContract(IsReference = true)]
    public class RemoteLogInfoCollection
    {
        /// <summary>
        /// Runs once, before the class is first used, so ProtoPrepareSerializer is called for this
        /// type before any Serialize call.
        /// </summary>
        static RemoteLogInfoCollection()
        {
            Serialization.ProtoPrepareSerializer<RemoteLogInfoCollection>();
        }

        private List<RemoteLogInfo> _events;

        [DataMember(Order = 1)] public List<RemoteLogInfo> Events
        {
            get { return _events; }
            set { _events = value; }
        }

        public byte[] Serialize() => Serialize(this);

        public static byte[] Serialize(RemoteLogInfoCollection events) => Serialization.ProtoSerialize(events);

        /// <summary>
        /// Iterator: nothing is converted until the caller enumerates, and a null Events list
        /// throws only at that point.
        /// </summary>
        public IEnumerable<LogEventInfo> ToLogEventInfo()
        {
            foreach (var remote in Events)
            {
                yield return remote.ToLogEventInfo();
            }
        }

        public static RemoteLogInfoCollection TranslateEvent(AsyncLogEventInfo[] eventInfos)
        {
            var result = new RemoteLogInfoCollection();
            // The list is sized to the array, so an empty array gives an empty, non-null list.
            result.Events = new List<RemoteLogInfo>(eventInfos.Length);
            foreach (var eventInfo in eventInfos)
            {
                result.Events.Add(RemoteLogInfo.TranslateEvent(eventInfo.LogEvent));
            }
            return result;
        }
    }

    [DataContract(IsReference = true)]
    public class RemoteLogInfo
    {
        private Dictionary<string, string> _properties;
        private int _id;
        private string _name;
        private int _ordinal;
        private string _message;
        private string _exception;
        private DateTime _timeStamp;

        [DataMember(Order = 1)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember(Order = 2)]
        public string LoggerName
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember(Order = 3)]
        public int LevelOrdinal
        {
            get { return _ordinal; }
            set { _ordinal = value; }
        }

        [DataMember(Order = 4)]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        [DataMember(Order = 5)]
        public string Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        [DataMember(Order = 6)]
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        [DataMember(Order = 7)]
        public Dictionary<string, string> Properties
        {
            // On first read with nothing assigned, creates an empty case-insensitive dictionary,
            // so this getter does not return null.
            get { return _properties ?? (_properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
            set { _properties = value; }
        }

        public override string ToString() => Message;

        internal LogEventInfo ToLogEventInfo()
        {
            // Reverses the Level.Ordinal stored by TranslateEvent.
            var result = new LogEventInfo(LogLevel.FromOrdinal(LevelOrdinal), LoggerName, Message);
            result.TimeStamp = TimeStamp;
            if (Exception!=null)
                result.Exception=new Exception(Exception);
            if (Properties != null)
            {
                foreach (var kv in Properties)
                {
                    // Indexer assignment, so a repeated key overwrites rather than throws.
                    result.Properties[kv.Key] = kv.Value;
                }
            }
            return result;
        }

        public static RemoteLogInfo TranslateEvent(LogEventInfo eventInfo)
        {
            var result = new RemoteLogInfo();
            result.Id = eventInfo.SequenceID;
            // The formatted text is sent, so the receiver gets the final message without template
            // arguments.
            result.Message = eventInfo.FormattedMessage;
            result.LevelOrdinal = eventInfo.Level.Ordinal;
            result.LoggerName = eventInfo.LoggerName;
            result.TimeStamp = eventInfo.TimeStamp;
            if (eventInfo.Exception!=null)
                result.Exception = eventInfo.Exception.GetExceptionChain(false);
            // With no properties the field stays unset, and reading Properties later yields an
            // empty dictionary.
            if (eventInfo.Properties.Count > 0)
            {
                result.Properties = new Dictionary<string, string>();
                foreach (var pair in eventInfo.Properties)
                {
                    // Invariant culture keeps numbers stable across machines, e.g. 1.5 becomes
                    // "1.5", never "1,5"; a null value becomes an empty string.
                    var value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    // Add throws if two keys give the same ToString text.
                    result.Properties.Add(pair.Key.ToString(), value);
                }
            }
            return result;
        }
    }
}
