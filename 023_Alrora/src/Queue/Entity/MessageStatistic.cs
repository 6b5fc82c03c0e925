/*
 * Holds the live per-device message counters as a data contract entity that raises PropertyChanged
 * when any property is set to a different value. Each setter compares against its backing field,
 * stores the new value and notifies with the property name, so assigning an unchanged value stays
 * silent. The counters come in three groups: cumulative totals for queued, processed, error and
 * filtered messages, matching totals for deleted messages, and int counters for the current day.
 * Alongside them are the times of the last queued, processed and error event and the time of the
 * measurement. Nothing in this class updates one counter from another; callers set each value
 * directly.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
namespace Alrora.Queue.Entity
{
	/// <summary>
	/// Contains the statistics about the number of messages per external device. 
	/// Note: MessageStatistics only contain the 'live' count of messages. MessageStatisticHistory 
	/// is the historic records counterpart. 
	/// </summary>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class MessageStatistic : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the delegate into a local keeps the null check and the call on the same
            // value even if subscribers change on another thread.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The id and the ExternalDevice reference are set independently; assigning one does not
        /// change the other, so callers keep them consistent.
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

        /// <summary>
        /// The cumulative counters are long, so they hold far more than the int day counters; the
        /// setters accept any value, including negative ones.
        /// </summary>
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
                // For example, setting Queued to 5 when it is already 5 raises nothing; setting it
                // to 6 stores 6 and raises PropertyChanged with "Queued".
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
        /// The deleted counters are separate totals; setting one leaves the matching live counter,
        /// such as Queued, unchanged.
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

        /// <summary>
        /// Nullable so the time can be absent; a new instance starts with null, unlike
        /// MeasurementDateTime.
        /// </summary>
        private DateTime? _lastQueuedDateTime;
        [DataMember]
        public DateTime? LastQueuedDateTime
        {
            get
            {
                return _lastQueuedDateTime;
            }
            set
            {
                // Nullable comparison is lifted: null to null counts as equal and raises nothing,
                // while null to a time or a time to null counts as a change.
                if (value != _lastQueuedDateTime)
                {
                    _lastQueuedDateTime = value;
                    OnPropertyChanged("LastQueuedDateTime");
                }
            }
        }

        private DateTime? _lastProcessedDateTime;
        [DataMember]
        public DateTime? LastProcessedDateTime
        {
            get
            {
                return _lastProcessedDateTime;
            }
            set
            {
                if (value != _lastProcessedDateTime)
                {
                    _lastProcessedDateTime = value;
                    OnPropertyChanged("LastProcessedDateTime");
                }
            }
        }

        private DateTime? _lastErrorDateTime;
        [DataMember]
        public DateTime? LastErrorDateTime
        {
            get
            {
                return _lastErrorDateTime;
            }
            set
            {
                if (value != _lastErrorDateTime)
                {
                    _lastErrorDateTime = value;
                    OnPropertyChanged("LastErrorDateTime");
                }
            }
        }

        /// <summary>
        /// The day counters are int, unlike the long totals above; nothing in this class resets
        /// them or ties them to TodayDayOfYear.
        /// </summary>
        private int _queuedToday;
        [DataMember]
        public int QueuedToday
        {
            get
            {
                return _queuedToday;
            }
            set
            {
                if (value != _queuedToday)
                {
                    _queuedToday = value;
                    OnPropertyChanged("QueuedToday");
                }
            }
        }

        private int _processedToday;
        [DataMember]
        public int ProcessedToday
        {
            get
            {
                return _processedToday;
            }
            set
            {
                if (value != _processedToday)
                {
                    _processedToday = value;
                    OnPropertyChanged("ProcessedToday");
                }
            }
        }

        private int _errorsToday;
        [DataMember]
        public int ErrorsToday
        {
            get
            {
                return _errorsToday;
            }
            set
            {
                if (value != _errorsToday)
                {
                    _errorsToday = value;
                    OnPropertyChanged("ErrorsToday");
                }
            }
        }

        private int _filteredToday;
        [DataMember]
        public int FilteredToday
        {
            get
            {
                return _filteredToday;
            }
            set
            {
                if (value != _filteredToday)
                {
                    _filteredToday = value;
                    OnPropertyChanged("FilteredToday");
                }
            }
        }

        /// <summary>
        /// Holds a day number set from outside; changing it alone leaves the day counters as they
        /// were.
        /// </summary>
        private int _todayDayOfYear;
        [DataMember]
        public int TodayDayOfYear
        {
            get
            {
                return _todayDayOfYear;
            }
            set
            {
                if (value != _todayDayOfYear)
                {
                    _todayDayOfYear = value;
                    OnPropertyChanged("TodayDayOfYear");
                }
            }
        }

        /// <summary>
        /// Not nullable, so a new instance holds DateTime.MinValue until it is set.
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

        /// <summary>
        /// Declared virtual, so a subclass may replace this getter and setter; an override that
        /// skips OnPropertyChanged would stop the notification for this property.
        /// </summary>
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
                if (value != _externalDevice)
                {
                    _externalDevice = value;
                    OnPropertyChanged("ExternalDevice");
                }
            }
        }
    }
}
