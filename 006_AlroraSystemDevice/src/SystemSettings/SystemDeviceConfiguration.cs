/*
 * Holds the system device's settings as a data contract, each with a field-initialized default,
 * and raises change notifications from every setter. The email settings object is created lazily,
 * and its own change events are re-raised on this object. Through IDataErrorInfo, the indexer
 * checks the three numeric settings against fixed inclusive ranges, so a bound UI can flag bad
 * input.
 */
using Alrora.Core;
using Alrora.Share;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.SystemDevice.SystemSettings
{
    [DataContract]
    public class SystemDeviceConfiguration : NotifyBase, IDataErrorInfo
    {
        /// <summary>
        /// There is no setter, so the getter is the only place this object is created and the
        /// handler is attached.
        /// </summary>
        private EmailNotificationConfiguration emailConfig;
        [Encrypted]
        [DataMember]
        public EmailNotificationConfiguration EmailConfig
        {
            get
            {
                if (emailConfig == null)
                {
                    emailConfig = new EmailNotificationConfiguration();
                    // Re-raises each nested email property change on this object under the nested
                    // property's name.
                    emailConfig.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName, true, true);
                }
                return emailConfig;
            }
        }
        /// <summary>
        /// The default of 5 sits inside the validator's range of 1 to 1440 minutes.
        /// </summary>
        private int minutesBetweenAlerts = 5;
        [DataMember]
        public int MinimumMinutesBetweenAlertEmails
        {
            get
            {
                return minutesBetweenAlerts;
            }
            set
            {
                // Raises a notification only on a real change, so assigning the same value stays
                // silent.
                if (minutesBetweenAlerts != value)
                {
                    minutesBetweenAlerts = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The default is 5 GB, and the validator accepts 0 to 999.
        /// </summary>
        private int minimumDiskSpaceInGBBeforeAlerting = 5;
        [DataMember]
        public int MinimumDiskSpaceInGBBeforeAlerting
        {
            get
            {
                return minimumDiskSpaceInGBBeforeAlerting;
            }
            set
            {
                if (minimumDiskSpaceInGBBeforeAlerting != value)
                {
                    minimumDiskSpaceInGBBeforeAlerting = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The default value is instructional text stored as the setting itself.
        /// </summary>
        private string excludedEventIds = "# Event ids are separated by ','. Everything after a '#' is assumed to be a comment.";
        [DataMember]
        public string ExcludedEventIds
        {
            get
            {
                return excludedEventIds;
            }
            set
            {
                if (excludedEventIds != value)
                {
                    excludedEventIds = value;
                    RaisePropertyChanged();
                }
            }
        }

        public SystemDeviceConfiguration()
        {
        }

        /// <summary>
        /// The default is 24 hours, and the validator accepts 0 to 999.
        /// </summary>
        private int snapshotSendIntervalInHours = 24;

        [DataMember]
        public int SnapshotSendIntervalInHours
        {
            get
            {
                return snapshotSendIntervalInHours;
            }

            set
            {
                if (snapshotSendIntervalInHours != value)
                {
                    snapshotSendIntervalInHours = value;
                    RaisePropertyChanged();
                }
            }
        }

        private bool includeStatsCharts = true;

        [DataMember]
        public bool IncludeStatsCharts
        {
            get
            {
                return includeStatsCharts;
            }

            set
            {
                if (includeStatsCharts != value)
                {
                    includeStatsCharts = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the same fixed text whatever the property values are; the messages for each
        /// field come from the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return "Validation Error";
            }
        }

        /// <summary>
        /// Matches exact property names and returns the message of the failed check, or an empty
        /// string to mean valid. Names that have no check, such as IncludeStatsCharts, always come
        /// back empty. For example, MinimumMinutesBetweenAlertEmails set to 0 fails the check for
        /// less than 1, while 1440 passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "SnapshotSendIntervalInHours")
                {
                    // Both bounds are inclusive: 0 and 999 pass, and 1000 fails.
                    if (SnapshotSendIntervalInHours < 0 || SnapshotSendIntervalInHours > 999)
                    {
                        return "Value must be between 0 and 999 hours";
                    }
                }
                if (columnName == "MinimumDiskSpaceInGBBeforeAlerting")
                {
                    if (MinimumDiskSpaceInGBBeforeAlerting < 0 || MinimumDiskSpaceInGBBeforeAlerting > 999)
                    {
                        return "Value must be between 0 and 999 GB";
                    }
                }
                if (columnName == "MinimumMinutesBetweenAlertEmails")
                {
                    if (MinimumMinutesBetweenAlertEmails < 1 || MinimumMinutesBetweenAlertEmails > 1440)
                    {
                        return "Alert interval must be between 1 and 1440 minutes";
                    }
                }
                return string.Empty;
            }
        }
    }
}
