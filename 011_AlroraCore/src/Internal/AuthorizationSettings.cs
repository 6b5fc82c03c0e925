/*
 * Describes one authorization rule: a name, a text list of users and groups, a default permission
 * level and a case-insensitive permission set. It also holds Guid lists of groups, tabs, channels
 * and remote agents, each paired with an All flag. Membership tests normalize each entry of the
 * UsersAndGroups text to DOMAIN\name form and cache the result until that text changes. Setting an
 * All flag to true empties its list, and after deserialization a non-empty list turns its All flag
 * off. Edits use the snapshot scheme of IEditableObject, and CancelEdit and EndEdit both
 * re-snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System;

namespace Alrora.Core.Internal
{
    [DataContract]
    public class AuthorizationSettings : NotifyBase, IEditableObject
    {
        public AuthorizationSettings()
        {
        }

        /// <summary>
        /// Copies the given names into the case-insensitive Permissions set.
        /// </summary>
        public AuthorizationSettings(IEnumerable<string> permissions) { m_Permissions.AddRange(permissions); }

        /// <summary>
        /// Runs after deserialization. A stored non-empty list wins over its All flag, so that flag
        /// is cleared, while empty lists leave the flags as they were read. Clearing a flag never
        /// empties a list; only setting it to true does.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializingMethod(StreamingContext context)
        {
            if (Groups.Any())
                AllGroups = false;
            if (Tabs.Any())
                AllTabs = false;
            if (Channels.Any())
                AllChannels = false;
        }

        [DataMember]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public string UsersAndGroups
        {
            get { return m_UsersAndGroups; }
            set
            {
                if (m_UsersAndGroups != value)
                {
                    // Dropping the cached identities makes Identities parse the new text again on
                    // its next read.
                    m_Identities.Clear();
                    m_UsersAndGroups = value;
                    RaisePropertyChanged("UsersAndGroups");
                }
            }
        }

        [DataMember]
        public UserPermissionLevel DefaultUserPermissionLevel
        {
            get { return m_DefaultUserPermissionLevel; }
            set
            {
                if (m_DefaultUserPermissionLevel != value)
                {
                    m_DefaultUserPermissionLevel = value;
                    RaisePropertyChanged("DefaultUserPermissionLevel");
                }
            }
        }

        /// <summary>
        /// Case-insensitive, so permission names that differ only in letter case count as one
        /// entry.
        /// </summary>
        private readonly HashSet<string> m_Permissions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        [DataMember]
        public HashSet<string> Permissions { get { return m_Permissions; } }

        [DataMember]
        public bool IsDisabled
        {
            get { return m_IsDisabled; }
            set
            {
                if (m_IsDisabled != value)
                {
                    m_IsDisabled = value;
                    RaisePropertyChanged("IsDisabled");
                }
            }
        }


        public override string ToString()
        {
            // With AllGroups true the Groups part reads ALL; otherwise the Guids are joined with a
            // comma and a space. Tabs and Channels follow the same rule.
            return string.Format("{0} - Groups = {1}, Tabs = {2}, Channels = {3}",
                UsersAndGroups, AllGroups ? "ALL" : Groups.Stringify(", "),
                AllTabs ? "ALL" : Tabs.Stringify(", "),
                AllChannels ? "ALL" : Channels.Stringify(", "));
        }

        public static string NormalizeUserName(string domainAndUsername)
        {
            string domain, username;
            ExtactUserNameAndDomain(domainAndUsername, out domain, out username);
            return string.Format(@"{0}\{1}", domain, username);
        }

        /// <summary>
        /// Splits at the first backslash only. A domain of "." or the local machine name counts as
        /// no domain and keeps ContextType.Machine; any other domain gives ContextType.Domain. The
        /// input must not be null.
        /// </summary>
        public static ContextType ExtactUserNameAndDomain(string domainAndUsername,
            out string domain, out string username)
        {
            ContextType type = ContextType.Machine;
            domain = null;
            var index = domainAndUsername.IndexOf(@"\", StringComparison.Ordinal);
            if (index < 0)
            {
                username = domainAndUsername;
            }
            else
            {
                domain = domainAndUsername.Substring(0, index);

                if (domain == "." ||
                    string.Compare(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0)
                    domain = null;
                else
                    type = ContextType.Domain;
                
                ++index;
                username = domainAndUsername.Substring(index, domainAndUsername.Length - index);
            }

            // With no domain, well-known local group names (matched case-insensitively) get
            // BUILTIN, EVERYONE gets an empty domain and any other name gets the machine name. So
            // MACHINE\Administrators and plain Administrators both resolve to
            // BUILTIN\Administrators.
            if (domain == null)
            {
                switch (username.ToUpperInvariant())
                {
                    case @"ADMINISTRATORS":
                    case @"USERS":
                    case @"POWER USERS":
                    case @"ACCOUNT OPERATORS":
                    case @"SERVER OPERATORS":
                    case @"PRINTOPERATOR":
                    case @"BACKUP OPERATORS":
                    case @"GUESTS":
                    case @"REPLICATOR":
                    case @"REMOTE MANAGEMENT USERS":
                    case @"REMOTE DESKTOP USERS":
                    case @"NETWORK CONFIGURATION OPERATORS":
                        domain = "BUILTIN";
                        break;
                    case @"EVERYONE":
                        domain = string.Empty;
                        break;
                    default:
                        domain = Environment.MachineName;
                        break;
                }
            }
            return type;
        }

        private string m_Name;
        private string m_UsersAndGroups;
        private UserPermissionLevel m_DefaultUserPermissionLevel;
        private readonly HashSet<string> m_Identities = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool m_IsDisabled;
        /// <summary>
        /// Snapshot taken by BeginEdit; null until BeginEdit is first called.
        /// </summary>
        private AuthorizationSettings m_OriginalAg;

        private HashSet<string> Identities
        {
            get
            {
                // Blank text leaves the set empty, so this check runs again on each read until
                // non-blank text is set.
                if (m_Identities.Count == 0 && !string.IsNullOrWhiteSpace(m_UsersAndGroups))
                {
                    var split = m_UsersAndGroups.Split(';', ',');
                    foreach (var value in split)
                    {
                        m_Identities.Add(NormalizeUserName(value));
                    }
                }
                return m_Identities;
            }
        }

        /// <summary>
        /// identityName must already be in DOMAIN\name form to match, and letter case is ignored.
        /// </summary>
        public bool ContainsIdentity(string identityName) { return Identities.Contains(identityName); }

        /// <summary>
        /// Reads Identities once, so the cache is built before the per-name checks. Returns true as
        /// soon as any name matches and false for an empty sequence.
        /// </summary>
        public bool ContainsAnyIdentity(IEnumerable<string> identityNames)
        {
            var identities = Identities;
            return identityNames.Any(identityName => identities.Contains(identityName));
        }

        /// <summary>
        /// Flags are copied before the lists, so any clear caused by setting a flag to true happens
        /// before the lists are refilled from the source. Scalar values go through setters, so only
        /// real differences raise notifications.
        /// </summary>
        public void UpdateFrom(AuthorizationSettings fromAuthSettings)
        {
            Name = fromAuthSettings.Name;
            UsersAndGroups = fromAuthSettings.UsersAndGroups;
            DefaultUserPermissionLevel = fromAuthSettings.DefaultUserPermissionLevel;
            IsDisabled = fromAuthSettings.IsDisabled;
            AllGroups = fromAuthSettings.AllGroups;
            AllTabs = fromAuthSettings.AllTabs;
            AllChannels = fromAuthSettings.AllChannels;
            Groups.Clear();
            Groups.AddRange(fromAuthSettings.Groups);
            Tabs.Clear();
            Tabs.AddRange(fromAuthSettings.Tabs);
            Channels.Clear();
            Channels.AddRange(fromAuthSettings.Channels);
            Permissions.Clear();
            Permissions.AddRange(fromAuthSettings.Permissions);
        }


        /// <summary>
        /// The snapshot is a separate instance whose lists receive copies of the current elements.
        /// </summary>
        public void BeginEdit()
        {
            m_OriginalAg = new AuthorizationSettings();
            m_OriginalAg.UpdateFrom(this);
        }

        /// <summary>
        /// Needs a prior BeginEdit, because it restores from the snapshot. Afterwards a new
        /// snapshot of the restored values is taken.
        /// </summary>
        public void CancelEdit()
        {
            UpdateFrom(m_OriginalAg);
            m_OriginalAg = null;
            BeginEdit();
        }


        /// <summary>
        /// Keeps the current values and snapshots them again, so HasSnapshot stays true after the
        /// first BeginEdit.
        /// </summary>
        public void EndEdit()
        {
            m_OriginalAg = null;
            BeginEdit();
        }

        public bool HasSnapshot
        {
            get { return m_OriginalAg != null; }
        }

        [DataMember]
        public bool AllGroups
        {
            get { return m_AllGroups; }
            set
            {
                if (m_AllGroups != value)
                {
                    m_AllGroups = value;
                    RaisePropertyChanged("AllGroups");
                    // Turning the flag on empties Groups, which also raises a Groups change
                    // through the collection's handler. Turning it off leaves Groups as it is.
                    if (value)
                        Groups.Clear();
                }
            }
        }
        /// <summary>
        /// Starts true, so a new instance reports ALL groups in ToString.
        /// </summary>
        private bool m_AllGroups = true;

        [DataMember]
        public bool AllTabs
        {
            get { return m_AllTabs; }
            set
            {
                if (m_AllTabs != value)
                {
                    m_AllTabs = value;
                    RaisePropertyChanged("AllTabs");
                    if (value)
                        Tabs.Clear();
                }
            }
        }

        private bool m_AllTabs = true;

        [DataMember]
        public bool AllChannels
        {
            get { return m_AllChannels; }
            set
            {
                if (m_AllChannels != value)
                {
                    m_AllChannels = value;
                    RaisePropertyChanged("AllChannels");
                    if (value)
                        Channels.Clear();
                }
            }
        }

        private bool m_AllChannels = true;

        [DataMember]
        public bool AllRemoteAgents
        {
            get { return m_AllRemoteAgents; }
            set
            {
                if (m_AllRemoteAgents != value)
                {
                    m_AllRemoteAgents = value;
                    RaisePropertyChanged("AllRemoteAgents");
                    if (value)
                        RemoteAgents.Clear();
                }
            }
        }

        private bool m_AllRemoteAgents = true;

        /// <summary>
        /// Created on first read with a handler that raises a Groups change for every add, remove
        /// or clear, so callers never receive null.
        /// </summary>
        [DataMember]
        public ObservableCollection<Guid> Groups
        {
            get
            {
                if (m_Groups == null)
                {
                    m_Groups = new ObservableCollection<Guid>();
                    m_Groups.CollectionChanged += (o, e) => RaisePropertyChanged("Groups");
                }
                return m_Groups;
            }
        }
        private ObservableCollection<Guid> m_Groups;

        private HashSet<Guid> m_GroupsHashSet;

        /// <summary>
        /// Built from Groups on first read and then kept; nothing in this class rebuilds it when
        /// Groups changes later.
        /// </summary>
        public HashSet<Guid> GroupsHashSet
        {
            get { return m_GroupsHashSet ?? (m_GroupsHashSet = Groups.ToHashSet()); }
        }

        [DataMember]
        public ObservableCollection<Guid> Tabs
        {
            get
            {
                if (m_Tabs == null)
                {
                    m_Tabs = new ObservableCollection<Guid>();
                    m_Tabs.CollectionChanged += (o, e) => RaisePropertyChanged("Tabs");
                }
                return m_Tabs;
            }
        }
        private ObservableCollection<Guid> m_Tabs;
        private HashSet<Guid> m_IncludedTabsHashSet;
        /// <summary>
        /// Cached the same way as GroupsHashSet, from Tabs.
        /// </summary>
        public HashSet<Guid> TabsHashSet
        {
            get { return m_IncludedTabsHashSet ?? (m_IncludedTabsHashSet = Tabs.ToHashSet()); }
        }

        [DataMember]
        public ObservableCollection<Guid> Channels
        {
            get
            {
                if (m_Channels == null)
                {
                    m_Channels = new ObservableCollection<Guid>();
                    m_Channels.CollectionChanged += (o, e) => RaisePropertyChanged("Channels");
                }
                return m_Channels;
            }
        }
        private ObservableCollection<Guid> m_Channels;
        private HashSet<Guid> m_IncludedChannelsHashSet;
        public HashSet<Guid> ChannelsHashSet
        {
            get { return m_IncludedChannelsHashSet ?? (m_IncludedChannelsHashSet = Channels.ToHashSet()); }
        }

        [DataMember]
        public ObservableCollection<Guid> RemoteAgents
        {
            get
            {
                if (m_RemoteAgents == null)
                {
                    m_RemoteAgents = new ObservableCollection<Guid>();
                    m_RemoteAgents.CollectionChanged += (o, e) => RaisePropertyChanged("RemoteAgents");
                }
                return m_RemoteAgents;
            }
        }
        private ObservableCollection<Guid> m_RemoteAgents;
        private HashSet<Guid> m_IncludedRemoteAgentsHashSet;

        /// <summary>
        /// Like the other Guid sets, filled from RemoteAgents once, on first read.
        /// </summary>
        public HashSet<Guid> RemoteAgentsHashSet
        {
            get { return m_IncludedRemoteAgentsHashSet ?? (m_IncludedRemoteAgentsHashSet = RemoteAgents.ToHashSet()); }
        }
    }
}
