using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share.Monitoring;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Screen state of an application server in the client (not data members, so the stored
    /// and transferred form is unchanged).
    /// </summary>
    public partial class ApplicationServer : IEditableObject
    {
        /// <summary>Key of the pseudo server that stands for every application server.</summary>
        public static readonly Guid AllApplicationServerKey = new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

        public bool IsAllApplicationServer
        {
            get { return ApplicationServerKey == AllApplicationServerKey; }
        }

        /// <summary>A server registered on the fly, without a machine of its own yet.</summary>
        public bool IsAutoGenApplicationServer
        {
            get { return string.IsNullOrEmpty(MachineName); }
        }

        private bool m_IsStalled;

        /// <summary>True while the operational status lists the server as not reporting.</summary>
        public bool IsStalled
        {
            get { return m_IsStalled; }
            set
            {
                if (m_IsStalled == value) return;
                m_IsStalled = value;
                OnPropertyChanged("IsStalled");
            }
        }

        private int m_OfflineDurationInSeconds;

        public int OfflineDurationInSeconds
        {
            get { return m_OfflineDurationInSeconds; }
            set
            {
                if (m_OfflineDurationInSeconds == value) return;
                m_OfflineDurationInSeconds = value;
                OnPropertyChanged("OfflineDurationInSeconds");
            }
        }

        private StatisticEntity m_Statistic;

        /// <summary>Message counts of the groups this server runs (aggregated by the client).</summary>
        public StatisticEntity Statistic
        {
            get { return m_Statistic ?? (m_Statistic = new StatisticEntity(string.Format("ApplicationServer {0}", MachineName))); }
        }

        private SystemStatus m_MachineStats;

        /// <summary>The machine figures last reported in MachineStatistics.</summary>
        public SystemStatus MachineStats
        {
            get { return m_MachineStats; }
            private set
            {
                m_MachineStats = value;
                OnPropertyChanged("MachineStats");
            }
        }

        /// <summary>Reads MachineStatistics (the server's SystemStatus as UTF-8 JSON) into MachineStats.</summary>
        public void SetMachineStats()
        {
            if (MachineStatistics == null || MachineStatistics.Length == 0)
                return;
            MachineStats = Serialization.Deserialize<SystemStatus>(Encoding.UTF8.GetString(MachineStatistics));
        }

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected == value) return;
                m_IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private double m_TopOffset;

        /// <summary>Vertical offset of the server's control in the cluster drawing.</summary>
        public double TopOffset
        {
            get { return m_TopOffset; }
            set
            {
                if (m_TopOffset == value) return;
                m_TopOffset = value;
                OnPropertyChanged("TopOffset");
            }
        }

        private double m_IconHeight;

        public double IconHeight
        {
            get { return m_IconHeight; }
            set
            {
                if (m_IconHeight == value) return;
                m_IconHeight = value;
                OnPropertyChanged("IconHeight");
            }
        }

        private SafeObservable<ApplicationServer> m_ApplicationServers;

        /// <summary>The server list this server belongs to.</summary>
        public SafeObservable<ApplicationServer> ApplicationServers
        {
            get { return m_ApplicationServers; }
            set
            {
                if (ReferenceEquals(m_ApplicationServers, value)) return;
                m_ApplicationServers = value;
                OnPropertyChanged("ApplicationServers");
            }
        }

        private SafeObservable<Repository> m_Repositories;
        private ICollectionView m_RepositoriesView;

        /// <summary>The repositories of the connection this server belongs to.</summary>
        public SafeObservable<Repository> Repositories
        {
            get { return m_Repositories; }
            set
            {
                if (ReferenceEquals(m_Repositories, value)) return;
                m_Repositories = value;
                m_RepositoriesView = null;
                OnPropertyChanged("Repositories");
                OnPropertyChanged("RepositoriesView");
            }
        }

        private bool m_ShowAllRepositories;

        /// <summary>
        /// The repositories holding groups of this server (every repository for the All server, or
        /// after ToggleRepoFilter); the configuration database is left out.
        /// </summary>
        public ICollectionView RepositoriesView
        {
            get
            {
                if (m_RepositoriesView == null && m_Repositories != null)
                {
                    var view = new ListCollectionView(m_Repositories);
                    view.SortDescriptions.Add(new SortDescription("Catalog", ListSortDirection.Ascending));
                    view.Filter = f => IsRepositoryShown((Repository)f);
                    m_RepositoriesView = view;
                }
                return m_RepositoriesView;
            }
        }

        private bool IsRepositoryShown(Repository repository)
        {
            if (repository.IsConfigurationDatabase)
                return false;
            return m_ShowAllRepositories || IsAllApplicationServer ||
                   repository.ChannelGroups.Any(g => g.ApplicationServerKey == ApplicationServerKey);
        }

        /// <summary>Switches the view between this server's repositories and all of them.</summary>
        public void ToggleRepoFilter()
        {
            m_ShowAllRepositories = !m_ShowAllRepositories;
            if (RepositoriesView != null)
                RepositoriesView.Refresh();
        }

        /// <summary>The repositories the view shows now.</summary>
        public List<Repository> GetRepositoriesViewSnapshot()
        {
            return m_Repositories == null
                ? new List<Repository>()
                : m_Repositories.ToList().Where(IsRepositoryShown).ToList();
        }

        /// <summary>
        /// Copies the values another instance of this server reports. With keepEdits the settings the
        /// user edits (Description, IsDisabled, Note) keep their local values.
        /// </summary>
        public bool UpdateFrom(ApplicationServer other, bool keepEdits)
        {
            if (other == null)
                return false;
            var changed = false;
            if (ClusterKey != other.ClusterKey) { ClusterKey = other.ClusterKey; changed = true; }
            if (MachineName != other.MachineName) { MachineName = other.MachineName; changed = true; }
            if (ServicePort != other.ServicePort) { ServicePort = other.ServicePort; changed = true; }
            if (ServiceUser != other.ServiceUser) { ServiceUser = other.ServiceUser; changed = true; }
            if (IsOwner != other.IsOwner) { IsOwner = other.IsOwner; changed = true; }
            if (LastTimeOwnershipTaken != other.LastTimeOwnershipTaken) { LastTimeOwnershipTaken = other.LastTimeOwnershipTaken; changed = true; }
            if (LastHeartBeatDateTime != other.LastHeartBeatDateTime) { LastHeartBeatDateTime = other.LastHeartBeatDateTime; changed = true; }
            if (LastStartedDateTime != other.LastStartedDateTime) { LastStartedDateTime = other.LastStartedDateTime; changed = true; }
            if (NoteKey != other.NoteKey) { NoteKey = other.NoteKey; changed = true; }
            if (AlroraVersion != other.AlroraVersion) { AlroraVersion = other.AlroraVersion; changed = true; }
            if (!ReferenceEquals(MachineStatistics, other.MachineStatistics)) { MachineStatistics = other.MachineStatistics; changed = true; }
            if (!ReferenceEquals(Rowversion, other.Rowversion)) { Rowversion = other.Rowversion; changed = true; }
            if (CreatedDateTime != other.CreatedDateTime) { CreatedDateTime = other.CreatedDateTime; changed = true; }
            if (ModifiedDateTime != other.ModifiedDateTime) { ModifiedDateTime = other.ModifiedDateTime; changed = true; }
            if (!keepEdits)
            {
                if (Description != other.Description) { Description = other.Description; changed = true; }
                if (IsDisabled != other.IsDisabled) { IsDisabled = other.IsDisabled; changed = true; }
                if (Note != other.Note) { Note = other.Note; changed = true; }
            }
            return changed;
        }

        #region IEditableObject

        private ApplicationServer m_Original;
        private bool m_IsPropChangedHooked;
        private bool m_IsDirty;

        public bool HasSnapshot
        {
            get { return m_Original != null; }
        }

        /// <summary>True when an edited setting changed since the last BeginEdit/EndEdit.</summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty == value) return;
                m_IsDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        public void BeginEdit()
        {
            if (m_Original == null)
            {
                m_Original = new ApplicationServer();
                m_Original.UpdateFrom(this, false);
            }
            if (!m_IsPropChangedHooked)
                PropertyChanged += TrackDirty;
            m_IsPropChangedHooked = true;
        }

        public void CancelEdit()
        {
            if (m_Original != null)
                UpdateFrom(m_Original, false);
            IsDirty = false;
            m_Original = null;
            BeginEdit();
        }

        public void EndEdit()
        {
            m_Original = null;
            IsDirty = false;
            BeginEdit();
        }

        private void TrackDirty(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Description" || e.PropertyName == "IsDisabled" || e.PropertyName == "Note")
                IsDirty = true;
        }

        #endregion
    }
}
