namespace Alrora.Core
{
    /// <summary>
    /// Specifies high availability mode used by alrora to connect to SQL.
    /// </summary>
    public enum HighAvailability
    {
        /// <summary>
        /// Not used - should connect directly to database server.
        /// </summary>
        None = 0,

        /// <summary>
        /// SQL Database Mirroring (for both Integration Data and Message/Image Storage).
        /// </summary>
        Mirroring,

        /// <summary>
        /// SQL Always On availability group (for both Integration Data and Message/Image Storage).
        /// </summary>
        AlwaysOn,

        /// <summary>
        /// SQL Always On Failover Cluster Instance (for both Integration Data and Message/Image Storage).
        /// </summary>
        Cluster,
    }
}
