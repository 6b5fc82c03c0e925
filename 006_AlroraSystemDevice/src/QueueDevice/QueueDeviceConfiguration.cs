using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    ///     Configuration of a message queue.
    /// </summary>

    [DataContract(IsReference = true)]
    public class QueueDeviceConfiguration : NotifyBase, IDataErrorInfo, IQueueDeviceConfiguration
    {
        private bool _preemptEmptyQueueSleepTime;

        /// <summary>
        ///     The amount of time to sleep in milliseconds if the queue is empty.
        /// </summary>
        private int _emptyQueueSleepTime = 30000; //slow poke by default

        /// <summary>
        ///     Maximum number of messages that will be transferred.
        /// </summary>
        private int _batchSize = 100;

        /// <summary>
        ///     If true, messages will be processed one at a time, one before the next message, until all messages are processed.
        /// </summary>
        private bool _isSynchronous;

        /// <summary>
        ///     True if we track decendents / parent relationships for messages
        /// </summary>
        private bool _trackMessageChanges
						= true;

        /// <summary>
        ///     Maximum number of threads used to process this queue.
        /// </summary>
        private int? _maxThreads = 0;

        /// <summary>
        ///     Number of minutes since last process event before generating an error condition.
        /// </summary>
        private int _generateErrorNoMessagesProcessedInMinutes;

        /// <summary>
        ///     Number of minutes since last queue event before generating an error condition.
        /// </summary>
        private int _generateErrorNoMessagesQueuedInMinutes;

        /// <summary>
        ///     Indicates the minimum amount of time that must pass after an error condition is encountered before the
        ///     process function is called again to evaluate on error conditions.
        /// </summary>
        private int _minimumTimeBetweenErrorConditionsCheckInMinutes = 10;

        /// <summary>
        ///     Error condition for too many errors on this queue per day.
        /// </summary>
        private int _generateErrorMoreThanXErrorsPerDay = 1000;

        /// <summary>
        ///     Error condition for queued messages older than this number of minutes.
        /// </summary>
        private int _generateErrorQueuedMessageOlderThanXMinutes;

        /// <summary>
        ///     Scheduled msec to delay between messages.
        /// </summary>
        private int _scheduledIntraMessageDelayInMilliseconds = 1;

        /// <summary>
        ///     If true, processing history is stored for error messages only.
        /// </summary>
        private bool _optimizeProcessingSpeed;

        /// <summary>
        ///     Maximum storage size of a processed message in kilobytes.
        /// </summary>
        private int _maxOutMessageStorageSizeInKilobytes = 1000;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showSourceDeviceColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showCorrIdColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showDBKeyColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showMessageIdColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showMessageTypeColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showMessageDateColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showPatientIdColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showAccountNumberColumn = true;
        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showExamIdColumn = true;

        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showSourceColumn = true;
        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>

        private bool _showSourceUriColumn = true;
        /// <summary>
        ///     Setting true enables this column on messages views
        /// </summary>
        private bool _showKeywordsColumn = true;

        /// <summary>
        /// Validated to 1 to 1000; see the indexer.
        /// </summary>
        private int _queuePageSize = 100;

        private bool _scheduleThrottling;

        private bool _scheduledQueueDisabled;

        private int _intraMessageDelayInMilliseconds;

        private TimeSpan _intraMessageDelayStartTime;

        private TimeSpan _intraMessageDelayEndTime;

        [DataMember]
        public bool ShowSourceDeviceColumn
        {
            get { return _showSourceDeviceColumn; }
            set
            {
                if (_showSourceDeviceColumn != value)
                {
                    _showSourceDeviceColumn = value;
                    RaisePropertyChanged("ShowSourceDeviceColumn");
                }
            }
        }

        [DataMember]
        public bool ShowCorrIdColumn
        {
            get { return _showCorrIdColumn; }
            set
            {
                if (_showCorrIdColumn != value)
                {
                    _showCorrIdColumn = value;
                    RaisePropertyChanged("ShowCorrIdColumn");
                }
            }
        }

        [DataMember]
        public bool ShowDBKeyColumn
        {
            get { return _showDBKeyColumn; }
            set
            {
                if (_showDBKeyColumn != value)
                {
                    _showDBKeyColumn = value;
                    RaisePropertyChanged("ShowDBKeyColumn");
                }
            }
        }

        [DataMember]
        public bool ShowMessageIdColumn
        {
            get { return _showMessageIdColumn; }
            set
            {
                if (_showMessageIdColumn != value)
                {
                    _showMessageIdColumn = value;
                    RaisePropertyChanged("ShowMessageIdColumn");
                }
            }
        }

        [DataMember]
        public bool ShowMessageTypeColumn
        {
            get { return _showMessageTypeColumn; }
            set
            {
                if (_showMessageTypeColumn != value)
                {
                    _showMessageTypeColumn = value;
                    RaisePropertyChanged("ShowMessageTypeColumn");
                }
            }
        }

        [DataMember]
        public bool ShowMessageDateColumn
        {
            get { return _showMessageDateColumn; }
            set
            {
                if (_showMessageDateColumn != value)
                {
                    _showMessageDateColumn = value;
                    RaisePropertyChanged("ShowMessageDateColumn");
                }
            }
        }

        [DataMember]
        public bool ShowPatientIdColumn
        {
            get { return _showPatientIdColumn; }
            set
            {
                if (_showPatientIdColumn != value)
                {
                    _showPatientIdColumn = value;
                    RaisePropertyChanged("ShowPatientIdColumn");
                }
            }
        }

        [DataMember]
        public bool ShowAccountNumberColumn
        {
            get { return _showAccountNumberColumn; }
            set
            {
                if (_showAccountNumberColumn != value)
                {
                    _showAccountNumberColumn = value;
                    RaisePropertyChanged("ShowAccountNumberColumn");
                }
            }
        }

        [DataMember]
        public bool ShowExamIdColumn
        {
            get { return _showExamIdColumn; }
            set
            {
                if (_showExamIdColumn != value)
                {
                    _showExamIdColumn = value;
                    RaisePropertyChanged("ShowExamIdColumn");
                }
            }
        }

        [DataMember]
        public bool ShowSourceColumn
        {
            get { return _showSourceColumn; }
            set
            {
                if (_showSourceColumn != value)
                {
                    _showSourceColumn = value;
                    RaisePropertyChanged("ShowSourceColumn");
                }
            }
        }

        [DataMember]
        public bool ShowSourceUriColumn
        {
            get { return _showSourceUriColumn; }
            set
            {
                if (_showSourceUriColumn != value)
                {
                    _showSourceUriColumn = value;
                    RaisePropertyChanged("ShowSourceUriColumn");
                }
            }
        }

        [DataMember]
        public bool ShowKeywordsColumn
        {
            get { return _showKeywordsColumn; }
            set
            {
                if (_showKeywordsColumn != value)
                {
                    _showKeywordsColumn = value;
                    RaisePropertyChanged("ShowKeywordsColumn");
                }
            }
        }

        private DataFormatType _compressionType;

        [DataMember]
        public DataFormatType CompressionType
        {
            get
            {
                return _compressionType;
            }
            set
            {
                if (_compressionType != value)
                {
                    _compressionType = value;
                    RaisePropertyChanged("CompressionType");
                }
            }
        }

        [DataMember]
        public int QueuePageSize
        {
            get{ return _queuePageSize; }
            set
            {
                if (_queuePageSize != value)
                {
                    _queuePageSize = value;
                    RaisePropertyChanged("QueuePageSize");
                }
            }
        }

        [DataMember]
        public bool ScheduleThrottling
        {
            get { return _scheduleThrottling; }
            set
            {
                if (_scheduleThrottling != value)
                {
                    _scheduleThrottling = value;
                    RaisePropertyChanged("ScheduleThrottling");
                }
            }
        }

        /// <summary>
        ///     Disable the current queue based on the schedule.
        /// </summary>
        [DataMember]
        public bool ScheduledQueueDisabled
        {
            get { return _scheduledQueueDisabled; }
            set
            {
                if (_scheduledQueueDisabled != value)
                {
                    _scheduledQueueDisabled = value;
                    RaisePropertyChanged("ScheduledQueueDisabled");
                }
            }
        }

        /// <summary>
        ///     Minimum number of milliseconds between each message to prevent flooding a destination
        /// </summary>
        [DataMember]
        public int IntraMessageDelayInMilliseconds
        {
            get { return _intraMessageDelayInMilliseconds; }
            // This delay and ScheduledIntraMessageDelayInMilliseconds are validated separately and
            // both must be 0 or more.
            set
            {
                if (_intraMessageDelayInMilliseconds != value)
                {
                    _intraMessageDelayInMilliseconds = value;
                    RaisePropertyChanged("IntraMessageDelayInMilliseconds");
                }
            }
        }

        /// <summary>
        ///     Minimum number of milliseconds between each message to prevent flooding a destination
        /// </summary>
        [DataMember]
        public int ScheduledIntraMessageDelayInMilliseconds
        {
            get { return _scheduledIntraMessageDelayInMilliseconds; }
            set
            {
                if (_scheduledIntraMessageDelayInMilliseconds != value)
                {
                    _scheduledIntraMessageDelayInMilliseconds = value;
                    RaisePropertyChanged("ScheduledIntraMessageDelayInMilliseconds");
                }
            }
        }

        /// <summary>
        ///     Scheduled start time for the intra-message delay.
        /// </summary>
        [DataMember]
        public TimeSpan IntraMessageDelayStartTime
        {
            // Stored as a time of day offset; no check is made here that the start comes before
            // the end.
            get { return _intraMessageDelayStartTime; }
            set
            {
                if (_intraMessageDelayStartTime != value)
                {
                    _intraMessageDelayStartTime = value;
                    RaisePropertyChanged("IntraMessageDelayStartTime");
                }
            }
        }

        /// <summary>
        ///     Scheduled end time for the intra-message delay.
        /// </summary>
        [DataMember]
        public TimeSpan IntraMessageDelayEndTime
        {
            get { return _intraMessageDelayEndTime; }
            set
            {
                if (_intraMessageDelayEndTime != value)
                {
                    _intraMessageDelayEndTime = value;
                    RaisePropertyChanged("IntraMessageDelayEndTime");
                }
            }
        }

        [DataMember]
        public int EmptyQueueSleepTime
        {
            get { return _emptyQueueSleepTime; }
            set
            {
                if (_emptyQueueSleepTime != value)
                {
                    _emptyQueueSleepTime = value;

                    RaisePropertyChanged("EmptyQueueSleepTime");
                }
            }
        }

        /// <summary>
        ///     Preempts sleep on the queue by signaling an event handle.
        /// </summary>
        [DataMember]
        public bool PreemptEmptyQueueSleepTime
        {
            get { return _preemptEmptyQueueSleepTime; }
            set
            {
                if (_preemptEmptyQueueSleepTime != value)
                {
                    _preemptEmptyQueueSleepTime = value;

                    RaisePropertyChanged("PreemptEmptyQueueSleepTime");
                }
            }
        }


        [DataMember]
        public int BatchSize
        {
            get
            {
                return _batchSize;
            }
            set
            {
                if (_batchSize != value)
                {
                    _batchSize = value;

                    RaisePropertyChanged("BatchSize");
                }
            }
        }

        [DataMember]
        public bool IsSynchronous
        {
            get { return _isSynchronous; }
            set
            {
                if (value == _isSynchronous) return;
                _isSynchronous = value;

                RaisePropertyChanged("IsSynchronous");
            }
        }

        [DataMember]
        public int? MaxThreads
        {
            get { return _maxThreads; }
            set
            {
                // Compares nullable values, so going from null to 0 or back counts as a change and
                // raises the notice.
                if (_maxThreads == value) return;
                _maxThreads = value;

                RaisePropertyChanged("MaxThreads");
            }
        }

        /// <summary>
        ///     This is formerly known as Timeout, but we need to clarify that this is
        ///     the timeout for processing messages (any message regardless of direction).
        /// </summary>
        [DataMember]
        public int GenerateErrorNoMessagesProcessedInMinutes
        {
            get { return _generateErrorNoMessagesProcessedInMinutes; }
            set
            {
                if (_generateErrorNoMessagesProcessedInMinutes != value)
                {
                    _generateErrorNoMessagesProcessedInMinutes = value;

                    RaisePropertyChanged("GenerateErrorNoMessagesProcessedInMinutes");
                }
            }
        }

        /// <summary>
        ///     Number of minutes since last queue event before generating an error condition.
        /// </summary>
        [DataMember]
        public int GenerateErrorNoMessagesQueuedInMinutes
        {
            get { return _generateErrorNoMessagesQueuedInMinutes; }
            set
            {
                if (_generateErrorNoMessagesQueuedInMinutes != value)
                {
                    _generateErrorNoMessagesQueuedInMinutes = value;

                    RaisePropertyChanged("GenerateErrorNoMessagesQueuedInMinutes");
                }
            }
        }

        /// <summary>
        ///     Indicates the minimum amount of time that must pass after an error condition is encountered before the
        ///     process function is called again to evaluate on error conditions.  This is to prevent the condition where
        ///     Error handling is constantly being checked in error situations and resulting in a large number of error 
        ///     emails being dispatched when this is not necessary.
        /// </summary>
        [DataMember]
        public int MinimumTimeBetweenErrorConditionsCheckInMinutes
        {
            get { return _minimumTimeBetweenErrorConditionsCheckInMinutes; }
            set
            {
                if (_minimumTimeBetweenErrorConditionsCheckInMinutes != value)
                {
                    _minimumTimeBetweenErrorConditionsCheckInMinutes = value;

                    RaisePropertyChanged("MinimumTimeBetweenErrorConditionsCheckInMinutes");
                }
            }
        }

        /// <summary>
        ///     This generates an error if this check is enabled and more than this number
        ///     of errors occur in a 24-hour period.
        /// </summary>
        [DataMember]
        public int GenerateErrorMoreThanXErrorsPerDay
        {
            get { return _generateErrorMoreThanXErrorsPerDay; }
            set
            {
                if (_generateErrorMoreThanXErrorsPerDay != value)
                {
                    _generateErrorMoreThanXErrorsPerDay = value;

                    RaisePropertyChanged("GenerateErrorMoreThanXErrorsPerDay");
                }
            }
        }

        /// <summary>
        ///     Generates an error if a queued message is older than this number of minutes (0 = disabled).
        /// </summary>
        [DataMember]
        public int GenerateErrorQueuedMessageOlderThanXMinutes
        {
            get { return _generateErrorQueuedMessageOlderThanXMinutes; }
            set
            {
                if (_generateErrorQueuedMessageOlderThanXMinutes != value)
                {
                    _generateErrorQueuedMessageOlderThanXMinutes = value;

                    RaisePropertyChanged("GenerateErrorQueuedMessageOlderThanXMinutes");
                }
            }
        }




        #region IDataErrorInfo Members

        /// <summary>
        /// Returns null, so no object-level error is reported; only the per-property indexer
        /// produces messages.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Validation runs per bound property name; any name not listed here returns null
                // and is treated as valid.
                switch (columnName)
                {
                    case "IntraMessageDelayInMilliseconds":
                        // Only the assignment is conditional; the break always runs, so a negative
                        // value yields the message and any other value yields null.
                        if (IntraMessageDelayInMilliseconds < 0)
                            result = "Throttle must be >=0";
                            break;

                    case "ScheduledIntraMessageDelayInMilliseconds":
                        if (ScheduledIntraMessageDelayInMilliseconds < 0)
                            result = "Throttle must be >=0";
                        break;

                    case "EmptyQueueSleepTime":
                        // Enforces a floor of 5000 ms; the default of 30000 ms passes, while a
                        // value such as 1000 ms is rejected.
                        if (EmptyQueueSleepTime < 5000)  //5 seconds
                            result = "Empty Queue Sleep Time cannot be less 5000 milliseconds";
                        break;

                    case "BatchSize":
                        // BatchSize and QueuePageSize share the range 1 to 1000 inclusive; both
                        // default to 100.
                        if (BatchSize < 1 || BatchSize > 1000)
                            result = "Batch size must be between 1 and 1000";
                        break;

                    case "MaxThreads":
                        // A null MaxThreads passes, and so does 0, which is also the default; only
                        // negative values are rejected.
                        if (MaxThreads.HasValue && MaxThreads.Value < 0)
                            result = "Max threads must be greater than 0";
                        break;

                    case "GenerateErrorNoMessagesProcessedInMinutes":
                        // 0 and 9999 are both accepted, and the message treats 0 as disabling the
                        // check.
                        if (GenerateErrorNoMessagesProcessedInMinutes < 0 || GenerateErrorNoMessagesProcessedInMinutes > 9999)
                            return "Must be between 0 and 9999 (0 = disabled)";
                        break;

                    case "GenerateErrorNoMessagesQueuedInMinutes":
                        if (GenerateErrorNoMessagesQueuedInMinutes < 0 || GenerateErrorNoMessagesQueuedInMinutes > 9999)
                            return "Must be between 0 and 9999 (0 = disabled)";
                        break;

                    case "GenerateErrorMoreThanXErrorsPerDay":
                        if (GenerateErrorMoreThanXErrorsPerDay < 0 || GenerateErrorMoreThanXErrorsPerDay > 9999)
                            return "Must be between 0 and 9999 (0 = disabled)";
                        break;

                    case "QueuePageSize":
                        if (QueuePageSize < 1 || QueuePageSize > 1000)
                            return "Queue Page Size: Must be at least 1 and at most 1000";
                        break;
                    case "GenerateErrorQueuedMessageOlderThanXMinutes":
                        // 0 and any value of 5 or more pass, so 1 to 4 are rejected and negatives
                        // pass.
                        if (GenerateErrorQueuedMessageOlderThanXMinutes != 0 && GenerateErrorQueuedMessageOlderThanXMinutes < 5)
                           return "Generate error by message age must be 0 (disabled) or >= 5";
                        break;
                    case "MinimumTimeBetweenErrorConditionsCheckInMinutes":
                        // Both bounds return the same message; the default of 10 lies inside 1 to
                        // 9999.
                        if (MinimumTimeBetweenErrorConditionsCheckInMinutes < 1)
                            return "Must be between 1 and 9999";
                        if (MinimumTimeBetweenErrorConditionsCheckInMinutes > 9999)
                            return "Must be between 1 and 9999";
                        break;
                    case "MaxOutMessageStorageSizeInKilobytes":
                        // Only a lower bound is checked; the default is 1000 KB.
                        if (MaxOutMessageStorageSizeInKilobytes < 1)
                            return "Minimum value is 1 (KB)";
                        break;
                }
                return result;
            }
        }
        #endregion

        [DataMember]
        public bool StoreProcessingHistoryForErrorMessagesOnly
        {
            // The backing field has a different name from the property; the serialized and
            // notified name is StoreProcessingHistoryForErrorMessagesOnly.
            get { return _optimizeProcessingSpeed; }
            set
            {
                if (_optimizeProcessingSpeed != value)
                {
                    _optimizeProcessingSpeed = value;
                    RaisePropertyChanged("StoreProcessingHistoryForErrorMessagesOnly");
                }
            }
        }

        [DataMember]
        public bool TrackMessageChanges
        {
            get { return _trackMessageChanges; }
            set
            {
                if (_trackMessageChanges != value)
                {
                    _trackMessageChanges = value;

                    RaisePropertyChanged("TrackMessageChanges");
                }
            }
        }

        [DataMember]
        public int MaxOutMessageStorageSizeInKilobytes
        {
            get { return _maxOutMessageStorageSizeInKilobytes; }
            set
            {
                if (_maxOutMessageStorageSizeInKilobytes != value)
                {
                    _maxOutMessageStorageSizeInKilobytes = value;

                    RaisePropertyChanged("MaxOutMessageStorageSizeInKilobytes");
                }
            }
        }

        /// <summary>
        ///     X509 certificate that will be used to protect SSL sessions.
        /// </summary>
        private byte[] _sslCertificateBytes;

        private X509Certificate2 _sslCertificate;

        /// <summary>
        ///     X509 certificate that will be used to protect SSL sessions.
        /// </summary>
        [DataMember]
        [Encrypted]
        public byte[] SslCertificateBytes
        {
            get { return _sslCertificateBytes; }
            set
            {
                // No equality check here, so every assignment clears the cached certificate and
                // raises both notices, including the one for the derived SslCertificateString.
                _sslCertificateBytes = value;
                _sslCertificate = null;
                RaisePropertyChanged("SslCertificateBytes");

                RaisePropertyChanged("SslCertificateString");
            }
        }

        public X509Certificate2 SslCertificate
        {
            get
            {
                // The certificate is built lazily and cached; it stays null while either the bytes
                // or the password is null, and setting SslCertificateBytes clears the cache so the
                // next read rebuilds it.
                if (_sslCertificate == null)
                    if (SslCertificateBytes != null && X509Password != null)
                        _sslCertificate = new X509Certificate2(SslCertificateBytes, X509Password);
                return _sslCertificate;
            }
        }

        public string SslCertificateString
        {
            get
            {
                try
                { 
                // A null certificate (password not yet set) or unreadable bytes throw inside this
                // block, and the exception message is shown as the value instead of failing the
                // binding.
                return SslCertificateBytes != null ? SslCertificate.PublicKey.Key.ToXmlString(false) : "<Empty>";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        ///     Password for X509 private key.
        /// </summary>
        private string _x509Password;

        /// <summary>
        ///     Password for X509 private key.
        /// </summary>
        [DataMember]
        [Encrypted]
        public string X509Password
        {
            get { return _x509Password; }
            set
            {
                // Changing the password does not clear the cached certificate, so a certificate
                // already built keeps using the old password until the bytes are set again.
                if (_x509Password != value)
                {
                    _x509Password = value;
                    RaisePropertyChanged("X509Password");
                }
            }
        }

        /// <summary>
        ///     If true, then this queue will support external connections
        /// </summary>
        private bool _isExternalQueuingEnabled;

        /// <summary>
        ///     If true, then this queue will support external connections
        /// </summary>
        [DataMember]
        public bool IsExternalQueuingEnabled
        {
            get { return _isExternalQueuingEnabled; }
            set
            {
                if (_isExternalQueuingEnabled != value)
                {
                    _isExternalQueuingEnabled = value;
                    RaisePropertyChanged("IsExternalQueuingEnabled");
                }
            }
        }
    }
}
