using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// Holds the endpoints of one device. Every member locks on Parent.SyncRoot, so Parent must be
    /// set before any member is used.
    /// </summary>
    [JsonObject, DataContract]
    public class EndPointCollection : IEnumerable<EndPointRecord>
    {
        /// <summary>
        /// The list is the only serialized member. It stays null until the first add, so every
        /// member treats null as an empty list.
        /// </summary>
        [DataMember]
        private List<EndPointRecord> m_EndPointRecords;
        internal List<EndPointRecord> EndPointRecords => m_EndPointRecords;

        internal RealtimeDeviceDisplayStatus Parent { get; set; }

        /// <summary>
        ///     Add (or update) the EndPointRecord
        /// </summary>
        /// <param name="uri">Uri to match, replace or add</param>
        /// <param name="flags">Updated flag to apply</param>
        /// <returns>The EndPointRecord instance</returns>
        public EndPointRecord AddOrUpdateEndpoint(Uri uri, EndPointFlags flags = EndPointFlags.Off)
        {
            lock (Parent.SyncRoot)
            {
                if (m_EndPointRecords == null)
                    m_EndPointRecords = new List<EndPointRecord>();

                // Uri overloads ==, so a different Uri instance with the same address finds the
                // existing record.
                var result = m_EndPointRecords.FirstOrDefault(e => e.Uri == uri);
                if (result == null)
                {
                    result = new EndPointRecord { Uri = uri, Flags = flags };
                    m_EndPointRecords.Add(result);
                    Parent.HasChanged = true;
                    // This handler is attached only to records created here. Any later property
                    // change on such a record marks the parent as changed.
                    result.PropertyChanged += (o, e) => Parent.HasChanged = true;
                }

                // Apply the new flags setting
                if (flags != EndPointFlags.Off) result.Flags = flags;
                // If the flags has active, mark the last active time as updated
                if (flags.HasFlag(EndPointFlags.Active))
                    result.LastActiveUpdated = true;

                return result;
            }
        }

        /// <summary>
        ///     Clears all of the endpoints
        /// </summary>
        public void Clear()
        {
            lock (Parent.SyncRoot)
            {
                m_EndPointRecords?.Clear();
            }
        }

        /// <summary>
        ///     Sets all of the endpoint flags
        /// </summary>
        /// <param name="flag">The flags to apply</param>
        public void SetAll(EndPointFlags flag)
        {
            lock (Parent.SyncRoot)
            {
                // Each record whose flags actually differ raises PropertyChanged. Records already
                // holding this value raise nothing.
                m_EndPointRecords?.ForEach((e) => e.Flags = flag);
            }
        }

        /// <summary>
        ///     Removes an endpoint record
        /// </summary>
        /// <param name="uri">Endpoint record to remove</param>
        public void RemoveEndPoint(Uri uri)
        {
            lock (Parent.SyncRoot)
            {
                m_EndPointRecords?.Remove(m => m.Uri.Equals(uri));
            }
        }

        /// <summary>
        ///     Returns an enumerable list of elements
        /// </summary>
        /// <returns></returns>
        public IEnumerator<EndPointRecord> GetEnumerator()
        {
            // The lock is taken on the first MoveNext and held until the enumeration ends or the
            // enumerator is disposed. Other threads block on every member in the meantime.
            lock (Parent.SyncRoot)
            {
                if (m_EndPointRecords == null) yield break;
                foreach (var record in m_EndPointRecords)
                    yield return record;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [DataContract]
    public class EndPointRecord : NotifyBase
    {
        private Uri m_Uri;
        private Uri m_ListenUri;
        private DateTime? m_LastActive;
        private EndPointFlags m_Flags;
        private object m_ChannelStatistic;

        /// <summary>
        ///     The network uri
        /// </summary>
        [DataMember]
        public Uri Uri
        {
            get { return m_Uri; }
            internal set
            {
                // Equal values raise no notification. Uri equality compares addresses, not
                // references.
                if (m_Uri == value) return;
                m_Uri = value;
                RaisePropertyChanged(nameof(Uri));
            }
        }

        /// <summary>
        ///     The uri of the endpoint where we have access to statistics,
        ///     this maybe different to the uri that is broadcasting data
        /// </summary>
        [DataMember]
        public Uri ListenUri
        {
            get { return m_ListenUri; }
            set
            {
                if (m_ListenUri == value) return;
                m_ListenUri = value;
                RaisePropertyChanged(nameof(ListenUri));
            }
        }

        /// <summary>
        ///     The time this network was last seen active
        /// </summary>
        [DataMember]
        public DateTime? LastActive
        {
            get { return m_LastActive; }
            set
            {
                if (m_LastActive == value) return;
                m_LastActive = value;
                RaisePropertyChanged(nameof(LastActive));
            }
        }

        /// <summary>
        ///     The endpoint flags
        /// </summary>
        [DataMember]
        public EndPointFlags Flags
        {
            get { return m_Flags; }
            internal set
            {
                if (m_Flags == value) return;
                m_Flags = value;
                RaisePropertyChanged(nameof(Flags));
            }
        }

        /// <summary>
        ///     Indicates that the last active has been updated providing notification
        ///     that an activity occured. Otherwise updates are associated wth a
        ///     drop in link for example
        /// </summary>
        internal bool LastActiveUpdated { get; set; }

        /// <summary>
        ///     Returns a description of LastActive that is easier to trend
        /// </summary>
        public string LastActiveToDescription
        {
            get
            {
                // LastActive is compared with UtcNow, so it is expected in UTC. For example, 45
                // minutes gives "45 min(s)", 90 minutes gives "1.5 hr(s)" and 36 hours gives "1.5
                // day(s)". F0 rounds, so 59.6 minutes shows as "60 min(s)".
                if (LastActive == null) return "Nothing received";
                var span = DateTime.UtcNow.Subtract(LastActive.Value);
                if (span.TotalMinutes < 60)
                    return $"{span.TotalMinutes:F0} min(s)";
                else if (span.TotalHours < 24)
                    return $"{span.TotalHours:F1} hr(s)";
                else
                    return $"{span.TotalDays:F1} day(s)";
            }
        }

        public override string ToString()
        {
            return $"{LastActive},{Flags}";
        }

        /// <summary>
        ///     Any channel specific statistics about the endpoint
        /// </summary>
        public object ChannelStatistic
        {
            get { return m_ChannelStatistic; }
            set
            {
                // Object == is reference equality, so a new instance with equal contents still
                // raises a notification.
                if (m_ChannelStatistic == value) return;
                m_ChannelStatistic = value;
                RaisePropertyChanged(nameof(ChannelStatistic));
            }
        }

        // The key of the device
        public Guid DeviceKey { get; set; }

        public ObservableCollection<EndPointRecord> MatchedEndpoints { get; } = new ObservableCollection<EndPointRecord>();
    }
}
