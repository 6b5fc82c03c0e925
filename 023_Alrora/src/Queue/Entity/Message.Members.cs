using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Queue.Entity
{
    /// <summary>
    /// The message text lives in MessageData (compressed); these members read and write it through
    /// the message, as do its attachments (a zip archive in AttachmentDataBytes) and its processing
    /// history.
    /// </summary>
    public partial class Message : ICompressedStorage, ISerializableMessage
    {
        [NonSerialized]
        private object m_Object;
        [NonSerialized]
        private DeviceHistory m_SelectedProcessingHistory;
        private bool m_ProcessingHistorySortAsc;
        private bool m_FocusInDetailGrid;
        private bool m_IsProcessingHistoryExpanded;

        /// <summary>The message object, deserialized through the global MessageFactory on first read.</summary>
        public object Object
        {
            get
            {
                if (m_Object == null && OriginalSerializedMessage != null)
                    m_Object = Share.MessageFactory.GlobalInstance.Deserialize(MessagePluginFullName, OriginalSerializedMessage);
                return m_Object;
            }
        }

        public void ClearMessageObject()
        {
            m_Object = null;
            OnPropertyChanged("Object");
        }

        /// <summary>Where the message came from, for display (e.g. "Manual Input").</summary>
        [DataMember]
        public string MessageSource { get; set; }

        /// <summary>How long the message took from creation to its last change.</summary>
        public TimeSpan MessageLatency => ModifiedDateTime - CreatedDateTime;

        public DeviceHistory SelectedProcessingHistory
        {
            get { return m_SelectedProcessingHistory; }
            set
            {
                if (ReferenceEquals(m_SelectedProcessingHistory, value)) return;
                m_SelectedProcessingHistory = value;
                OnPropertyChanged("SelectedProcessingHistory");
            }
        }

        /// <summary>Whether the processing history is shown oldest first.</summary>
        public bool ProcessingHistorySortAsc
        {
            get { return m_ProcessingHistorySortAsc; }
            set
            {
                if (m_ProcessingHistorySortAsc == value) return;
                m_ProcessingHistorySortAsc = value;
                OnPropertyChanged("ProcessingHistorySortAsc");
            }
        }

        public bool FocusInDetailGrid
        {
            get { return m_FocusInDetailGrid; }
            set
            {
                if (m_FocusInDetailGrid == value) return;
                m_FocusInDetailGrid = value;
                OnPropertyChanged("FocusInDetailGrid");
            }
        }

        public bool IsProcessingHistoryExpanded
        {
            get { return m_IsProcessingHistoryExpanded; }
            set
            {
                if (m_IsProcessingHistoryExpanded == value) return;
                m_IsProcessingHistoryExpanded = value;
                OnPropertyChanged("IsProcessingHistoryExpanded");
            }
        }

        /// <summary>Tells bindings that every property may have changed (after the detail was loaded).</summary>
        public void RefreshDataBindings()
        {
            OnPropertyChanged(string.Empty);
        }

        [NonSerialized]
        private string m_OriginalSerializedMessage;
        [NonSerialized]
        private MessageAttachmentCollection m_Attachments;
        [NonSerialized]
        private List<DeviceHistory> m_ProcessingHistory;

        private MessageData Data => MessageData ?? (MessageData = new MessageData());

        public byte[] MessageDataBytes
        {
            get { return MessageData == null ? null : MessageData.MessageDataBytes; }
            set { Data.MessageDataBytes = value; }
        }

        public DataFormatType StorageFormat
        {
            get { return (DataFormatType)Data.DataStorageFormat; }
            set { Data.DataStorageFormat = (byte)value; }
        }

        /// <summary>The type of the message object, as MessageFactory serializes it.</summary>
        public string MessagePluginFullName
        {
            get { return MessageData == null ? null : MessageData.PluginClassName; }
            set { Data.PluginClassName = value; }
        }

        /// <summary>The serialized message; read from the compressed data when not set here.</summary>
        public string OriginalSerializedMessage
        {
            get
            {
                if (m_OriginalSerializedMessage == null && MessageDataBytes != null)
                    m_OriginalSerializedMessage = Compression.Decompress(this);
                return m_OriginalSerializedMessage;
            }
            set { m_OriginalSerializedMessage = value; }
        }

        [DataMember]
        public byte[] AttachmentDataBytes { get; set; }

        public MessageAttachmentCollection Attachments
        {
            get { return m_Attachments ?? (m_Attachments = new MessageAttachmentCollection(this)); }
        }

        public QueueType QueueType
        {
            get { return QueueTypeCode == null ? default(QueueType) : Entity.QueueTypeCode.Convert(QueueTypeCode); }
            set { QueueTypeCode = Entity.QueueTypeCode.Convert(value); }
        }

        /// <summary>The device this message belongs to (its queue device).</summary>
        public Guid DeviceKey
        {
            get { return ExternalDevice == null ? Guid.Empty : ExternalDevice.DeviceKey; }
        }

        /// <summary>What each device did with the message, read from the stored processing history.</summary>
        public List<DeviceHistory> ProcessingHistory
        {
            get
            {
                if (m_ProcessingHistory == null)
                {
                    m_ProcessingHistory = new List<DeviceHistory>();
                    foreach (var history in ProcessingHistories.Where(h => h.MessageDataBytes != null))
                    {
                        var devices = Serialization.Deserialize<List<DeviceHistory>>(Compression.Decompress(history));
                        foreach (var device in devices)
                        {
                            device.SourceMessage = this;
                            device.Grouping = history.GroupId;
                        }
                        m_ProcessingHistory.AddRange(devices);
                    }
                }
                return m_ProcessingHistory;
            }
        }
    }
}
