/*
 * Defines the built-in permission catalogue as static groups. Each group's constructor creates
 * AlroraPermission objects, and each object appends itself to one shared private list. Static
 * fields initialize in textual order, so the list fills with System, Group, Tab, Channel, then
 * Queue entries. Within each group, entries follow the order in which its constructor runs, not
 * the order in which its fields are declared. AllPermissions exposes that same list read-only, so
 * it holds every entry once type initialization finishes. RemoteAgentPermission and
 * IntegratorSystem are defined here but are constructed by IntegratorPermission, which passes in
 * its own list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alrora.Core
{
    public class AlroraPermission : IAlroraPermission
    {
        /// <summary>
        /// Must stay declared above the group fields. Initializers run top to bottom, and a group
        /// built before this list exists would receive null and fail inside list.Add.
        /// </summary>
        private static readonly List<AlroraPermission> m_Permissions = new List<AlroraPermission>();
        /// <summary>
        /// ReadOnlyCollection wraps m_Permissions rather than copying it. Entries appended by the
        /// group initializers below therefore still appear here, and callers can neither add nor
        /// remove any.
        /// </summary>
        public static readonly ReadOnlyCollection<AlroraPermission> AllPermissions = new ReadOnlyCollection<AlroraPermission>(m_Permissions);

        /// <summary>
        /// Each group constructor appends its entries as it runs. Reordering these five lines
        /// changes the order of AllPermissions but does not change any DisplayOrder value.
        /// </summary>
        public static readonly SystemPermission System = new SystemPermission(m_Permissions);
        public static readonly GroupPermission Group = new GroupPermission(m_Permissions);
        public static readonly TabPermission Tab = new TabPermission(m_Permissions);
        public static readonly ChannelPermission Channel = new ChannelPermission(m_Permissions);
        public static readonly QueuePermission Queue = new QueuePermission(m_Permissions);

        /// <summary>
        /// Internal, so only this assembly can create permissions. Each new instance registers
        /// itself in the list it is given, with no check for a duplicate name, so building the same
        /// permission twice yields two entries.
        /// </summary>
        internal AlroraPermission(List<AlroraPermission> list, string name, string description, UserPermissionLevel defaultUserPermissionLevel, int displayOrder)
        {
            Name = name;
            Description = description;
            DefaultUserPermissionLevel = defaultUserPermissionLevel;
            DisplayOrder = displayOrder;

            // Appending last means the entry joins the list only after all four properties are
            // set.
            list.Add(this);
        }

        /// <summary>
        /// The text before the backslash is the group prefix, such as System, Channel or Queue. The
        /// source's "\\" is an escaped single backslash, so a stored name reads like System\Manage
        /// Tags.
        /// </summary>
        public string Name { get; }
        public string Description { get; }
        public UserPermissionLevel DefaultUserPermissionLevel { get; }
        public int DisplayOrder { get; }

        /// <summary>
        /// Returns only Name, so lists and log output show the backslash-separated name rather than
        /// the type name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// System-wide permissions. Its constructor assigns each of the fourteen fields a new
    /// AlroraPermission that is registered in the list it receives.
    /// </summary>
    public class SystemPermission
    {
        public readonly AlroraPermission ManageCustomPlugins;
        public readonly AlroraPermission EditRepositories;
        public readonly AlroraPermission ManageDocumentation;
        public readonly AlroraPermission ManageAlerting;
        public readonly AlroraPermission ManageAuthorization;
        public readonly AlroraPermission ManageGroups;
        public readonly AlroraPermission ManageApplicationServers;
        public readonly AlroraPermission ManageDatabases;
        public readonly AlroraPermission ManageChannelBackup;
        public readonly AlroraPermission DeleteEvents;
        public readonly AlroraPermission ExportEvents;
        public readonly AlroraPermission ManageMonitoring;
        public readonly AlroraPermission ManageGlobals;
        public readonly AlroraPermission ManageTags;

        /// <summary>
        /// Registration follows these statements, not the field declarations. ManageMonitoring is
        /// added fifth, with DisplayOrder 5, ahead of ManageGroups, even though ManageGroups is
        /// declared earlier among the fields.
        /// </summary>
        internal SystemPermission(List<AlroraPermission> permissions)
        {
            ManageCustomPlugins = new AlroraPermission(permissions, "System\\Manage Custom Plugins", "User can import custom devices, custom message viewers, and code snippets, and change which versions are currently in use.", UserPermissionLevel.ReadWriteDelete, 0);
            EditRepositories = new AlroraPermission(permissions, "System\\Manage Package Repositories", "User can update repository settings.", UserPermissionLevel.ReadWriteDelete, 1);
            ManageDocumentation = new AlroraPermission(permissions, "System\\Manage System Documentation", "User can manage system-level documentation.", UserPermissionLevel.ReadWriteDelete, 2);
            ManageAlerting = new AlroraPermission(permissions, "System\\Manage Alerting", "User can manage alerts.", UserPermissionLevel.ReadWriteDelete, 3);
            ManageAuthorization = new AlroraPermission(permissions, "System\\Manage Authorization", "User can manage permissions settings.", UserPermissionLevel.ReadWriteDelete, 4);
            ManageMonitoring = new AlroraPermission(permissions, "System\\Manage Monitoring", "User can manage monitoring settings.", UserPermissionLevel.ReadWriteDelete, 5);
            ManageGroups = new AlroraPermission(permissions, "System\\Manage Groups", "User can manage groups.", UserPermissionLevel.ReadWriteDelete, 6);
            ManageApplicationServers = new AlroraPermission(permissions, "System\\Manage Application Servers", "User can manage application servers.", UserPermissionLevel.ReadWriteDelete, 7);
            ManageDatabases = new AlroraPermission(permissions, "System\\Manage Databases", "User can manage configuration and message databases.", UserPermissionLevel.ReadWriteDelete, 8);
            ManageChannelBackup = new AlroraPermission(permissions, "System\\Manage Channel Backups", "User can manage system-level channel backups. This is independent from database backups.", UserPermissionLevel.ReadWriteDelete, 9);
            DeleteEvents = new AlroraPermission(permissions, "System\\Delete Events", "User can delete events.", UserPermissionLevel.ReadWriteDelete, 10);
            // ExportEvents and ManageTags default to ReadWrite; the other twelve system entries
            // default to ReadWriteDelete.
            ExportEvents = new AlroraPermission(permissions, "System\\Export Events", "User can export events.", UserPermissionLevel.ReadWrite, 11);
            ManageGlobals = new AlroraPermission(permissions, "System\\Manage Globals", "User can manage system-level global variables (properties, map tables, global code, etc.)", UserPermissionLevel.ReadWriteDelete, 12);
            ManageTags = new AlroraPermission(permissions, "System\\Manage Tags", "User can manage Tags.", UserPermissionLevel.ReadWrite, 13);
        }
    }

    /// <summary>
    /// Used by both catalogues. AlroraPermission and IntegratorPermission each construct their own
    /// instance with their own list, so their two Channel.Edit objects are distinct.
    /// </summary>
    public class ChannelPermission
    {
        public readonly AlroraPermission StartStop;
        public readonly AlroraPermission Edit;
        public readonly AlroraPermission Create;
        public readonly AlroraPermission Delete;
        public readonly AlroraPermission Export;
        
        internal ChannelPermission(List<AlroraPermission> permissions)
        {
            // DisplayOrder steps by 4 (0, 4, 8, 12, 16). Export is registered before Create even
            // though Create is declared first.
            StartStop = new AlroraPermission(permissions, "Channel\\Start, Stop, Pause", "User can start, stop, and pause a channel.", UserPermissionLevel.ReadOnly, 0);
            Edit = new AlroraPermission(permissions, "Channel\\Edit", "User can edit the channel.", UserPermissionLevel.ReadWrite, 4);
            Export = new AlroraPermission(permissions, "Channel\\Export", "User can export the channel or copy it to the clipboard.", UserPermissionLevel.ReadWrite, 8);
            Create = new AlroraPermission(permissions, "Channel\\Create", "User can create new channels.", UserPermissionLevel.ReadWriteDelete, 12);
            Delete = new AlroraPermission(permissions, "Channel\\Delete", "User can delete the channel.", UserPermissionLevel.ReadWriteDelete, 16);
        }
    }

    public class GroupPermission
    {
        public readonly AlroraPermission ManageTabs;
        public readonly AlroraPermission ManageGlobals;

        /// <summary>
        /// Both group entries default to ReadWriteDelete, with DisplayOrder 0 and 4.
        /// </summary>
        internal GroupPermission(List<AlroraPermission> permissions)
        {
            // Unlike most labels here, this one has no space after the prefix (Group\ManageTabs).
            // IntegratorGroupPermission reuses exactly the same spelling.
            ManageTabs = new AlroraPermission(permissions, "Group\\ManageTabs", "User can create, edit, and delete tabs for any group they have access to.", UserPermissionLevel.ReadWriteDelete, 0);
            ManageGlobals = new AlroraPermission(permissions, "Group\\Manage Globals", "User can manage group-level global variables (properties, map tables, global code, etc.)", UserPermissionLevel.ReadWriteDelete, 4);
        }
    }

    /// <summary>
    /// Group permissions for the integrator catalogue. Its constructor is public, unlike the other
    /// groups. It registers AlroraPermission instances into the list it is given.
    /// </summary>
    public class IntegratorGroupPermission
    {
        public readonly AlroraPermission ManageTabs;
        public readonly AlroraPermission AuthorizeDeauthorizeRemoteAgent;
        public readonly AlroraPermission ProvisionRemoteAgent;
        public readonly AlroraPermission ResetGroupRegistrationCounts;

        /// <summary>
        /// ManageTabs is declared first but registered third, after the two remote-agent entries.
        /// DisplayOrder steps by 4 from 0 to 12.
        /// </summary>
        public IntegratorGroupPermission(List<AlroraPermission> permissions)
        {
            AuthorizeDeauthorizeRemoteAgent = new AlroraPermission(permissions, "Group\\Authorize or Deauthorize a Remote Agent", "Allows the user to authorize or de-authorize a remote agent. *Additionally, a user must have 'all remote agent' access to provision*", UserPermissionLevel.ReadWrite, 0);
            ProvisionRemoteAgent = new AlroraPermission(permissions, "Group\\Provision Remote Agent", "Allows the user to create a new remote agent.", UserPermissionLevel.ReadWriteDelete, 4);
            ManageTabs = new AlroraPermission(permissions, "Group\\ManageTabs", "User can create, edit, and delete tabs for any group they have access to.", UserPermissionLevel.ReadWriteDelete, 8);
            ResetGroupRegistrationCounts = new AlroraPermission(permissions, "System\\Reset Group Registration Counts", "User can reset Registration Counts for all Integrators in the group", UserPermissionLevel.ReadWriteDelete, 12);

        }
    }

    public class TabPermission
    {
        public readonly AlroraPermission RecycleOwnerProcess;
        public readonly AlroraPermission ManageGlobals;

        internal TabPermission(List<AlroraPermission> permissions)
        {
            // Numbering in this group starts at 2 rather than 0.
            RecycleOwnerProcess = new AlroraPermission(permissions, "Tab\\Recycle Process", "If the tab is using a dedicated process, the user can recycle that process.", UserPermissionLevel.ReadWriteDelete, 2);
            ManageGlobals = new AlroraPermission(permissions, "Tab\\Manage Globals", "User can manage tab-level global variables (properties, map tables, global code, etc.)", UserPermissionLevel.ReadWriteDelete, 4);
        }
    }

    public class QueuePermission
    {
        public readonly AlroraPermission Query;
        public readonly AlroraPermission ViewMessage;
        public readonly AlroraPermission Reprocess;
        public readonly AlroraPermission Purge;
        public readonly AlroraPermission ManuallyQueueMessage;
        public readonly AlroraPermission ExportMessage;

        /// <summary>
        /// Entries are numbered 0 to 5 in registration order. Only Purge defaults to
        /// ReadWriteDelete; Query and ViewMessage are ReadOnly, and the remaining three are
        /// ReadWrite.
        /// </summary>
        internal QueuePermission(List<AlroraPermission> permissions)
        {
            Query = new AlroraPermission(permissions, "Queue\\Query", "Allows the user to query for items in the queue.", UserPermissionLevel.ReadOnly, 0);
            ViewMessage = new AlroraPermission(permissions, "Queue\\View Message", "Allows the user to view a message in the queue.", UserPermissionLevel.ReadOnly, 1);
            Reprocess = new AlroraPermission(permissions, "Queue\\Reprocess", "Allows the user to reprocess items in the queue.", UserPermissionLevel.ReadWrite, 2);
            Purge = new AlroraPermission(permissions, "Queue\\Purge", "Allows the user to delete items in the queue.", UserPermissionLevel.ReadWriteDelete, 3);
            ManuallyQueueMessage = new AlroraPermission(permissions, "Queue\\Manually Queue Message", "Allows the user to manually queue messages.", UserPermissionLevel.ReadWrite, 4);
            ExportMessage = new AlroraPermission(permissions, "Queue\\Export Message", "Allows the user to export messages from the queue.", UserPermissionLevel.ReadWrite, 5);
        }
    }

    /// <summary>
    /// IntegratorPermission constructs this group with its own list, so these entries land in
    /// IntegratorPermission.AllPermissions rather than in AlroraPermission's.
    /// </summary>
    public class RemoteAgentPermission
    {
        public readonly AlroraPermission EditRemoteAgent;
        public readonly AlroraPermission ExportRemoteAgent;
        public readonly AlroraPermission DeleteEvents;
        public readonly AlroraPermission GenerateKeyFile;
        public readonly AlroraPermission MoveRemoteAgentToTab;
        public readonly AlroraPermission ChangeServiceState;
        public readonly AlroraPermission DownloadRemoteFiles;
        public readonly AlroraPermission UploadFiles;
        public readonly AlroraPermission DeleteRemoteFiles;
        public readonly AlroraPermission MoveToGateway;
        public readonly AlroraPermission MoveDataDirectory;

        /// <summary>
        /// DisplayOrder steps by 3 but skips 12, going from DeleteEvents (9) to GenerateKeyFile
        /// (15). Registration follows these statements, starting with ChangeServiceState, not the
        /// field order.
        /// </summary>
        internal RemoteAgentPermission(List<AlroraPermission> permissions)
        {
            // Only ChangeServiceState and DownloadRemoteFiles default to ReadOnly; every other
            // remote-agent entry defaults to ReadWrite.
            ChangeServiceState = new AlroraPermission(permissions, "Remote Agent\\Send Service Command", "Allows the user to send a service start/stop/restart command.", UserPermissionLevel.ReadOnly, 0);
            DownloadRemoteFiles = new AlroraPermission(permissions, "Remote Agent\\Download Remote Files", "Allows the user to download files from a remote agent.", UserPermissionLevel.ReadOnly, 3);

            EditRemoteAgent = new AlroraPermission(permissions, "Remote Agent\\Edit Remote Agent", "Allows the user to edit a remote agent and any existing channels.", UserPermissionLevel.ReadWrite, 6);
            DeleteEvents = new AlroraPermission(permissions, "Remote Agent\\Delete Remote Agent Events", "Allows the user to delete remote agent alerts and events.", UserPermissionLevel.ReadWrite, 9);
            GenerateKeyFile = new AlroraPermission(permissions, "Remote Agent\\Generate Key File", "Allows the user to generate a new key file for a remote agent.", UserPermissionLevel.ReadWrite, 15);
            MoveRemoteAgentToTab = new AlroraPermission(permissions, "Remote Agent\\Move Remote Agent", "Allows the user to move the remote agent to a different group / tab.", UserPermissionLevel.ReadWrite, 18);
            UploadFiles = new AlroraPermission(permissions, "Remote Agent\\Upload Files", "Allows the user to upload files to a remote agent.", UserPermissionLevel.ReadWrite, 21);
            DeleteRemoteFiles = new AlroraPermission(permissions, "Remote Agent\\Delete Remote Files", "Allows the user to delete remote agent files (remote agent sandbox).", UserPermissionLevel.ReadWrite, 24);
            MoveToGateway = new AlroraPermission(permissions, "Remote Agent\\Move To Gateway", "Allows the user to move a remote agent to a different gateway.", UserPermissionLevel.ReadWrite, 27);
            ExportRemoteAgent = new AlroraPermission(permissions, "Remote Agent\\Export Remote Agent", "Allows the user to export a remote agent to a file.", UserPermissionLevel.ReadWrite, 30);
            MoveDataDirectory = new AlroraPermission(permissions, "Remote Agent\\Move Data Directory", "Allows the user to change the directory the MongoDb database resides in.", UserPermissionLevel.ReadWrite, 33);
        }
    }

    /// <summary>
    /// System-level entries for the integrator catalogue. Several names match SystemPermission's,
    /// such as System\Manage Alerting, but they are separate objects in a separate list.
    /// </summary>
    public class IntegratorSystem
    {
        public readonly AlroraPermission ManageInstallerPackages;
        public readonly AlroraPermission ManagePluginPackages;
        public readonly AlroraPermission ManageAlerting;
        public readonly AlroraPermission ManageAuthorization;
        public readonly AlroraPermission ManageGroups;
        public readonly AlroraPermission ManageGateways;
        public readonly AlroraPermission ManageDatabases;
        public readonly AlroraPermission ManageChannelBackup;
        public readonly AlroraPermission DeleteEvents;
        public readonly AlroraPermission ExportEvents;
        public readonly AlroraPermission ManageMonitoring;
        public readonly AlroraPermission ManageTags;
        
        /// <summary>
        /// DisplayOrder steps by 3 but jumps from 3 to 12 after the two package entries.
        /// ExportEvents and ManageTags default to ReadWrite, and the other ten entries default to
        /// ReadWriteDelete.
        /// </summary>
        internal IntegratorSystem(List<AlroraPermission> permissions)
        {
            ManageInstallerPackages = new AlroraPermission(permissions, "System\\Manage Installer Packages", "Allows the user to deploy an installer to a remote agent (upgrade / downgrade).", UserPermissionLevel.ReadWriteDelete, 0);
            ManagePluginPackages = new AlroraPermission(permissions, "System\\Manage Plugin Packages", "Allows the user to deploy device packages to a remote agent.", UserPermissionLevel.ReadWriteDelete, 3);

            ManageAlerting = new AlroraPermission(permissions, "System\\Manage Alerting", "User can manage alerts.", UserPermissionLevel.ReadWriteDelete, 12);
            ManageAuthorization = new AlroraPermission(permissions, "System\\Manage Authorization", "User can manage permissions settings.", UserPermissionLevel.ReadWriteDelete, 15);
            ManageMonitoring = new AlroraPermission(permissions, "System\\Manage Monitoring", "User can manage monitoring settings.", UserPermissionLevel.ReadWriteDelete, 18);
            ManageGroups = new AlroraPermission(permissions, "System\\Manage Groups", "User can manage groups.", UserPermissionLevel.ReadWriteDelete, 21);
            ManageGateways = new AlroraPermission(permissions, "System\\Manage Gateway Servers", "User can manage gateway server settings.", UserPermissionLevel.ReadWriteDelete, 24);
            ManageDatabases = new AlroraPermission(permissions, "System\\Manage Databases", "User can manage configuration and message databases.", UserPermissionLevel.ReadWriteDelete, 27);
            ManageChannelBackup = new AlroraPermission(permissions, "System\\Manage Channel Backups", "User can manage system-level channel backups. This is independent from database backups.", UserPermissionLevel.ReadWriteDelete, 30);
            DeleteEvents = new AlroraPermission(permissions, "System\\Delete Events", "User can delete events.", UserPermissionLevel.ReadWriteDelete, 33);
            ExportEvents = new AlroraPermission(permissions, "System\\Export Events", "User can export events.", UserPermissionLevel.ReadWrite, 36);
            ManageTags = new AlroraPermission(permissions, "System\\Manage Tags", "User can manage Tags.", UserPermissionLevel.ReadWrite, 39);
        }
    }
}
