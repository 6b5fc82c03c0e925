namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to describe the implementation of a alrora permissions.
    /// </summary>
    public interface IAlroraPermission
    {
        /// <summary>
        /// Gets the name of the permission.
        /// The name of the permissions is set in the different modules, that use permissions.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of the permission.
        /// This is used in admin channel and in alrora user settings.
        /// The description of the permissions is set in the different modules, that use permissions.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the default user permission level for the permission.
        /// <see cref="UserPermissionLevel"/>
        /// </summary>
        UserPermissionLevel DefaultUserPermissionLevel { get; }

        /// <summary>
        /// Gets the display order of the permission.
        /// </summary>
        int DisplayOrder { get; }
    }
}
