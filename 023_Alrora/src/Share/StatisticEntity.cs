/*
 * StatisticEntity holds message counters, per-category speeds, last-event timestamps and a halted
 * flag, and raises property-change notifications through NotifyBase so bound readers see updates.
 * Each setter raises only when the stored value actually changes. SuspendNotifications buffers the
 * names of changed properties, and ResumeNotifications raises each buffered name once. The
 * Aggregate overloads fold another entity, a device state or a device statistic into this one by
 * adding counts and speeds and keeping the latest timestamps, so a total can be built by calling
 * Reset and then Aggregate for each source. CheckProcessingState derives the halted flag from the
 * gap between the last queued and last processed times.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Alrora.Core;

namespace Alrora.Share
{
    public class StatisticEntity : NotifyBase
    {
        /// <summary>
        /// The owner is read only by Clone, which passes it to the copy's constructor.
        /// </summary>
        private readonly string owner;

        public StatisticEntity(string owner)
        {
            this.owner = owner;
        }

        private int processed;

        public int Processed
        {
            get { return processed; }
            set
            {
                // The equality check keeps repeated writes of the same value from raising
                // notifications, and CallerMemberName supplies "Processed" as the property name.
                if (processed != value)
                {
                    processed = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int queued;

        public int Queued
        {
            get { return queued; }
            set
            {
                if (queued != value)
                {
                    queued = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int errored;

        public int Errored
        {
            get { return errored; }
            set
            {
                if (errored != value)
                {
                    errored = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int filtered;

        public int Filtered
        {
            get { return filtered; }
            set
            {
                if (filtered != value)
                {
                    filtered = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private long totalMessages;

        public long TotalMessages
        {
            get { return totalMessages; }
            set
            {
                if (totalMessages != value)
                {
                    totalMessages = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int processSpeed;

        public int ProcessSpeed
        {
            get { return processSpeed; }
            set
            {
                // TotalSpeed is computed rather than stored, so every speed setter also raises it
                // to keep readers of the total in step.
                if (processSpeed != value)
                {
                    processSpeed = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(TotalSpeed));
                }
            }
        }

        private int queueSpeed;

        public int QueueSpeed
        {
            get { return queueSpeed; }
            set
            {
                if (queueSpeed != value)
                {
                    queueSpeed = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(TotalSpeed));
                }
            }
        }

        private int errorSpeed;

        public int ErrorSpeed
        {
            get { return errorSpeed; }
            set
            {
                if (errorSpeed != value)
                {
                    errorSpeed = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(TotalSpeed));
                }
            }
        }

        private int filterSpeed;

        public int FilterSpeed
        {
            get { return filterSpeed; }
            set
            {
                if (filterSpeed != value)
                {
                    filterSpeed = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(TotalSpeed));
                }
            }
        }

        /// <summary>
        /// Sums the four speeds on each read, e.g. queue 5, process 3, filter 0 and error 2 give
        /// 10.
        /// </summary>
        public int TotalSpeed => QueueSpeed + ProcessSpeed + FilterSpeed + ErrorSpeed;

        private DateTime measurementDateTime;

        public DateTime MeasurementDateTime {
            get { return measurementDateTime; }
            set
            {
                if (measurementDateTime != value)
                {
                    measurementDateTime = value;
                    NotifyPropertyChanged();
                    // LocalMeasurementDateTime depends on this value, so it is raised alongside
                    // it.
                    NotifyPropertyChanged(nameof(LocalMeasurementDateTime));
                }
            }
        }

        /// <summary>
        /// ToLocalTime returns a Local-kind value unchanged and treats an Unspecified kind as UTC.
        /// </summary>
        public DateTime LocalMeasurementDateTime => MeasurementDateTime.ToLocalTime();

        /// <summary>
        /// Null means no such event has been seen, and GetLatestTimestamp keeps null only when both
        /// sides are null.
        /// </summary>
        private DateTime? lastProcessedDateTime;

        public DateTime? LastProcessedDateTime
        {
            get { return lastProcessedDateTime; }
            set
            {
                if (lastProcessedDateTime != value)
                {
                    lastProcessedDateTime = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private DateTime? lastQueuedDateTime;

        public DateTime? LastQueuedDateTime
        {
            get { return lastQueuedDateTime; }
            set
            {
                if (lastQueuedDateTime != value)
                {
                    lastQueuedDateTime = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private DateTime? lastErroredDateTime;

        public DateTime? LastErroredDateTime
        {
            get { return lastErroredDateTime; }
            set
            {
                if (lastErroredDateTime != value)
                {
                    lastErroredDateTime = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool isProcessingHalted;

        public bool IsProcessingHalted
        {
            get { return isProcessingHalted; }
            set
            {
                if (isProcessingHalted != value)
                {
                    isProcessingHalted = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int eventCount;

        public int EventCount
        {
            get { return eventCount; }
            set
            {
                if (eventCount != value)
                {
                    eventCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private string lastError;

        public string LastError
        {
            get { return lastError; }
            set
            {
                if (lastError != value)
                {
                    lastError = value;
                    // Unlike the other setters, this one calls RaisePropertyChanged directly, so
                    // the change is raised even while notifications are suspended and is not
                    // buffered.
                    RaisePropertyChanged(nameof(LastError));
                }
            }
        }

        private long version;

        public long Version
        {
            // Version has no change check and raises no notification, and Aggregate merges it with
            // Math.Max.
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        private bool skipNotifications;
        /// <summary>
        /// A set, so a property that changes several times while suspended is raised only once on
        /// resume.
        /// </summary>
        private readonly HashSet<string> skippedNotifications = new HashSet<string>();

        public void SuspendNotifications()
        {
            skipNotifications = true;
        }

        public void ResumeNotifications()
        {
            // The flag is cleared before resending, so changes made after this call are raised
            // immediately. The resend order follows HashSet enumeration, not the order of the
            // changes.
            skipNotifications = false;
            ResendNotifications();
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // While suspended, only the name is recorded, and the value itself is already stored
            // by the setter.
            if (skipNotifications)
            {
                skippedNotifications.Add(propertyName);
                return;
            }

            RaisePropertyChanged(propertyName);
        }

        private void ResendNotifications()
        {
            foreach (var propertyName in skippedNotifications)
            {
                RaisePropertyChanged(propertyName);
            }
            // Clearing after the loop lets the next suspension start with an empty buffer.
            skippedNotifications.Clear();
        }

        /// <summary>
        /// Raises change events for the three last-event timestamps without changing them, so
        /// readers can re-evaluate them. While suspended, these names are buffered like any other.
        /// </summary>
        public void RefreshElapsedValues()
        {
            var propertyNameBase = nameof(LastProcessedDateTime);
            NotifyPropertyChanged(propertyNameBase);
            NotifyPropertyChanged(nameof(LastErroredDateTime));
            NotifyPropertyChanged(nameof(LastQueuedDateTime));
        }

        /// <summary>
        /// Clears counts, speeds, the error text and the halted flag. The timestamps,
        /// MeasurementDateTime and Version are left as they are, so a later Aggregate compares
        /// against them.
        /// </summary>
        public void Reset()
        {
            EventCount = 0;
            TotalMessages = 0;
            LastError = string.Empty;
            // The chained assignment runs right to left, and each setter raises only for a counter
            // that was not already zero.
            Processed = Queued = Filtered = Errored = 0;
            ResetSpeeds();
            IsProcessingHalted = false;
        }

        public void ResetSpeeds()
        {
            ProcessSpeed = QueueSpeed = FilterSpeed = ErrorSpeed = 0;
        }

        /// <summary>
        /// Counts and speeds are added, e.g. Processed 10 plus 4 gives 14. Timestamps take the
        /// later value, e.g. 09:00 against 10:00 keeps 10:00. LastError is not merged.
        /// </summary>
        public void Aggregate(StatisticEntity statisticEntity)
        {
            EventCount += statisticEntity.EventCount;
            Processed += statisticEntity.Processed;
            Queued += statisticEntity.Queued;
            Filtered += statisticEntity.Filtered;
            Errored += statisticEntity.Errored;
            ProcessSpeed += statisticEntity.ProcessSpeed;
            QueueSpeed += statisticEntity.QueueSpeed;
            FilterSpeed += statisticEntity.FilterSpeed;
            ErrorSpeed += statisticEntity.ErrorSpeed;
            LastProcessedDateTime = GetLatestTimestamp(LastProcessedDateTime, statisticEntity.LastProcessedDateTime);
            LastQueuedDateTime = GetLatestTimestamp(LastQueuedDateTime, statisticEntity.LastQueuedDateTime);
            LastErroredDateTime = GetLatestTimestamp(LastErroredDateTime, statisticEntity.LastErroredDateTime);
            MeasurementDateTime = GetLatestTimestamp(MeasurementDateTime, statisticEntity.MeasurementDateTime);
            // The halted flag can only be turned on here, so one halted source marks the aggregate
            // as halted until Reset or CheckProcessingState clears it.
            if (statisticEntity.IsProcessingHalted)
            {
                IsProcessingHalted = true;
            }
            TotalMessages += statisticEntity.TotalMessages;
            Version = Math.Max(Version, statisticEntity.Version);
        }

        /// <summary>
        /// Only the error count of the last 30 minutes is taken from a device state, and it is
        /// added to EventCount.
        /// </summary>
        public void Aggregate(DeviceStateInfo deviceState)
        {
            EventCount += deviceState.ErrorCountLast30Min;
        }

        public void Aggregate(DeviceStatistic deviceStatistic)
        {
            Processed += deviceStatistic.ProcessedToday;
            // Deleted items are subtracted before the cast to int, e.g. 120 queued and 20 deleted
            // add 100.
            Queued += (int)(deviceStatistic.Queued - deviceStatistic.QueuedDeleted);
            Filtered += deviceStatistic.FilteredToday;
            Errored += deviceStatistic.ErrorsToday;
            ProcessSpeed += deviceStatistic.ProcessSpeed;
            QueueSpeed += deviceStatistic.QueueSpeed;
            FilterSpeed += deviceStatistic.FilterSpeed;
            ErrorSpeed += deviceStatistic.ErrorSpeed;
            LastProcessedDateTime = GetLatestTimestamp(LastProcessedDateTime, deviceStatistic.LastProcessedDateTime);
            LastQueuedDateTime = GetLatestTimestamp(LastQueuedDateTime, deviceStatistic.LastQueuedDateTime);
            LastErroredDateTime = GetLatestTimestamp(LastErroredDateTime, deviceStatistic.LastErrorDateTime);
            MeasurementDateTime = GetLatestTimestamp(MeasurementDateTime, deviceStatistic.MeasurementDateTime);
            TotalMessages += deviceStatistic.TotalMessageCount;
            // This overload leaves IsProcessingHalted unchanged, so a caller can run
            // CheckProcessingState afterwards to derive it from the merged timestamps.
            Version = Math.Max(Version, deviceStatistic.Version);
        }

        public void CheckProcessingState()
        {
            // Halted only when both timestamps exist and the last queue time is more than 60
            // minutes after the last process time. For example, queued 12:30 and processed 11:00
            // is 90 minutes, so it is halted. A gap of exactly 60 minutes, a processed time later
            // than the queued time, or either value null all give false.
            IsProcessingHalted = LastProcessedDateTime.HasValue && LastQueuedDateTime.HasValue && LastQueuedDateTime.Value.Subtract(LastProcessedDateTime.Value).TotalMinutes > 60;
        }

        /// <summary>
        /// Copies only the counters, speeds, EventCount and TotalMessages. Timestamps,
        /// MeasurementDateTime, the halted flag, LastError and Version keep their defaults on the
        /// copy, and the initializer's setters raise notifications on the new object.
        /// </summary>
        public StatisticEntity Clone()
        {
            StatisticEntity clone = new StatisticEntity(owner)
            {
                Processed = this.Processed,
                Queued = this.Queued,
                Filtered = this.Filtered,
                Errored = this.Errored,
                ProcessSpeed = this.ProcessSpeed,
                ErrorSpeed = this.ErrorSpeed,
                FilterSpeed = this.FilterSpeed,
                QueueSpeed = this.QueueSpeed,
                EventCount = this.EventCount,
                TotalMessages = this.TotalMessages
            };

            return clone;
        }

        private DateTime? GetLatestTimestamp(DateTime? timestamp1, DateTime? timestamp2)
        {
            // When both values exist, the later one wins, and on a tie timestamp2 is returned. If
            // one value is null, the other is returned, e.g. null against 10:00 gives 10:00 and
            // 11:00 against null gives 11:00.
            if (timestamp1 != null && timestamp2 != null && timestamp1 > timestamp2)
            {
                return timestamp1;
            }

            return timestamp2 ?? timestamp1;
        }

        private DateTime GetLatestTimestamp(DateTime timestamp1, DateTime timestamp2)
        {
            // Non-nullable version used for MeasurementDateTime, which starts at
            // default(DateTime), the minimum value. The first aggregated measurement time
            // therefore always replaces it unless the source also holds the default.
            return timestamp1 > timestamp2 ? timestamp1 : timestamp2;
        }
    }
}
