using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Alrora.Core
{
    /// <summary>
    /// The short live status a running device shows under its icon (text and colour), plus the
    /// endpoints it talks to. HasChanged is set by every change so the server knows to publish the
    /// status again.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn), DataContract]
    public class RealtimeDeviceDisplayStatus
    {
        [NonSerialized]
        private readonly object m_SyncRoot = new object();

        private string m_Text;
        private Color m_Color = Colors.White;
        private EndPointCollection m_EndPoints;

        public object SyncRoot => m_SyncRoot ?? this;

        [JsonProperty, DataMember]
        public string Text
        {
            get { return m_Text; }
            set { lock (SyncRoot) { if (m_Text == value) return; m_Text = value; HasChanged = true; } }
        }

        [JsonProperty, DataMember]
        public Color Color
        {
            get { return m_Color; }
            set { lock (SyncRoot) { if (m_Color == value) return; m_Color = value; HasChanged = true; } }
        }

        [JsonProperty, DataMember]
        public EndPointCollection EndPoints
        {
            get
            {
                lock (SyncRoot)
                {
                    if (m_EndPoints == null) m_EndPoints = new EndPointCollection();
                    m_EndPoints.Parent = this;
                    return m_EndPoints;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    m_EndPoints = value;
                    if (m_EndPoints != null) m_EndPoints.Parent = this;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// True once anything changed since the flag was last cleared by whoever publishes the
        /// status.
        /// </summary>
        public bool HasChanged { get; set; }

        public void Set(string text, Color color)
        {
            lock (SyncRoot)
            {
                Text = text;
                Color = color;
            }
        }

        /// <summary>
        /// Copies text and colour of another status; with includeEndPoints its endpoints too.
        /// </summary>
        public void Set(RealtimeDeviceDisplayStatus status, bool includeEndPoints)
        {
            if (status == null) return;
            lock (SyncRoot)
            {
                Text = status.Text;
                Color = status.Color;
                if (includeEndPoints)
                {
                    EndPoints.Clear();
                    foreach (var endPoint in status.EndPoints)
                        EndPoints.AddOrUpdateEndpoint(endPoint.Uri, endPoint.Flags);
                }
            }
        }

        public void Clear()
        {
            Set(String.Empty, Colors.White);
        }

        public override bool Equals(object obj)
        {
            var other = obj as RealtimeDeviceDisplayStatus;
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return String.Equals(Text ?? String.Empty, other.Text ?? String.Empty) && Color == other.Color;
        }

        public override int GetHashCode()
        {
            return (Text ?? String.Empty).GetHashCode() ^ Color.GetHashCode();
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
