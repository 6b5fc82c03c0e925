/*
 * Holds one processing-history row for a queued message: identifiers, a size and timing figure, a
 * creation time, a byte payload with its storage format, and a link to a Message. Each setter
 * raises PropertyChanged only when the new value differs from the stored one. FromExecutionHistory
 * builds an entry from device histories by serializing the list to a string. It then passes the
 * new object, that string and the chosen format to Compression.Compress, which receives the object
 * itself as its target. StorageFormat is a typed view over the raw format byte.
 */
using Alrora.Core;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using Alrora.Share;

namespace Alrora.Queue.Entity
{
    /// <summary>
    /// IsReference on the data contract makes the serializer keep object identity, so an instance
    /// reached twice in a graph is written once and referenced afterwards; the class is also marked
    /// for binary serialization.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class ProcessingHistory : INotifyPropertyChanged,ICompressedStorage
    {
        #region ProcessingHistoryId
        /// <value>ProcessingHistoryId</value>
        /// <returns>Long</returns>
                
        private long _processingHistoryId ;

        [DataMember]
        public long ProcessingHistoryId
        {
            get { return _processingHistoryId; }
            set
            {
                if (value != _processingHistoryId)
                {
                    _processingHistoryId = value;
                    OnPropertyChanged("ProcessingHistoryId");
                }
            }
        }
        #endregion ProcessingHistoryId

        #region MessageId
        /// <value>MessageId</value>
        /// <returns>Long</returns>
                
        private long _messageId ;
        
        [DataMember]
        public long MessageId
        {
            get { return _messageId; }
            set
            {
                if (value != _messageId)
                {
                    _messageId = value;
                    OnPropertyChanged("MessageId");
                }
            }
        }
        #endregion MessageId


        #region DataStorageFormat
        /// <value>DataStorageFormat</value>

        private byte _dataStorageFormat;
        [DataMember]
        public byte DataStorageFormat
        {
            get { return _dataStorageFormat; }
            set
            {
                if (value != _dataStorageFormat)
                {
                    _dataStorageFormat = value;
                    OnPropertyChanged("DataStorageFormat");
                }
            }
        }
        #endregion DataStorageFormat
        #region MessageSize
        /// <value>MessageSize</value>
        /// <returns>Int</returns>
                
        private int _messageSize ;
        
        [DataMember]
        public int MessageSize
        {
            get { return _messageSize; }
            set
            {
                if (value != _messageSize)
                {
                    _messageSize = value;
                    OnPropertyChanged("MessageSize");
                }
            }
        }
        #endregion MessageSize

        #region MessageDataBytes
        /// <value>MessageDataBytes</value>
        /// <returns>byte[]</returns>
                
        private byte[] _messageDataBytes ;
        
        /// <summary>
        /// The inequality test compares array references, not contents: assigning a new array with
        /// the same bytes still raises the event, while changing bytes inside the current array
        /// raises nothing.
        /// </summary>
        [DataMember]
        public byte[] MessageDataBytes
        {
            get { return _messageDataBytes; }
            set
            {
                if (value != _messageDataBytes)
                {
                    _messageDataBytes = value;
                    OnPropertyChanged("MessageDataBytes");
                }
            }
        }
        #endregion MessageDataBytes

        #region ProcessingTime
        /// <value>ProcessingTime</value>
        /// <returns>Int</returns>
                
        private int _processingTime ;
        
        [DataMember]
        public int ProcessingTime
        {
            get { return _processingTime; }
            set
            {
                if (value != _processingTime)
                {
                    _processingTime = value;
                    OnPropertyChanged("ProcessingTime");
                }
            }
        }
        #endregion ProcessingTime
        #region CreatedDateTime
        /// <value>CreatedDateTime</value>
        /// <returns>DateTime</returns>
                
        private DateTime _createdDateTime ;
        
        [DataMember]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        #endregion CreatedDateTime

        #region Message
        /// <value>Message</value>
        /// <returns>Message</returns>
                
        private Message _message = null;
        
        /// <summary>
        /// Virtual, so a derived class can override how the linked message is read and stored.
        /// </summary>
        [DataMember]
        public virtual Message Message
        {
            get { return _message; }
            set
            {
                if (value != _message)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
        #endregion Message

        /// <summary>
        /// Has no DataMember attribute and raises no change event, so data-contract serialization
        /// leaves it out and listeners are not told when it changes.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Reading casts the stored byte to DataFormatType, and writing goes through the
        /// DataStorageFormat setter, so the event raised names DataStorageFormat, not
        /// StorageFormat. The byte cast keeps only the low eight bits, so the round trip holds only
        /// for enum values 0 to 255.
        /// </summary>
        public Core.DataFormatType StorageFormat
        {
            get
            {
                return (DataFormatType)this.DataStorageFormat;
            }
            set
            {
                this.DataStorageFormat = (byte)value;
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check so a handler removed on another
        /// thread between the check and the call cannot leave a null to invoke; with no subscribers
        /// nothing happens.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged
        /// <summary>
        /// Only what Compress writes into the new object is set here; MessageId, CreatedDateTime
        /// and the other fields stay at their defaults (0, DateTime.MinValue) until assigned. The
        /// false argument goes to Serialization.Serialize unchanged.
        /// </summary>
        public static ProcessingHistory FromExecutionHistory(List<DeviceHistory> deviceHistories, DataFormatType compressionType)
        {
            ProcessingHistory history = new ProcessingHistory();
            string jsonMessages = Serialization.Serialize(deviceHistories, false);
            Compression.Compress(history, jsonMessages, compressionType);
            return history;
        }
    }
}
