namespace Alrora.Share
{
    /// <summary>
    /// Installation mode: a default single install or a clustered one.
    /// </summary>
    public enum InstallType
    {
        /// <summary>
        /// The default
        /// </summary>
        Default,
        /// <summary>
        /// The clustered
        /// </summary>
        Clustered
    }
}
