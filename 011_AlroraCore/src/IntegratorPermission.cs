/*
 * Builds the integrator permission catalogue in its own static list, separate from
 * AlroraPermission's. It does so by constructing the system, group, remote-agent, channel and
 * queue groups in declaration order. The static constructor then removes the channel Edit entry,
 * so AllPermissions omits it even though IntegratorPermission.Channel.Edit still returns that
 * object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Alrora.Core
{
    public class IntegratorPermission : IAlroraPermission
    {
        private static readonly List<AlroraPermission> m_Permissions = new List<AlroraPermission>();
        public static readonly ReadOnlyCollection<AlroraPermission> AllPermissions = new ReadOnlyCollection<AlroraPermission>(m_Permissions);

        public static readonly IntegratorSystem System = new IntegratorSystem(m_Permissions);
        public static readonly IntegratorGroupPermission Group = new IntegratorGroupPermission(m_Permissions);
        public static readonly RemoteAgentPermission RemoteAgent = new RemoteAgentPermission(m_Permissions);
        public static readonly ChannelPermission Channel = new ChannelPermission(m_Permissions);
        public static readonly QueuePermission Queue = new QueuePermission(m_Permissions);

        /// <summary>
        /// Static field initializers run before this body, so Channel is already built here. Remove
        /// matches that exact instance by reference, which takes Channel.Edit out of this catalogue
        /// only.
        /// </summary>
        static IntegratorPermission()
        {
            m_Permissions.Remove(Channel.Edit);
        }

        internal IntegratorPermission(List<IntegratorPermission> list, string name, string description, UserPermissionLevel defaultUserPermissionLevel, int displayOrder)
        {
            Name = name;
            Description = description;
            DefaultUserPermissionLevel = defaultUserPermissionLevel;
            DisplayOrder = displayOrder;

            list.Add(this);
        }

        public string Name { get; }
        public string Description { get; }
        public UserPermissionLevel DefaultUserPermissionLevel { get; }
        public int DisplayOrder { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
