using System.Data.SqlClient;

namespace Alrora.Share
{
    /// <summary>
    /// Builds SQL Server connection strings from account settings.
    /// </summary>
    public static class DatabaseUtility
    {
        /// <summary>
        /// Starts from the given connection string and sets the server, the login (or integrated
        /// security), and the database when one is given.
        /// </summary>
        public static string UpdateSqlConnectionString(string connectionString, string dataSource, string account, string password, bool useIntegratedSecurity, string initialCatalog, int? connectionTimeout)
        {
            var builder = new SqlConnectionStringBuilder(connectionString ?? string.Empty) { DataSource = dataSource ?? string.Empty };
            builder.IntegratedSecurity = useIntegratedSecurity;
            if (!useIntegratedSecurity)
            {
                builder.UserID = account ?? string.Empty;
                builder.Password = password ?? string.Empty;
            }
            if (!string.IsNullOrEmpty(initialCatalog))
                builder.InitialCatalog = initialCatalog;
            if (connectionTimeout.HasValue && connectionTimeout.Value > 0)
                builder.ConnectTimeout = connectionTimeout.Value;
            return builder.ConnectionString;
        }
    }
}
