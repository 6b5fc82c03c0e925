/*
 * Holds one stored measurement of per-device message counters, with the same cumulative and
 * deleted totals as the live statistics but without the last-event times and day counters.
 * Properties with backing fields compare, store and notify, so PropertyChanged fires only on a
 * real change. Beside them sit further properties that are not data members: rates, queue and tab
 * names, a sort sequence, a target flag and a computed Total. Those travel with the object in
 * memory but are left out when the data contract serializer writes it.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
namespace Alrora.Queue.Entity
{
	/// <summary>
	/// This table contains the historic measurement points. Do not use the live counters 
	/// for statistics. Always use this table. 
	/// The MessageStatisticHistoryAggregator is used to move the live counters into this table. 
	/// </summary>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class MessageStatisticHistory : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the invocation on one delegate; with no
            // subscribers no event arguments are created.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Unlike the live statistics, a history row has its own int id alongside the short device
        /// id.
        /// </summary>
        private int _messageStatisticHistoryId;
        [DataMember]
        public int MessageStatisticHistoryId
        {
            get
            {
                return _messageStatisticHistoryId;
            }
            set
            {
                if (value != _messageStatisticHistoryId)
                {
                    _messageStatisticHistoryId = value;
                    OnPropertyChanged("MessageStatisticHistoryId");
                }
            }
        }

        /// <summary>
        /// Only the id is stored here; ExternalDevice below is a separate property and is not
        /// filled in from it.
        /// </summary>
        private short _externalDeviceId;
        [DataMember]
        public short ExternalDeviceId
        {
            get
            {
                return _externalDeviceId;
            }
            set
            {
                if (value != _externalDeviceId)
                {
                    _externalDeviceId = value;
                    OnPropertyChanged("ExternalDeviceId");
                }
            }
        }

        private long _queued;
        [DataMember]
        public long Queued
        {
            get
            {
                return _queued;
            }
            set
            {
                if (value != _queued)
                {
                    _queued = value;
                    OnPropertyChanged("Queued");
                }
            }
        }

        private long _processed;
        [DataMember]
        public long Processed
        {
            get
            {
                return _processed;
            }
            set
            {
                if (value != _processed)
                {
                    _processed = value;
                    OnPropertyChanged("Processed");
                }
            }
        }

        private long _errors;
        [DataMember]
        public long Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                if (value != _errors)
                {
                    _errors = value;
                    OnPropertyChanged("Errors");
                }
            }
        }

        private long _filtered;
        [DataMember]
        public long Filtered
        {
            get
            {
                return _filtered;
            }
            set
            {
                if (value != _filtered)
                {
                    _filtered = value;
                    OnPropertyChanged("Filtered");
                }
            }
        }

        /// <summary>
        /// Deleted totals sit beside the live totals and are not subtracted from them anywhere in
        /// this class.
        /// </summary>
        private long _queuedDeleted;
        [DataMember]
        public long QueuedDeleted
        {
            get
            {
                return _queuedDeleted;
            }
            set
            {
                if (value != _queuedDeleted)
                {
                    _queuedDeleted = value;
                    OnPropertyChanged("QueuedDeleted");
                }
            }
        }

        private long _errorsDeleted;
        [DataMember]
        public long ErrorsDeleted
        {
            get
            {
                return _errorsDeleted;
            }
            set
            {
                if (value != _errorsDeleted)
                {
                    _errorsDeleted = value;
                    OnPropertyChanged("ErrorsDeleted");
                }
            }
        }

        private long _filteredDeleted;
        [DataMember]
        public long FilteredDeleted
        {
            get
            {
                return _filteredDeleted;
            }
            set
            {
                if (value != _filteredDeleted)
                {
                    _filteredDeleted = value;
                    OnPropertyChanged("FilteredDeleted");
                }
            }
        }

        private long _processedDeleted;
        [DataMember]
        public long ProcessedDeleted
        {
            get
            {
                return _processedDeleted;
            }
            set
            {
                if (value != _processedDeleted)
                {
                    _processedDeleted = value;
                    OnPropertyChanged("ProcessedDeleted");
                }
            }
        }

        /// <summary>
        /// Not nullable, so an unset measurement time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _measurementDateTime;
        [DataMember]
        public DateTime MeasurementDateTime
        {
            get
            {
                return _measurementDateTime;
            }
            set
            {
                if (value != _measurementDateTime)
                {
                    _measurementDateTime = value;
                    OnPropertyChanged("MeasurementDateTime");
                }
            }
        }

        private ExternalDevice _externalDevice;
        [DataMember]
        public virtual ExternalDevice ExternalDevice
        {
            get
            {
                return _externalDevice;
            }
            set
            {
                // Replacing the device with a different object raises ExternalDevice only;
                // ExternalDeviceId keeps its old value.
                if (value != _externalDevice)
                {
                    _externalDevice = value;
                    OnPropertyChanged("ExternalDevice");
                }
            }
        }

        /// <summary>
        /// DeviceKey is serialized but, as an auto-property, raises no PropertyChanged; the same
        /// holds for the rate properties below it.
        /// </summary>
        [DataMember]
        public Guid DeviceKey { get; set; }

        /// <summary>
        /// Calculated by the statistics handler
        /// </summary>
        public long QueueRate { get; set; }
        /// <summary>
        /// Calculated by the statistics handler
        /// </summary>
        public long ProcessRate { get; set; }
        /// <summary>
        /// Calculated by the statistics handler
        /// </summary>
        public long ErrorRate { get; set; }
        /// <summary>
        /// Calculated by the statistics handler
        /// </summary>
        public long FilterRate { get; set; }

        /// <summary>
        /// QueueName, TabName, ChannelSequence and the rate properties have no DataMember
        /// attribute, so the data contract serializer skips them and a deserialized object leaves
        /// them at null or zero.
        /// </summary>
        public string QueueName { get; set; }

        public string TabName { get; set; }

		/// <summary>
		/// For sorting
		/// </summary>
	    public int ChannelSequence { get; set; }
		
        /// <summary>
        /// IsTargetHistory notifies on change like the data members, but it is not serialized, so
        /// it reads false after deserialization.
        /// </summary>
        private bool m_IsTargetHistory;
        public bool IsTargetHistory 
        {
            get { return m_IsTargetHistory; }
            set 
            {
                if (m_IsTargetHistory != value)
                {
                    m_IsTargetHistory = value;
                    OnPropertyChanged("IsTargetHistory");
                }
            }
        }


        /// <summary>
        /// Total sums the four live counters and leaves out every deleted counter; it raises no
        /// change event, so a listener watching Total is not told when Queued or the others change.
        /// </summary>
        public long Total
        {
            // For example, Queued 10, Processed 7, Filtered 2 and Errors 1 give 20; in the default
            // unchecked context a sum past long.MaxValue wraps to a negative number.
            get { return Queued + Processed + Filtered + Errors; }
        }
    }
}
