/*
 * Holds one database repository record with its connection settings, maintenance flags and
 * last-run times, plus UI-only state, and reports every change through PropertyChanged so bound
 * views can refresh. Each setter stores a new value and raises PropertyChanged only when the value
 * differs, and the TrackDirty handler relies on those events to flag edits. The IEditableObject
 * methods keep a snapshot copy built with UpdateFrom. BeginEdit creates that snapshot and hooks
 * TrackDirty, CancelEdit copies the snapshot back, and EndEdit drops it and takes a new one.
 * Computed members such as InMaintenanceWindow and ShouldRunCleanup combine the stored schedule
 * with the local clock and the intervals set in the static constructor.
 */
using System;
using Alrora.Core;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Alrora.Share.Statistics;
using System.Collections.Specialized;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// IsReference = true makes the DataContract serializer keep object identity, so a Repository
    /// reached twice in one graph is written once and referenced after that. Only [DataMember]
    /// members are serialized. UI state such as IsDirty, IsSelected and the snapshot is not
    /// serialized, while IsDeleted is.
    /// </summary>
    [Serializable, DataContract(IsReference = true)]
    public class Repository : INotifyPropertyChanged, IEditableObject, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first. A subscriber that detaches between the null
            // check and the call therefore cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties mapped to DB columns.

        [DataMember]
        public System.Guid RepositoryKey
        {
            get
            {
                return _repositoryKey;
            }
            set
            {
                // Assigning the current value raises nothing. Every setter in this class follows
                // this compare-then-notify pattern, so TrackDirty only sees real changes.
                if (value != _repositoryKey)
                {
                    _repositoryKey = value;
                    OnPropertyChanged("RepositoryKey");
                }
            }
        }
        private Guid _repositoryKey;

        [DataMember]
        public string RepositoryTypeCode
        {
            get
            {
                return _repositoryTypeCode;
            }
            set
            {
                // For strings, != compares by value, so assigning an equal but separate string
                // raises no event.
                if (value != _repositoryTypeCode)
                {
                    _repositoryTypeCode = value;
                    OnPropertyChanged("RepositoryTypeCode");
                }
            }
        }
        private string _repositoryTypeCode;

        [DataMember]
        public string DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                if (value != _dataSource)
                {
                    _dataSource = value;
                    OnPropertyChanged("DataSource");
                }
            }
        }
        private string _dataSource;

        [DataMember]
        public string Catalog
        {
            get
            {
                return _catalog;
            }
            set
            {
                if (value != _catalog)
                {
                    _catalog = value;
                    OnPropertyChanged("Catalog");
                }
            }
        }
        private string _catalog;


        [DataMember]
        public Byte[] UserSettings
        {
            get
            {
                return _userSettings;
            }
            set
            {
                // For byte arrays, != compares references. A new array with the same bytes still
                // counts as a change and raises UserSettings. UpdateFrom compares the contents
                // itself before assigning.
                if (value != _userSettings)
                {
                    _userSettings = value;
                    OnPropertyChanged("UserSettings");
                }
            }
        }
        private byte[] _userSettings;

        [DataMember]
        public bool IsBackupEnabled
        {
            get
            {
                return _isBackupEnabled;
            }
            set
            {
                if (value != _isBackupEnabled)
                {
                    _isBackupEnabled = value;
                    OnPropertyChanged("IsBackupEnabled");
                }
            }
        }
        private bool _isBackupEnabled;

        [DataMember]
        public bool IsIndexMaintenanceEnabled
        {
            get
            {
                return _isIndexMaintenanceEnabled;
            }
            set
            {
                if (value != _isIndexMaintenanceEnabled)
                {
                    _isIndexMaintenanceEnabled = value;
                    OnPropertyChanged("IsIndexMaintenanceEnabled");
                }
            }
        }

        private bool _isIndexMaintenanceEnabled;

        [DataMember]
        public bool IsIntegrityCheckEnabled
        {
            get
            {
                return _isIntegrityCheckEnabled;
            }
            set
            {
                if (value != _isIntegrityCheckEnabled)
                {
                    _isIntegrityCheckEnabled = value;
                    OnPropertyChanged("IsIntegrityCheckEnabled");
                }
            }
        }
        private bool _isIntegrityCheckEnabled;

        [DataMember]
        public bool IsNightlyCleanupScriptEnabled
        {
            get
            {
                return _isNightlyCleanupScriptEnabled;
            }
            set
            {
                if (value != _isNightlyCleanupScriptEnabled)
                {
                    _isNightlyCleanupScriptEnabled = value;
                    OnPropertyChanged("IsNightlyCleanupScriptEnabled");
                }
            }
        }
        private bool _isNightlyCleanupScriptEnabled;


        [DataMember]
        public TimeSpan MaintenanceTime
        {
            get
            {
                return _maintenanceTime;
            }
            set
            {
                if (value != _maintenanceTime)
                {
                    _maintenanceTime = value;
                    OnPropertyChanged("MaintenanceTime");
                }
            }
        }
        private TimeSpan _maintenanceTime;


        [DataMember]
        public int FullBackupDayOfWeek
        {
            get
            {
                return _fullBackupDayOfWeek;
            }
            set
            {
                // The stored number is compared with (int)DateTime.Now.DayOfWeek in
                // IsFullMaintenanceDay, so 0 means Sunday and 6 means Saturday.
                if (value != _fullBackupDayOfWeek)
                {
                    _fullBackupDayOfWeek = value;
                    OnPropertyChanged("FullBackupDayOfWeek");
                }
            }
        }
        private int _fullBackupDayOfWeek;


        [DataMember]
        public string BackupPath
        {
            get
            {
                return _backupPath;
            }
            set
            {
                if (value != _backupPath)
                {
                    _backupPath = value;
                    OnPropertyChanged("BackupPath");
                }
            }
        }
        private string _backupPath;


        [DataMember]
        public string RecoveryModel
        {
            get
            {
                return _recoveryModel;
            }
            set
            {
                if (value != _recoveryModel)
                {
                    _recoveryModel = value;
                    OnPropertyChanged("RecoveryModel");
                }
            }
        }
        private string _recoveryModel;


        [DataMember]
        public DateTime? LastMaintenanceDateTimeUTC
        {
            get
            {
                return _lastMaintenanceDateTimeUTC;
            }
            set
            {
                if (value != _lastMaintenanceDateTimeUTC)
                {
                    _lastMaintenanceDateTimeUTC = value;
                    OnPropertyChanged("LastMaintenanceDateTimeUTC");
                }
            }
        }
        private Nullable<DateTime> _lastMaintenanceDateTimeUTC;

        [DataMember]
        public DateTime? LastLogBackupDateTime
        {
            get
            {
                return _lastLogBackupDateTime;
            }
            set
            {
                if (value != _lastLogBackupDateTime)
                {
                    _lastLogBackupDateTime = value;
                    OnPropertyChanged("LastLogBackupDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastLogBackupDateTime;

        [DataMember]
        public DateTime? LastDifferentialBackupDateTime
        {
            get
            {
                return _lastDifferentialBackupDateTime;
            }
            set
            {
                if (value != _lastDifferentialBackupDateTime)
                {
                    _lastDifferentialBackupDateTime = value;
                    OnPropertyChanged("LastDifferentialBackupDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastDifferentialBackupDateTime;

        [DataMember]
        public DateTime? LastFullBackupDateTime
        {
            get
            {
                return _lastFullBackupDateTime;
            }
            set
            {
                if (value != _lastFullBackupDateTime)
                {
                    _lastFullBackupDateTime = value;
                    OnPropertyChanged("LastFullBackupDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastFullBackupDateTime;

        [DataMember]
        public DateTime? LastIndexMaintenanceDateTime
        {
            get
            {
                return _lastIndexMaintenanceDateTime;
            }
            set
            {
                if (value != _lastIndexMaintenanceDateTime)
                {
                    _lastIndexMaintenanceDateTime = value;
                    OnPropertyChanged("LastIndexMaintenanceDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastIndexMaintenanceDateTime;

        [DataMember]
        public DateTime? LastIntegrityCheckDateTime
        {
            get
            {
                return _lastIntegrityCheckDateTime;
            }
            set
            {
                if (value != _lastIntegrityCheckDateTime)
                {
                    _lastIntegrityCheckDateTime = value;
                    OnPropertyChanged("LastIntegrityCheckDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastIntegrityCheckDateTime;

        [DataMember]
        public DateTime? LastNightlyCleanupDateTime
        {
            get
            {
                return _lastNightlyCleanupDateTime;
            }
            set
            {
                if (value != _lastNightlyCleanupDateTime)
                {
                    _lastNightlyCleanupDateTime = value;
                    OnPropertyChanged("LastNightlyCleanupDateTime");
                }
            }
        }
        private Nullable<DateTime> _lastNightlyCleanupDateTime;

        [DataMember]
        public Guid? NoteKey
        {
            get
            {
                return _noteKey;
            }
            set
            {
                if (value != _noteKey)
                {
                    _noteKey = value;
                    OnPropertyChanged("NoteKey");
                }
            }
        }
        private Nullable<Guid> _noteKey;

        [DataMember]
        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }
            set
            {
                if (value != _isDisabled)
                {
                    _isDisabled = value;
                    OnPropertyChanged("IsDisabled");
                }
            }
        }
        private bool _isDisabled;

        [DataMember]
        public Byte[] Rowversion
        {
            get
            {
                return _rowversion;
            }
            set
            {
                // Like UserSettings, this is a reference comparison, so any new array instance
                // raises Rowversion even when its bytes are identical.
                if (value != _rowversion)
                {
                    _rowversion = value;
                    OnPropertyChanged("Rowversion");
                }
            }
        }
        private byte[] _rowversion;

        [DataMember]
        public System.DateTime CreatedDateTime
        {
            get
            {
                return _createdDateTime;
            }
            set
            {
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        private System.DateTime _createdDateTime;

        [DataMember]
        public System.DateTime ModifiedDateTime
        {
            get
            {
                return _modifiedDateTime;
            }
            set
            {
                if (value != _modifiedDateTime)
                {
                    _modifiedDateTime = value;
                    OnPropertyChanged("ModifiedDateTime");
                }
            }
        }
        private System.DateTime _modifiedDateTime;



        #endregion

        #region Properties mapped to separate tables
        [DataMember]
        public virtual ObservableCollection<ChannelGroup> ChannelGroups
        {
            get { return _channelGroups; }
            // Replacing the whole collection raises ChannelGroups. A handler added earlier by
            // HookChannelGroups stays attached to the old collection, so the new one raises
            // nothing on item changes until it is hooked again.
            set
            {
                if (value != _channelGroups)
                {
                    _channelGroups = value;
                    OnPropertyChanged("ChannelGroups");
                }
            }
        }
        private ObservableCollection<ChannelGroup> _channelGroups = new ObservableCollection<ChannelGroup>();

        [DataMember]
        public virtual Note Note
        {
            get { return _note; }
            set
            {
                if (value != _note)
                {
                    _note = value;
                    OnPropertyChanged("Note");
                }
            }
        }
        private Note _note;

        #endregion

        #region Properties - Not mapped

        /// <summary>
        /// IsDefaultRepository and IsAllRepository compare RepositoryKey against these two fixed
        /// keys.
        /// </summary>
        public static readonly Guid DefaultQueueKey = new Guid("{4119C5FA-0067-DE11-9334-00E08175E43A}");
        public static readonly Guid AllQueueKey = new Guid("{07FE7CDD-E382-4EC9-8A70-2D61F34E9A4C}");
        public static readonly Guid AlroraConfigurationDatabaseKey = Guid.Empty;

        public bool IsDefaultRepository { get { return RepositoryKey == DefaultQueueKey; } }
        /// <summary>
        /// True for both the Queue and CNXN types. IsConfigurationDatabase below is true only for
        /// CNXN.
        /// </summary>
        public bool IsAlroraDatabase { get { return RepositoryType == RepositoryType.Queue || RepositoryType == RepositoryType.CNXN; } }
        public bool IsConfigurationDatabase { get { return RepositoryType == RepositoryType.CNXN; } }
        public bool IsAllRepository { get { return RepositoryKey == AllQueueKey; } }

        /// <summary>
        /// This caches the parsed form of RepositoryTypeCode. While it holds NotSet, each read of
        /// RepositoryType tries to parse the code again.
        /// </summary>
        RepositoryType _mRepositoryType;
        public RepositoryType RepositoryType
        {
            get
            {
                // TryParse returns false for a null or unrecognised code. Once a value other than
                // NotSet is cached, later direct assignments to RepositoryTypeCode are not
                // re-parsed here. Only the setter below keeps the cache and the code in step.
                if (_mRepositoryType == RepositoryType.NotSet)
                    Enum.TryParse<RepositoryType>(RepositoryTypeCode, out _mRepositoryType);
                return _mRepositoryType;
            }
            set
            {
                _mRepositoryType = value;
                // The assignment goes through the RepositoryTypeCode property, so it raises that
                // change event. NotSet is stored as a null code rather than the text "NotSet".
                RepositoryTypeCode = value == RepositoryType.NotSet ? null : value.ToString();
            }
        }

        public bool HasChannels
        {
            // Returns true only when some group has some child with at least one channel. An empty
            // collection, or groups whose children are all empty, gives false.
            get { return ChannelGroups.Any(a => a.Children.Any(b => b.Channels.Any())); }
        }

        #region Physical File Information

        [DataMember]
        public string DataFilePath { get; set; }

        [DataMember]
        public string LogFilePath { get; set; }

        [DataMember]
        public string IndexFilePath { get; set; }

        #endregion

        #region Maintenance Fields

        public bool IsMaintenanceEnabled
        {
            get
            {
                // Only backup, index maintenance and integrity check count here. A disabled
                // repository reports false whatever its flags are, and the nightly cleanup flag
                // alone does not enable maintenance.
                return
                    !IsDisabled &&
                    (IsBackupEnabled || IsIndexMaintenanceEnabled || IsIntegrityCheckEnabled);
            }
        }

        /// <summary>
        /// Indicates if the current time is within the maintenance window
        /// </summary>
        public bool InMaintenanceWindow
        {
            get
            {
                // The window is measured on today's clock time only. For example, with
                // MaintenanceTime 02:00 and the 3-hour MaintenanceWindowLength, 02:00 gives 0
                // minutes (inside), 04:59 gives 179 minutes (inside), 05:00 equals the length
                // (outside), and 01:59 gives a negative span (outside).
                TimeSpan sinceMaintenanceStart = DateTime.Now.TimeOfDay - this.MaintenanceTime;
                return sinceMaintenanceStart.TotalMinutes >= 0
                    && sinceMaintenanceStart < MaintenanceWindowLength;
            }
        }

        public bool IsFullMaintenanceDay
        {
            get
            {
                // True when today's weekday number equals FullBackupDayOfWeek. A value outside 0–6
                // never matches.
                return FullBackupDayOfWeek == (int)DateTime.Now.DayOfWeek;
            }
        }

        public bool ShouldRunCleanup
        {
            get
            {
                // Cleanup is due inside the maintenance window when it has never run, or when more
                // than half of CleanupOldBackupsInHours has passed since it last ran. With the
                // default 24 hours, the limit is (24 / 2) × 60 = 720 minutes. A cleanup at 02:00
                // yesterday therefore makes today's 02:10 check due again, about 1450 minutes
                // later.
                if (InMaintenanceWindow
                && (!LastNightlyCleanupDateTime.HasValue
                    || (DateTime.Now - LastNightlyCleanupDateTime.Value).TotalMinutes > (CleanupOldBackupsInHours / 2.0f) * 60))
                {
                    return true;
                }
                return false;
            }
        }

        public string DiagnosticText
        {
            get
            {
                // Null dates format as empty text, so a step that never ran shows a blank after
                // its label.
                return string.Format(
              "Recovery Model    : {0}\r\n" +
              "Last Full Backup  : {1}\r\n" +
              "Last Diff. Backup : {2}\r\n" +
              "Last Maintenance  : {3}\r\n" +
              "Last Int. Check   : {4}\r\n" +
              "Last Log Backup   : {5}\r\n" +
              "Last Cleanup      : {6}\r\n",
                RecoveryModel, LastFullBackupDateTime, LastDifferentialBackupDateTime, LastIndexMaintenanceDateTime,
                LastIntegrityCheckDateTime, LastLogBackupDateTime, LastNightlyCleanupDateTime);
            }
        }

        /// <summary>
        /// These values are only assigned in the static constructor, because the setters are
        /// private. They are shared by every instance.
        /// </summary>
        public static int CleanupOldBackupsInHours { get; private set; }

        public static TimeSpan MaxTimeBetweenLogBackups { get; private set; }

        public static TimeSpan MaxTimeBetweenDifferentialBackups { get; private set; }

        public static TimeSpan MaxTimeBetweenFullBackups { get; private set; }

        public static TimeSpan MaintenanceWindowLength { get; private set; }

        static Repository()
        {
            // Default intervals are 15 minutes between log backups, 1 day between differential
            // backups, 7 days between full backups, a 3-hour maintenance window and a 24-hour
            // cleanup figure. ShouldRunCleanup halves that cleanup figure.
            MaxTimeBetweenLogBackups = new TimeSpan(0, 15, 0);
            MaxTimeBetweenDifferentialBackups = new TimeSpan(1, 0, 0, 0);
            MaxTimeBetweenFullBackups = new TimeSpan(7, 0, 0, 0);

            MaintenanceWindowLength = new TimeSpan(3, 0, 0);
            CleanupOldBackupsInHours = 24;
        }
        #endregion
        #endregion

        #region Properties - UI bound data

        public int DefaultMessageRetentionInDays
        {
            get { return m_DefaultMessageRetentionInDays; }
            set
            {
                if (m_DefaultMessageRetentionInDays != value)
                {
                    m_DefaultMessageRetentionInDays = value;
                    OnPropertyChanged("DefaultMessageRetentionInDays");
                }
            }
        }
        private int m_DefaultMessageRetentionInDays;

        public String Version { get; set; }

        /// <summary>
        /// Fills the display-only text fields from a RepositoryInfo result. Size, UsedSize,
        /// Edition, RecoveryModel and MessageCount raise their own change events through their
        /// setters. Files and Stamp are announced explicitly at the end.
        /// </summary>
        public void SetRepositoryInfo(RepositoryInfo qdi)
        {
            // Sizes are summed across all database files. Totals under 500 MB show in MB, and
            // larger totals are divided by 1000 (not 1024) and shown with one decimal. For
            // example, 499 gives "Total 499 MB" and 1536 gives "Total 1.5 GB", with the decimal
            // separator following the current culture.
            int nTotalSize = qdi.DatabaseFiles.Sum(a => a.SizeInMB);
            Size = nTotalSize < 500
                ? String.Format("Total {0} MB", nTotalSize)
                : String.Format("Total {0} GB", (nTotalSize / 1000.0).ToString("0.0"));

            int nTotalUsedSize = qdi.DatabaseFiles.Sum(a => a.UsedSizeInMB);
            UsedSize = nTotalUsedSize < 500
                 ? String.Format("Total {0} MB", nTotalUsedSize)
                 : String.Format("Total {0} GB", (nTotalUsedSize / 1000.0).ToString("0.0"));

            RecoveryModel = qdi.Recovery;
            // Edition is shown as the edition followed by the product version, separated by one
            // space.
            Edition = String.Format("{0} {1}", qdi.Edition, qdi.ProductVersion);

            MessageCount = qdi.MessageCount;

            // Files is rebuilt from empty on each call, with one "logical : physical (size MB)"
            // line per file. The private setter raises nothing, so the notification is raised by
            // hand just below.
            Files = string.Empty;
            qdi.DatabaseFiles.ForEach(a => Files += String.Format("{0} : {1} ({2} MB)\r\n", a.LogicalName, a.PhysicalName, a.SizeInMB));
            OnPropertyChanged("Files");
            // Stamp returns the current time on every read, so raising its name makes bindings
            // re-read and display when the info was refreshed.
            OnPropertyChanged("Stamp");
        }

        public string Files { get; private set; }

        public DateTime Stamp { get { return DateTime.Now; } }

        public string Size
        {
            get { return m_Size; }
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                    OnPropertyChanged("Size");
                }
            }
        }
        private string m_Size = "n/a";

        public string UsedSize
        {
            get { return m_UsedSize; }
            set
            {
                if (m_UsedSize != value)
                {
                    m_UsedSize = value;
                    OnPropertyChanged("UsedSize");
                }
            }
        }
        private string m_UsedSize = "n/a";

        public string Edition
        {
            get { return m_Edition; }
            set
            {
                if (m_Edition != value)
                {
                    m_Edition = value;
                    OnPropertyChanged("Edition");
                }
            }
        }
        private string m_Edition = "n/a";

        public bool IsLocalDb
        {
            // A data source beginning with a dot, such as ".\\INSTANCE", counts as local. A null
            // DataSource gives false instead of throwing.
            get { return (DataSource != null) && (DataSource.StartsWith(".", StringComparison.OrdinalIgnoreCase)); }
        }

        public long? MessageCount
        {
            // A null count reads as 0, so bindings never see null from this getter.
            get { return m_MessageCount.GetValueOrDefault(); }
            set
            {
                // Both the number and HasValue are compared. A change from null to 0 still raises
                // MessageCount, even though the getter returns 0 before and after.
                if (m_MessageCount.GetValueOrDefault() != value.GetValueOrDefault() || m_MessageCount.HasValue != value.HasValue)
                {
                    m_MessageCount = value;
                    OnPropertyChanged("MessageCount");
                }
            }
        }
        private long? m_MessageCount;

        public bool IsStalled
        {
            get
            {
                return this.m_IsStalled;
            }
            set
            {
                if (m_IsStalled != value)
                {
                    m_IsStalled = value;
                    OnPropertyChanged("IsStalled");
                }
            }
        }
        private bool m_IsStalled = false;

        public string LastError
        {
            // A stored null reads back as an empty string. The setter still compares against the
            // raw field, so assigning "" over null raises LastError.
            get { return m_LastError ?? string.Empty; }
            set
            {
                if (m_LastError != value)
                {
                    m_LastError = value;
                    OnPropertyChanged("LastError");
                }
            }
        }
        private string m_LastError;

        public void HookChannelGroups()
        {
            // Each call adds another anonymous handler that cannot be removed later. Two calls
            // make every collection change raise ChannelGroups twice. Only the collection held at
            // call time is hooked.
            ChannelGroups.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged("ChannelGroups");
            };
        }

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        private bool m_IsSelected = false;

        /// <summary>The application servers of the connection this repository belongs to.</summary>
        public SafeObservable<ApplicationServer> ApplicationServers
        {
            get { return m_ApplicationServers; }
            set
            {
                // Only the instance identity matters. Assigning a different collection with the
                // same contents still raises ApplicationServers.
                if (!ReferenceEquals(m_ApplicationServers, value))
                {
                    m_ApplicationServers = value;
                    OnPropertyChanged("ApplicationServers");
                }
            }
        }
        private SafeObservable<ApplicationServer> m_ApplicationServers;

        /// <summary>
        /// Indicates that backup is executing.
        /// </summary>
        public bool IsBackupRunning
        {
            get { return m_IsBackupRunning; }
            set
            {
                if (m_IsBackupRunning != value)
                {
                    m_IsBackupRunning = value;
                    OnPropertyChanged("IsBackupRunning");
                }
            }
        }
        private bool m_IsBackupRunning = false;

        public string DatabaseConnectionTestResult
        {
            get { return m_DatabaseConnectionTestResult; }
            set
            {
                if (m_DatabaseConnectionTestResult != value)
                {
                    m_DatabaseConnectionTestResult = value;
                    OnPropertyChanged("DatabaseConnectionTestResult");
                }
            }
        }
        private string m_DatabaseConnectionTestResult;

        public bool IsChecked
        {
            get
            {
                return m_IsChecked;
            }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
        private bool m_IsChecked = false;

        public string DataSourceMachineName
        {
            get
            {
                // Takes the text before the first backslash. For example, "SERVER\\INSTANCE" gives
                // "SERVER", and a name with no backslash is returned whole. DataSource must not be
                // null here.
                int n = DataSource.IndexOf('\\');
                return (n >= 0) ? DataSource.Substring(0, n) : DataSource;
            }
        }

        public bool IsConnectionTestRunning
        {
            get { return m_IsConnectionTestRunning; }
            set
            {
                if (m_IsConnectionTestRunning != value)
                {
                    m_IsConnectionTestRunning = value;
                    OnPropertyChanged("IsConnectionTestRunning");
                }
            }
        }
        private bool m_IsConnectionTestRunning = false;

        public Repository Original
        {
            // This is the snapshot taken by BeginEdit, or null when no edit is in progress. It
            // holds only the fields that UpdateFrom copies.
            get { return m_OriginalQs; }
        }
        private Repository m_OriginalQs = null;

        /// <summary>
        /// This flag ensures TrackDirty is attached to PropertyChanged once, however many times
        /// BeginEdit runs.
        /// </summary>
        private bool m_IsPropChangedHooked;

        public bool HasSnapshot
        {
            get { return m_OriginalQs != null; }
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Set to true by TrackDirty when an editable field changes after BeginEdit. It is cleared
        /// by CancelEdit and EndEdit.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }
        private bool m_IsDirty;

        [DataMember]
        public bool IsDeleted
        {
            get { return m_IsDeleted; }
            set
            {
                if (m_IsDeleted != value)
                {
                    m_IsDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }
        private bool m_IsDeleted;

        public string CatalogFriendlyName
        {
            // Removes every occurrence of the literal "CATALOG_PREFIX". Catalog must not be null,
            // and ToString depends on this too.
            get { return Catalog.Replace("CATALOG_PREFIX", ""); }
        }

        public override string ToString()
        {
            // Produces "DataSource - friendly catalog name". A null DataSource shows as empty
            // text.
            return string.Format("{0} - {1}", DataSource, CatalogFriendlyName);
        }

        #endregion

        #region Operations - UI Bound Data

        /// <summary>
        /// Copies the read-only fields first and then the editable maintenance settings. BeginEdit
        /// and CancelEdit use this same method, so a field not copied here is neither saved in the
        /// snapshot nor restored on cancel. Each assignment goes through a setter and may raise
        /// PropertyChanged, and therefore TrackDirty.
        /// </summary>
        public void UpdateFrom(Repository repository)
        {
            UpdateFromReadOnly(repository);

            IsDisabled = repository.IsDisabled;
            BackupPath = repository.BackupPath;
            FullBackupDayOfWeek = repository.FullBackupDayOfWeek;
            IsIndexMaintenanceEnabled = repository.IsIndexMaintenanceEnabled;
            IsIntegrityCheckEnabled = repository.IsIntegrityCheckEnabled;
            IsNightlyCleanupScriptEnabled = repository.IsNightlyCleanupScriptEnabled;
            MaintenanceTime = repository.MaintenanceTime;

            // When either array is null, the plain assignment applies, with its reference check.
            // Otherwise the bytes are compared, so a source array with identical contents leaves
            // the current array and raises nothing.
            if (repository.UserSettings == null || this.UserSettings == null)
                this.UserSettings = repository.UserSettings;
            else if (!this.UserSettings.SequenceEqual(repository.UserSettings))
            {
                this.UserSettings = repository.UserSettings;
                // This extra notification is raised only when the bytes really differ. Views bound
                // to the name PreviewMessageData are told to re-read it.
                OnPropertyChanged("PreviewMessageData");
            }
        }

        //Not editable from application UI
        public void UpdateFromReadOnly(Repository repository)
        {
            // Copies the connection, type, timestamps, file paths and last-run times. The key,
            // rowversion, note and channel groups are not copied.
            DataSource = repository.DataSource;
            Catalog = repository.Catalog;

            RepositoryTypeCode = repository.RepositoryTypeCode;

            ModifiedDateTime = repository.ModifiedDateTime;
            CreatedDateTime = repository.CreatedDateTime;

            DataFilePath = repository.DataFilePath;
            IndexFilePath = repository.IndexFilePath;
            LogFilePath = repository.LogFilePath;

            // An empty or null recovery model from the source keeps the current value instead of
            // clearing it.
            if (!string.IsNullOrEmpty(repository.RecoveryModel))
                RecoveryModel = repository.RecoveryModel;

            LastMaintenanceDateTimeUTC = repository.LastMaintenanceDateTimeUTC;
            LastLogBackupDateTime = repository.LastLogBackupDateTime;
            LastDifferentialBackupDateTime = repository.LastDifferentialBackupDateTime;
            LastFullBackupDateTime = repository.LastFullBackupDateTime;
            LastIndexMaintenanceDateTime = repository.LastIndexMaintenanceDateTime;
            LastIntegrityCheckDateTime = repository.LastIntegrityCheckDateTime;
            LastNightlyCleanupDateTime = repository.LastNightlyCleanupDateTime;

            // IsBackupEnabled is copied here, in the read-only step, even though TrackDirty lists
            // it among the edit-tracked fields.
            IsBackupEnabled = repository.IsBackupEnabled;
        }


        #region IEditableObject members
        public void BeginEdit()
        {
            // A snapshot is taken only when none exists, so repeated BeginEdit calls keep the
            // first baseline until CancelEdit or EndEdit clears it.
            if (m_OriginalQs == null)
            {
                m_OriginalQs = new Repository();
                // The snapshot is a fresh Repository with no PropertyChanged handlers. Filling it
                // raises events only on the copy, not on this object.
                m_OriginalQs.UpdateFrom(this);
            }

            if (!m_IsPropChangedHooked)
                this.PropertyChanged += new PropertyChangedEventHandler(TrackDirty);

            m_IsPropChangedHooked = true;
        }

        public void CancelEdit()
        {
            // Restoring through UpdateFrom raises PropertyChanged for every differing field, which
            // makes TrackDirty set IsDirty. That is why IsDirty is cleared only after the restore.
            if (m_OriginalQs != null)
            {
                UpdateFrom(m_OriginalQs);
            }
            IsDirty = false;
            m_OriginalQs = null;
            // The snapshot is cleared first so that BeginEdit takes a new baseline from the
            // restored values. The object stays in edit mode.
            BeginEdit();
        }

        public void EndEdit()
        {
            // Dropping the snapshot and calling BeginEdit makes the current values the new
            // baseline. Later cancels return to this state, not to the one before the edit.
            m_OriginalQs = null;
            this.IsDirty = false;
            BeginEdit();
        }
        #endregion
        #region IDataErrorInfo members
        public string Error
        {
            // Returning null reports no object-level error. Validation is only per property,
            // through the indexer below.
            get { return null; }
        }

        public bool EmergencyFreeSpace { get; set; }

        public string this[string columnName]
        {
            get
            {
                // Only DefaultMessageRetentionInDays is validated. For example, 0 or 10000 returns
                // the range message, while 1 through 9999 returns null. Any other column name also
                // returns null.
                if (columnName == "DefaultMessageRetentionInDays")
                    if (DefaultMessageRetentionInDays < 1 || DefaultMessageRetentionInDays > 9999)
                        return "Retention range is 1 - 9999 days.";
                return null;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// This runs only after BeginEdit has attached it. It turns changes to the listed editable
        /// fields into IsDirty and forwards notifications for names derived from other properties.
        /// </summary>
        private void TrackDirty(object sender, PropertyChangedEventArgs e)
        {
            // Only these settings mark the object dirty. Changes to connection fields, last-run
            // dates, UserSettings or UI state are ignored here.
            if (e.PropertyName == "DefaultMessageRetentionInDays" || e.PropertyName == "IsDisabled" || e.PropertyName == "MaintenanceTime" ||
    e.PropertyName == "FullBackupDayOfWeek" || e.PropertyName == "BackupPath" || e.PropertyName == "IsBackupEnabled" || e.PropertyName == "IsIndexMaintenanceEnabled" ||
    e.PropertyName == "IsIntegrityCheckEnabled" || e.PropertyName == "IsNightlyCleanupScriptEnabled")
            {
                IsDirty = true;
            }

            // Raising the derived names here lets bindings on them refresh when their source
            // changes, but only while TrackDirty is hooked.
            if (e.PropertyName == "ModifiedDateTime")
                OnPropertyChanged("ModifiedDateTimeFriendlyName");

            if (e.PropertyName == "Catalog")
                OnPropertyChanged("CatalogFriendlyName");

        }
    }
}
