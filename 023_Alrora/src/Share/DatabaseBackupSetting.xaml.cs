/*
 * Holds one database's maintenance settings: backup, integrity check, index optimisation, schedule
 * and connection. It exposes them to WPF bindings through NotifyBase change notifications. Only
 * DataMember properties are serialized, and the connection parameters are also marked Encrypted.
 * Read-only properties compare the local clock against the maintenance time, window length and
 * full-backup weekday to decide whether work is due now. Interval defaults are set in both the
 * constructor and the deserialization callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    [DataContract]
    public class DatabaseBackupSetting : NotifyBase
    {
        private Boolean _shrinkLogFile;
        private Boolean _isBackupEnabled = true;
        private Boolean _isCheckDatabaseIntegrityEnabled = true;
        private Boolean _isOptimizeIndexesEnabled = true;
        private DatabaseConnectionParameters _connectionSettings;
        private string _backupPath;
        private TimeSpan _maintenanceTime;
        private DayOfWeek _fullBackupDayOfWeek;
        /// <summary>
        /// Time of the last write to CleanupScriptRun. Until the first write it is
        /// DateTime.MinValue, so ShouldRunCleanup's elapsed-time test passes.
        /// </summary>
        private DateTime _cleanupScriptRun;
        private Boolean _cleanupScriptRunBool;
        private Boolean? _isSimpleRecoveryModel;
        private ObservableCollection<ValidationError> _errors;
        private bool _isTestButtonEnabled = true;
        private Visibility _testAnimationVisibility = Visibility.Collapsed;



        /// <summary>
        /// Defaults are log backups every 15 minutes, differential daily and full weekly on Sunday.
        /// The window starts at 03:00 and lasts 3 hours. OnDeserializing repeats the interval
        /// values, so change both together. MaintenanceTime and the weekday are not repeated there
        /// because they are serialized.
        /// </summary>
        public DatabaseBackupSetting()
        {
            this.FullBackupDayOfWeek = DayOfWeek.Sunday;
            this.MaxTimeBetweenLogBackups = new TimeSpan(0, 15, 0);
            this.MaxTimeBetweenDifferentialBackups = new TimeSpan(1, 0, 0, 0);
            this.MaxTimeBetweenFullBackups = new TimeSpan(7, 0, 0, 0);
            this.MaintenanceTime = new TimeSpan(3, 0, 0);
            this.MaintenanceWindowLength = new TimeSpan(3, 0, 0);
            this.CleanupOldBackupsInHours = 24;
        }


        /// <summary> True if at least one action is enabled</summary>
        public Boolean IsEnabled
        {
            get
            {
                return this.IsBackupEnabled || this.IsCheckDatabaseIntegrityEnabled || this.IsOptimizeIndexesEnabled;
            }
        }

        [DataMember]
        public Boolean ShrinkLogFile
        {
            get { return _shrinkLogFile; }
            set
            {
                // This equality check appears in every notifying setter: assigning the current
                // value raises no change notification.
                if (_shrinkLogFile != value)
                {
                    _shrinkLogFile = value;
                    RaisePropertyChanged(() => this.ShrinkLogFile);
                }
            }
        }


        [DataMember]
        public Boolean IsBackupEnabled 
        {
            get { return _isBackupEnabled; }
            set 
            {
                if (_isBackupEnabled != value)
                {
                    _isBackupEnabled = value;
                    RaisePropertyChanged(() => this.IsBackupEnabled);
                }
            }
        }

        [DataMember]
        public Boolean IsCheckDatabaseIntegrityEnabled 
        {
            get { return _isCheckDatabaseIntegrityEnabled; }
            set 
            {
                if (_isCheckDatabaseIntegrityEnabled != value)
                {
                    _isCheckDatabaseIntegrityEnabled = value;
                    RaisePropertyChanged(() => this.IsCheckDatabaseIntegrityEnabled);
                }
            }
        }

        [DataMember]
        public Boolean IsOptimizeIndexesEnabled
        {
            get { return _isOptimizeIndexesEnabled; }
            set 
            {
                if (_isOptimizeIndexesEnabled != value)
                {
                    _isOptimizeIndexesEnabled = value;
                    RaisePropertyChanged(() => this.IsOptimizeIndexesEnabled);
                }
            }
        }

        [DataMember]
        [Encrypted]
        public DatabaseConnectionParameters ConnectionSettings 
        { 
            get
            {
                // Created on first read. The handler re-raises each inner property name on this
                // object, so bindings here see connection edits.
                if (_connectionSettings == null)
                {
                    _connectionSettings = new DatabaseConnectionParameters();

                    _connectionSettings.PropertyChanged += (a, b) =>
                    {
                        this.RaisePropertyChanged(b.PropertyName, true);
                    };
                }
                return _connectionSettings;
            }
            set
            {
                // An assigned instance is stored as is. It gets no forwarding handler, and no
                // change is raised.
                _connectionSettings = value;
            }
        }

        [DataMember]
        public string BackupPath
        {
            get { return _backupPath; }
            set
            {
                if (_backupPath != value)
                {
                    _backupPath = value;
                    RaisePropertyChanged(() => this.BackupPath);
                }
            }
        }

        [DataMember]
        public TimeSpan MaintenanceTime
        {
            get { return _maintenanceTime; }
            set
            {
                if (_maintenanceTime != value)
                {
                    _maintenanceTime = value;
                    RaisePropertyChanged(() => this.MaintenanceTime);
                }
            }
        }

        [DataMember]
        public DayOfWeek FullBackupDayOfWeek
        {
            get { return _fullBackupDayOfWeek; }
            set
            {
                if (_fullBackupDayOfWeek != value)
                {
                    _fullBackupDayOfWeek = value;
                    RaisePropertyChanged(() => this.FullBackupDayOfWeek);
                }
            }
        }

        /// <summary>
        /// Not a DataMember and raises no notification, so bindings are not updated and the value
        /// is lost on serialization.
        /// </summary>
        public Boolean? IsSimpleRecoveryModel
        {
            get { return _isSimpleRecoveryModel; }
            set
            {
                _isSimpleRecoveryModel = value;
            }
        }

        /// <summary>
        /// UI state for the connection test; this and TestAnimationVisibility are not serialized.
        /// </summary>
        public Boolean IsTestButtonEnabled 
        {
            get { return _isTestButtonEnabled; }
            set 
            {
                if (_isTestButtonEnabled != value)
                {
                    _isTestButtonEnabled = value;
                    RaisePropertyChanged(() => this.IsTestButtonEnabled);
                }
            }
        }

        public Visibility TestAnimationVisibility
        {
            get { return _testAnimationVisibility; }
            set
            {
                if (_testAnimationVisibility != value)
                {
                    _testAnimationVisibility = value;
                    RaisePropertyChanged(() => this.TestAnimationVisibility);
                }
            }
        }
        public Boolean InMaintenanceWindow
        {
            get
            {
                var now = DateTime.Now;
                // Time elapsed since today's window opened. It is negative before the start time.
                var passedMaintenanceTime = now.TimeOfDay - this.MaintenanceTime;
                // With a 03:00 start and 3 hours length: at 04:30 the elapsed time is 1:30, which
                // gives true. At 02:00 it is -1:00 and at 06:00 it is exactly 3:00, which both
                // give false. The window does not wrap past midnight: a 23:00 start gives false at
                // 00:30.
                if (passedMaintenanceTime.TotalMinutes >= 0 && passedMaintenanceTime < this.MaintenanceWindowLength)
                    return true;
                return false;
            }
        }

        public Boolean IsFullMaintenanceDay
        {
            get
            {
                // Uses the local calendar day of the current clock.
                return this.FullBackupDayOfWeek == DateTime.Now.DayOfWeek;
            }
        }

        public Boolean ShouldRunCleanup
        {
            get
            {
                // Cleanup is allowed only inside the maintenance window, and only if more than 12
                // hours have passed since the last recorded run. Example: last run 13 hours ago
                // inside the window gives true.
                if (!InMaintenanceWindow) return false;

                // 720 minutes is 12 hours.
                var minutesSinceLastRun = (DateTime.Now - _cleanupScriptRun).TotalMinutes;
                return minutesSinceLastRun > 720;
            }
        }

        public Boolean CleanupScriptRun
        {
            get
            {
                return _cleanupScriptRunBool;
            }
            set
            {
                _cleanupScriptRunBool = value;
                // The timestamp is refreshed on every write, whatever the value, so writing false
                // also restarts the 12-hour wait.
                _cleanupScriptRun = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns the following weekday, wrapping Saturday to Sunday. For example, Monday (1)
        /// becomes 2 (Tuesday), and Saturday (6) becomes 7, which exceeds Saturday, so Sunday is
        /// returned.
        /// </summary>
        private static DayOfWeek PeriodEnumToDayOfWeek(DayOfWeek value)
        {
            var intValue = (int)value + 1;

            if (intValue <= (int)DayOfWeek.Saturday)
                return (DayOfWeek)intValue;
            return DayOfWeek.Sunday;
        }

        public Boolean IsAlrora { get; set; }

        public bool DontExecute { get; set; }

        /// <summary>
        /// This and the following auto-properties are not DataMembers, so they are not kept across
        /// serialization.
        /// </summary>
        public int CleanupOldBackupsInHours { get; set; }
        public TimeSpan MaxTimeBetweenLogBackups { get; set; }
        public TimeSpan MaxTimeBetweenDifferentialBackups { get; set; }
        public TimeSpan MaxTimeBetweenFullBackups { get; set; }
        public TimeSpan MaintenanceWindowLength { get; set; }
        public Boolean IgnoreLastRun { get; set; }

        /// <summary>
        /// Runs before member values are read. Data-contract deserialization bypasses the
        /// constructor, so without this these properties would be zero.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // These values are not saved and the constructor is not run, so they get its defaults.
            this.MaxTimeBetweenLogBackups = new TimeSpan(0, 15, 0);
            this.MaxTimeBetweenDifferentialBackups = new TimeSpan(1, 0, 0, 0);
            this.MaxTimeBetweenFullBackups = new TimeSpan(7, 0, 0, 0);
            this.MaintenanceWindowLength = new TimeSpan(3, 0, 0);
            this.CleanupOldBackupsInHours = 24;
        }

        public ObservableCollection<ValidationError> ValidationErrors
        {
            get
            {
                if (_errors == null)
                {
                    // Created on first read. Any add, remove or reset raises a ValidationErrors
                    // change, so bindings re-read the collection.
                    _errors = new ObservableCollection<ValidationError>();
                    _errors.CollectionChanged += (a, b) =>
                    {
                        this.RaisePropertyChanged(() => this.ValidationErrors);
                    };
                }
                return _errors;
            }
        }
    }
}
