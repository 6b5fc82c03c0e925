/*
 * Holds one device's message statistics as a data contract: queue counts, daily processed, error
 * and filtered totals, per-kind speeds, the last queued, processed and error times, and a total
 * message count. Its setters raise NotifyBase notifications only when a tracked value changes.
 * NetQueued is derived from Queued and QueuedDeleted rather than stored, so the setters of both
 * announce it as well. UpdateFrom overwrites an existing instance from a newer one through those
 * setters, so bound observers react only to the fields that moved.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// IsReference = true keeps shared instances shared across serialization, writing each one once
    /// and referencing it by id.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DeviceStatistic : Alrora.Core.NotifyBase
    {
        /// <summary>
        /// Set when a statistics update reported this device, so the sweep of untouched devices skips it.
        /// </summary>
        internal bool _touchStatistics;

        /// <summary>
        /// Stored as long, while NetQueued narrows the difference between this and queuedDeleted to
        /// int.
        /// </summary>
        private long queued;

        private long queuedDeleted;

        private int processedToday;

        private int errorsToday;

        private int filteredToday;

        private int queueSpeed;

        private int processSpeed;

        private int errorSpeed;

        private int filterSpeed;

        /// <summary>
        /// Nullable, so null is a value of its own that a copy can set and that the change check
        /// compares like any other.
        /// </summary>
        private DateTime? lastQueuedDateTime;

        private DateTime? lastProcessedDateTime;

        private DateTime? lastErrorDateTime;

        private DateTime measurementDateTime;

        private long totalMessageCount;

        private Guid deviceKey;

        private Guid channelKey;

        private long version;

        /// <summary>
        /// DeviceKey, ChannelKey, MeasurementDateTime and Version assign without comparing and
        /// raise no notification, so UI bound to them is not refreshed when UpdateFrom changes
        /// them.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid DeviceKey
        {
            get
            {
                return this.deviceKey;
            }
            set
            {
                this.deviceKey = value;
            }
        }

        [DataMember(Order = 2)]
        public Guid ChannelKey
        {
            get
            {
                return this.channelKey;
            }
            set
            {
                this.channelKey = value;
            }
        }

        [DataMember(Order = 3)]
        public long Queued
        {
            get
            {
                return this.queued;
            }
            set
            {
                if (this.queued != value)
                {
                    this.queued = value;
                    this.RaisePropertyChanged("Queued");
                    // NetQueued has no field or setter, so every setter that feeds it must raise
                    // its name too; any new input to NetQueued needs the same.
                    this.RaisePropertyChanged("NetQueued");
                }
            }
        }

        [DataMember(Order = 4)]
        public long QueuedDeleted
        {
            get
            {
                return this.queuedDeleted;
            }
            set
            {
                if (this.queuedDeleted != value)
                {
                    this.queuedDeleted = value;
                    this.RaisePropertyChanged("QueuedDeleted");
                    // Raised for the same reason as in Queued; for example, QueuedDeleted going
                    // from 3 to 5 with Queued at 12 moves NetQueued from 9 to 7.
                    this.RaisePropertyChanged("NetQueued");
                }
            }
        }

        [DataMember(Order = 5)]
        public int ProcessedToday
        {
            get
            {
                return this.processedToday;
            }
            set
            {
                if (this.processedToday != value)
                {
                    this.processedToday = value;
                    // The daily counters compare before assigning, so applying the same totals
                    // again through UpdateFrom raises nothing.
                    RaisePropertyChanged("ProcessedToday");
                }
            }
        }

        [DataMember(Order = 6)]
        public int ErrorsToday
        {
            get
            {
                return this.errorsToday;
            }
            set
            {
                if (this.errorsToday != value)
                {
                    this.errorsToday = value;
                    RaisePropertyChanged("ErrorsToday");
                }
            }
        }

        [DataMember(Order = 7)]
        public int FilteredToday
        {
            get
            {
                return this.filteredToday;
            }
            set
            {
                if (this.filteredToday != value)
                {
                    this.filteredToday = value;
                    RaisePropertyChanged("FilteredToday");
                }
            }
        }

        [DataMember(Order = 8)]
        public int QueueSpeed
        {
            get
            {
                return this.queueSpeed;
            }
            set
            {
                if (this.queueSpeed != value)
                {
                    this.queueSpeed = value;
                    this.RaisePropertyChanged("QueueSpeed");
                }
            }
        }

        [DataMember(Order = 9)]
        public int ProcessSpeed
        {
            get
            {
                return this.processSpeed;
            }
            set
            {
                if (this.processSpeed != value)
                {
                    this.processSpeed = value;
                    this.RaisePropertyChanged("ProcessSpeed");
                }
            }
        }

        [DataMember(Order = 10)]
        public int ErrorSpeed
        {
            get
            {
                return this.errorSpeed;
            }
            set
            {
                if (this.errorSpeed != value)
                {
                    this.errorSpeed = value;
                    this.RaisePropertyChanged("ErrorSpeed");
                }
            }
        }

        [DataMember(Order = 11)]
        public int FilterSpeed
        {
            get
            {
                return this.filterSpeed;
            }
            set
            {
                if (this.filterSpeed != value)
                {
                    this.filterSpeed = value;
                    this.RaisePropertyChanged("FilterSpeed");
                }
            }
        }

        [DataMember(Order = 12)]
        public DateTime? LastQueuedDateTime
        {
            get
            {
                return this.lastQueuedDateTime;
            }
            set
            {
                // The lifted != treats null and a value as different and two nulls as equal.
                // Between two values it compares ticks only, so changing just the DateTimeKind
                // raises nothing.
                if (this.lastQueuedDateTime != value)
                {
                    this.lastQueuedDateTime = value;
                    this.RaisePropertyChanged("LastQueuedDateTime");
                }
            }
        }

        [DataMember(Order = 13)]
        public DateTime? LastProcessedDateTime
        {
            get
            {
                return this.lastProcessedDateTime;
            }
            set
            {
                if (this.lastProcessedDateTime != value)
                {
                    this.lastProcessedDateTime = value;
                    this.RaisePropertyChanged("LastProcessedDateTime");
                }
            }
        }

        [DataMember(Order = 14)]
        public DateTime? LastErrorDateTime
        {
            get
            {
                return this.lastErrorDateTime;
            }
            set
            {
                if (this.lastErrorDateTime != value)
                {
                    this.lastErrorDateTime = value;
                    this.RaisePropertyChanged("LastErrorDateTime");
                }
            }
        }

        [DataMember(Order = 15)]
        public DateTime MeasurementDateTime
        {
            get
            {
                return this.measurementDateTime;
            }
            set
            {
                this.measurementDateTime = value;
            }
        }

        [DataMember(Order = 16)]
        public long Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Unlike Queued, this count does not feed NetQueued, so only its own name is raised.
        /// </summary>
        [DataMember(Order = 17)]
        public long TotalMessageCount
        {
            get
            {
                return this.totalMessageCount;
            }
            set
            {
                if (this.totalMessageCount != value)
                {
                    this.totalMessageCount = value;
                    this.RaisePropertyChanged("TotalMessageCount");
                }
            }
        }

        /// <summary>
        /// Not a data member and not copied by UpdateFrom; it starts false, and because its setter
        /// is internal, only code in the same assembly can change it.
        /// </summary>
        private bool localChange;

        internal bool LocalChange
        {
            get
            {
                return this.localChange;
            }
            set
            {
                this.localChange = value;
            }
        }

        /// <summary>
        /// Copies every data member through the setters and leaves LocalChange and _touchStatistics
        /// as they are. A null argument throws NullReferenceException at the first assignment.
        /// Queued is assigned before QueuedDeleted, so a NetQueued handler can see a mixed state:
        /// going from 10/3 to 12/5, NetQueued reads 9 after the Queued step and 7 after the
        /// QueuedDeleted step.
        /// </summary>
        public void UpdateFrom(DeviceStatistic deviceStatistic)
        {
            this.DeviceKey = deviceStatistic.DeviceKey;
            this.ChannelKey = deviceStatistic.ChannelKey;
            this.Queued = deviceStatistic.Queued;
            this.QueuedDeleted = deviceStatistic.QueuedDeleted;
            this.ProcessedToday = deviceStatistic.ProcessedToday;
            this.ErrorsToday = deviceStatistic.ErrorsToday;
            this.FilteredToday = deviceStatistic.FilteredToday;
            this.QueueSpeed = deviceStatistic.QueueSpeed;
            this.ProcessSpeed = deviceStatistic.ProcessSpeed;
            this.ErrorSpeed = deviceStatistic.ErrorSpeed;
            this.FilterSpeed = deviceStatistic.FilterSpeed;
            this.LastQueuedDateTime = deviceStatistic.LastQueuedDateTime;
            this.LastProcessedDateTime = deviceStatistic.LastProcessedDateTime;
            this.LastErrorDateTime = deviceStatistic.LastErrorDateTime;
            this.MeasurementDateTime = deviceStatistic.MeasurementDateTime;
            this.TotalMessageCount = deviceStatistic.TotalMessageCount;
            this.Version = deviceStatistic.Version;
        }

        /// <summary>
        /// Subtracts in long and then narrows to int; for example, Queued 10 and QueuedDeleted 3
        /// give 7. The result is negative when QueuedDeleted exceeds Queued. In the default
        /// unchecked context, a difference outside the int range wraps instead of throwing.
        /// </summary>
        public int NetQueued
        {
            get
            {
                return (int)(this.Queued - this.QueuedDeleted);
            }
        }
    }
}
