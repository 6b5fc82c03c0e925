/*
 * Attribute a class can apply repeatedly to declare its own plugin permissions. The level defaults
 * to NotSet and the display order to 0.
 */
using System;

namespace Alrora.Core
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class PluginPermissionAttribute : Attribute
    {
        public PluginPermissionAttribute(string permissionName, string description, UserPermissionLevel defaultUserPermissionLevel = UserPermissionLevel.NotSet, int displayOrder = 0)
        {
            PermissionName = permissionName;
            Description = description;
            DefaultUserPermissionLevel = defaultUserPermissionLevel;
            DisplayOrder = displayOrder;
        }

        /// <summary>
        /// The constructor never sets Namespace, so it stays null unless a derived attribute
        /// assigns it.
        /// </summary>
        public string Namespace { get; protected set; }
        public string PermissionName { get; private set; }
        public string Description { get; private set; }
        public UserPermissionLevel DefaultUserPermissionLevel { get; private set; }
        public int DisplayOrder { get; private set; }

    }
}
