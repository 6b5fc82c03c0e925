namespace Alrora.Core
{
    /// <summary>
    /// Specifies the level of access a user has for a permission.
    /// </summary>
    public enum UserPermissionLevel
    {
        /// <summary>
        /// The permission level has not been set.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// The user may only read.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// The user may read and write.
        /// </summary>
        ReadWrite = 2,

        /// <summary>
        /// The user may read, write and delete.
        /// </summary>
        ReadWriteDelete = 3
    }
}
