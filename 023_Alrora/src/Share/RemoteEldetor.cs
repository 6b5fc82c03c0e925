using NLog;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using Alrora.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.ServiceModel.Security;

namespace Alrora.Share
{
    // Data class used to hold simple information on a connected client
    [DataContract]
    public class RemoteEldetor : NotifyBase
    {
        [DataMember(Order = 1)]
        public Guid InstanceKey { get { return _instanceKey; } set { if (_instanceKey != value) { _instanceKey = value; base.RaisePropertyChanged("InstanceKey"); } } }
        [DataMember(Order = 2)]
        public string Endpoint { get { return _endpoint; } set { if (_endpoint != value) { _endpoint = value; base.RaisePropertyChanged("Endpoint"); } } }
        [DataMember(Order = 3)]
        public string MachineName { get { return _machineName; } set { if (_machineName != value) { _machineName = value; base.RaisePropertyChanged("MachineName"); } } }
        [DataMember(Order = 4)]
        public string ClientName { get { return _clientName; } set { if (_clientName != value) { _clientName = value; base.RaisePropertyChanged("ClientName"); } } }
        [DataMember(Order = 5)]
        public string Description { get { return _description; } set { if (_description != value) { _description = value; base.RaisePropertyChanged("Description"); } } }
        [DataMember(Order = 6)]
        public DateTime Heartbeat { get { return _heartbeat; } set { if (_heartbeat != value) { _heartbeat = value; base.RaisePropertyChanged("Heartbeat"); } } }

        public bool IsConnected
        {
            get
            {
                // check time frame of heartbeat
                TimeSpan span = DateTime.UtcNow.Subtract(Heartbeat);
                // A client counts as connected only while its last heartbeat is under 20 seconds
                // old; Heartbeat is compared with UtcNow, so it must be set in UTC or the window
                // shifts by the local offset.
                return span.TotalSeconds < 20;

            }
        }

        [DataMember(Order = 7)]
        public string Thumbprint
        {
            get { return _thumbprint; }
            // Raises IsAuthorized as well, because that value is derived from this thumbprint and
            // has no setter of its own to announce changes.
            set
            {
                if (_thumbprint != value)
                {
                    _thumbprint = value;
                    base.RaisePropertyChanged("Thumbprint");
                    base.RaisePropertyChanged("IsAuthorized");
                }
            }
        }

        [DataMember(Order = 8)]
        public string AuthorizedThumbprint
        {
            get { return _authorizedThumbprint; }
            // Raises IsAuthorized as well, since changing the expected thumbprint can grant or
            // revoke authorization.
            set
            {
                if (_authorizedThumbprint != value)
                {
                    _authorizedThumbprint = value;
                    base.RaisePropertyChanged("AuthorizedThumbprint");
                    base.RaisePropertyChanged("IsAuthorized");
                }
            }
        }

        [DataMember(Order = 9)]
        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                if (_version != value)
                {
                    _version = value;
                    base.RaisePropertyChanged("Version");
                }
            }
        }

        /// <summary>
        /// Created on first read and has no setter, so callers add entries to the returned
        /// collection rather than replacing it.
        /// </summary>
        [DataMember(Order = 10)]
        public ObservableCollection<AuditItem> AuditLog
        {
            get
            {
                if (_auditLog == null)
                {
                    _auditLog = new ObservableCollection<AuditItem>();
                }

                return _auditLog;
            }
        }

        [DataMember(Order = 11)]
        public DateTime LastBackupDateTime
        {
            get
            {
                return _lastBackupDateTime;
            }

            set
            {
                if (_lastBackupDateTime != value)
                {
                    _lastBackupDateTime = value;
                    base.RaisePropertyChanged("LastBackupDateTime");
                }
            }
        }


        public bool IsAuthorized
        {
            get
            {
                // Authorization needs a non-blank expected thumbprint and an exact, case-sensitive
                // match; a null or blank AuthorizedThumbprint always denies, even when Thumbprint
                // is also null.
                return !String.IsNullOrWhiteSpace(AuthorizedThumbprint) && Thumbprint == AuthorizedThumbprint;
            }
        }

        public string DisplayString
        {
            get
            {
                return $"{ClientName} ({InstanceKey})";
            }
        }

        /// <summary>
        /// Not a data member, so it is never serialized and stays null on a copy received from the
        /// wire.
        /// </summary>
        public OperationContext OperationContext { get { return _operationContext; } set { _operationContext = value; } }

        private Guid _instanceKey;
        private string _endpoint;
        private string _machineName;
        private string _clientName;
        private string _description;
        private DateTime _heartbeat;
        private string _thumbprint;
        private string _authorizedThumbprint;
        private string _version;
        private ObservableCollection<AuditItem> _auditLog;
        private DateTime _lastBackupDateTime;
        private StatisticsManager _statisticsManager;
#if WITH_CLIENT_VIEWMODELS
        private ObservableCollection<GroupVm> _groups;
        private Dictionary<Guid, GroupVm> _groupsByKey;
        private Dictionary<Guid, TabVm> _tabsByKey;
        private Dictionary<Guid, ChannelVm> _channelsByKey;
#endif
        private ObservableCollection<ApplicationServerStatus> _applicationServerStatuses;
        private ObservableCollection<RepositoryStatus> _repositoryStatuses;
        private OperationContext _operationContext;
        private long _statisticsVersion;

        /// <summary>
        /// Copies identity, heartbeat and thumbprint fields from another record through the
        /// setters, so only changed values raise notifications; the audit log, backup time,
        /// statistics and operation context are left as they are.
        /// </summary>
        public void UpdateFrom(RemoteEldetor rc)
        {
            InstanceKey = rc.InstanceKey;
            ClientName = rc.ClientName;
            Description = rc.Description;
            Endpoint = rc.Endpoint;
            Heartbeat = rc.Heartbeat;
            MachineName = rc.MachineName;
            Thumbprint = rc.Thumbprint;
            AuthorizedThumbprint = rc.AuthorizedThumbprint;
            this.Version = rc.Version;
        }

        public StatisticsManager StatisticsManager
        {
            get
            {
                if (_statisticsManager == null)
                {
                    _statisticsManager = new StatisticsManager();
                }
                return _statisticsManager;
            }
        }

        /// <summary>
        /// The bytes must be a protobuf OperationalStatus; the received version is stored
        /// afterwards so that StatisticsVersion follows the latest update even if it is lower than
        /// before.
        /// </summary>
        public void UpdateStatistics(byte[] opStatusBytes)
        {
            var s = Serialization.ProtoDeserialize<OperationalStatus>(opStatusBytes);
            StatisticsManager.Update(s.ApplicationServerStatuses);
            StatisticsManager.Update(s.ChannelGroupStates);
            StatisticsManager.Update(s.ChannelStatistics);
            StatisticsManager.Update(s.DeviceStates);
            // Queue server statuses are passed one at a time, unlike the other lists, which are
            // handed over whole.
            s.QueueServerStatuses.ForEach(x => StatisticsManager.Update(x));
            StatisticsManager.Update(s.DeviceStatistics);
            StatisticsVersion = s.Version;
            System.Console.WriteLine("Updated statistics version {0} for client {1}", s.Version, InstanceKey);
        }

        public long StatisticsVersion { get { return _statisticsVersion; } set { _statisticsVersion = value; } }

        /// <summary>
        /// Same statistics as GetStatistics, encoded as protobuf for binary callers.
        /// </summary>
        public byte[] GetStatisticsBytes(long version, out long newVersion)
        {
            var os = GetStatistics(version, out newVersion);
            return Serialization.ProtoSerialize(os);
        }

        /// <summary>
        /// Same statistics as GetStatistics, encoded as JSON for text callers.
        /// </summary>
        public string GetStatisticsJson(long version, out long newVersion)
        {
            var os = GetStatistics(version, out newVersion);
            return Serialization.Serialize(os, true);
        }

        /// <summary>
        /// Returns what the statistics manager reports for the caller's known version, and hands
        /// back the version it carries so the caller can send it on the next request.
        /// </summary>
        public OperationalStatus GetStatistics(long version, out long newVersion)
        {
            var os = StatisticsManager.GetOperationalStatus(version);
            newVersion = os.Version;
            return os;
        }

#if WITH_CLIENT_VIEWMODELS
        public ObservableCollection<GroupVm> Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new ObservableCollection<GroupVm>();
                    _groups.CollectionChanged += _groups_CollectionChanged;
                }

                return _groups;
            }
        }

        /// <summary>
        /// Keeps GroupsByKey in step with Groups, keyed by ChannelGroupKey; the first group added
        /// for a key wins and later duplicates are not indexed. Reset and Replace are not handled,
        /// so clearing Groups leaves the index populated.
        /// </summary>
        private void _groups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (GroupVm gvm in e.NewItems.Cast<GroupVm>())
                    {
                        if (GroupsByKey.ContainsKey(gvm.ChannelGroupState.ChannelGroupKey))
                        {
                            continue;
                        }

                        GroupsByKey.Add(gvm.ChannelGroupState.ChannelGroupKey, gvm);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (GroupVm gvm in e.OldItems.Cast<GroupVm>())
                    {
                        // A removed group drops its key even if a different group with the same
                        // key is what the index holds.
                        if (GroupsByKey.ContainsKey(gvm.ChannelGroupState.ChannelGroupKey))
                        {
                            GroupsByKey.Remove(gvm.ChannelGroupState.ChannelGroupKey);
                        }
                    }
                    break;

            }

        }

        public Dictionary<Guid, GroupVm> GroupsByKey
        {
            get
            {
                if (_groupsByKey == null)
                {
                    _groupsByKey = new Dictionary<Guid, GroupVm>();
                }
                return _groupsByKey;
            }
        }

        public Dictionary<Guid, TabVm> TabsByKey
        {
            get
            {
                if (_tabsByKey == null)
                {
                    _tabsByKey = new Dictionary<Guid, TabVm>();
                }
                return _tabsByKey;
            }
        }

        public Dictionary<Guid, ChannelVm> ChannelsStatisticsByKey
        {
            get
            {
                if (_channelsByKey == null)
                {
                    _channelsByKey = new Dictionary<Guid, ChannelVm>();
                }
                return _channelsByKey;
            }
        }
#endif

        public ObservableCollection<ApplicationServerStatus> ApplicationServerStatuses
        {
            get
            {
                if (_applicationServerStatuses == null)
                {
                    _applicationServerStatuses = new ObservableCollection<ApplicationServerStatus>();
                }

                return _applicationServerStatuses;
            }
        }

        public ObservableCollection<RepositoryStatus> RepositoryStatuses
        {
            get
            {
                if (_repositoryStatuses == null)
                {
                    _repositoryStatuses = new ObservableCollection<RepositoryStatus>();
                }

                return _repositoryStatuses;
            }
        }

        /// <summary>
        /// Shared lock target for callers that touch this record from several threads.
        /// </summary>
        public object LockObject = new object();
    }
}
