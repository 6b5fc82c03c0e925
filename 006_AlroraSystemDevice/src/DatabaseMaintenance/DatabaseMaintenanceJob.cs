using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    /// <summary>
    /// One maintenance pass over a repository database: emergency free-up, integrity check, nightly cleanup,
    /// index maintenance and the backup that is due (full, differential or log). Every step reports into the
    /// returned DatabaseMaintenanceInfo; the repository's maintenance time stamps are updated at the end.
    /// </summary>
    public class DatabaseMaintenanceJob
    {
        private const int CommandTimeoutSeconds = 6 * 60 * 60;

        private const string OrphanDataSql = " DELETE d FROM dbo.MessageData d WHERE NOT EXISTS (SELECT 1 FROM dbo.Message m WHERE m.MessageDataId = d.MessageDataId)";

        // Queue repository: processed and filtered messages older than the retention.
        private const string CleanupSql = "DELETE FROM dbo.Message WHERE QueueTypeCode IN (@processed, @filtered) AND CreatedDateTime < @before;" + OrphanDataSql;

        // Queue repository that is running out of space: the older half of its processed and filtered messages.
        private const string EmergencyPurgeSql = "WITH oldest AS (SELECT TOP (50) PERCENT * FROM dbo.Message WHERE QueueTypeCode IN (@processed, @filtered) ORDER BY CreatedDateTime) DELETE FROM oldest;" + OrphanDataSql;

        /// <param name="database">The repository to maintain.</param>
        /// <param name="settings">Enterprise settings; its administrator account, when configured, runs the job.</param>
        /// <param name="runNow">True runs the enabled steps now, outside the maintenance window.</param>
        public DatabaseMaintenanceInfo Execute(Repository database, EnterpriseSettings settings, bool runNow)
        {
            var info = new DatabaseMaintenanceInfo(database);
            try
            {
                using (var connection = new SqlConnection(GetConnectionString(database, settings)))
                {
                    connection.InfoMessage += info.OnInfoMessage;
                    connection.Open();

                    var version = GetVersionInfo(connection);
                    info.IsSimpleRecoveryModel = string.Equals(version.RecoveryModel, "SIMPLE", StringComparison.OrdinalIgnoreCase);
                    info.LogMessage(string.Format("{0} on SQL Server {1}, recovery model {2}", version.DatabaseName, version.Version, version.RecoveryModel));

                    bool inWindow = runNow || database.InMaintenanceWindow;
                    bool fullDay = runNow || database.IsFullMaintenanceDay;

                    if (database.EmergencyFreeSpace && database.RepositoryType == RepositoryType.Queue)
                        Step(info, "Emergency free-up", () =>
                        {
                            Run(connection, info, EmergencyPurgeSql, P("@processed", QueueTypeCode.Convert(QueueType.Processed)), P("@filtered", QueueTypeCode.Convert(QueueType.Filtered)));
                            info.EmergencyCleanupExecutedDateTime = DateTime.UtcNow;
                        });

                    if (database.IsIntegrityCheckEnabled && inWindow && fullDay)
                        Step(info, "DBCC CHECKDB", () =>
                        {
                            Run(connection, info, "DBCC CHECKDB (@Catalog) WITH NO_INFOMSGS", P("@Catalog", version.DatabaseName));
                            info.IntegrityCheckExecutedDateTime = DateTime.UtcNow;
                        });

                    if (database.IsNightlyCleanupScriptEnabled && (runNow || database.ShouldRunCleanup))
                        Step(info, "Nightly cleanup", () =>
                        {
                            if (database.RepositoryType == RepositoryType.CNXN)
                                Run(connection, info, "EXEC dbo.Cleanup_CNXN");
                            else
                                Run(connection, info, CleanupSql, P("@processed", QueueTypeCode.Convert(QueueType.Processed)), P("@filtered", QueueTypeCode.Convert(QueueType.Filtered)),
                                    P("@before", DateTime.UtcNow.AddDays(-(database.DefaultMessageRetentionInDays > 0 ? database.DefaultMessageRetentionInDays : RepositoryProxy.DefaultMessageRetentionInDays))));
                            info.NightlyCleanupExecutedDateTime = DateTime.UtcNow;
                        });

                    if (database.IsIndexMaintenanceEnabled && inWindow && fullDay)
                        Step(info, "Index maintenance", () =>
                        {
                            Run(connection, info, "EXEC sp_MSforeachtable 'ALTER INDEX ALL ON ? REORGANIZE'; EXEC sp_updatestats");
                            info.IndexMaintenanceExecutedDateTime = DateTime.UtcNow;
                        });

                    if (database.IsBackupEnabled)
                    {
                        info.BackupTypeToExecute = GetBackupMode(database, info.IsSimpleRecoveryModel, inWindow, fullDay);
                        if (info.BackupTypeToExecute != BackupMode.None)
                            Step(info, info.BackupTypeToExecute + " backup", () => Backup(connection, info, version.DatabaseName));
                    }
                }

                ChannelMethods.Instance.UpdateDatabaseMaintenanceInfo(database.RepositoryKey, info.IsSimpleRecoveryModel ? "SIMPLE" : "FULL",
                    info.LogBackupExecutedDateTime, info.DiffBackupExecutedDateTime, info.FullBackupExecutedDateTime,
                    info.IndexMaintenanceExecutedDateTime, info.IntegrityCheckExecutedDateTime, info.NightlyCleanupExecutedDateTime);
            }
            catch (Exception ex)
            {
                info.LogMessage(ex.GetExceptionChain(), true);
            }
            return info;
        }

        /// <summary>
        /// Full when none was taken within MaxTimeBetweenFullBackups (or on the full maintenance day in the
        /// window), differential when none within MaxTimeBetweenDifferentialBackups in the window, otherwise
        /// a log backup every MaxTimeBetweenLogBackups for databases not in the simple recovery model.
        /// </summary>
        private static BackupMode GetBackupMode(Repository database, bool simpleRecoveryModel, bool inWindow, bool fullDay)
        {
            var now = DateTime.UtcNow;
            var lastFull = database.LastFullBackupDateTime;
            if (!lastFull.HasValue || now - lastFull.Value >= Repository.MaxTimeBetweenFullBackups || (inWindow && fullDay && now - lastFull.Value >= Repository.MaintenanceWindowLength))
                return BackupMode.FULL;

            var lastDiff = database.LastDifferentialBackupDateTime ?? lastFull;
            if (inWindow && now - lastDiff.Value >= Repository.MaxTimeBetweenDifferentialBackups - Repository.MaintenanceWindowLength)
                return BackupMode.DIFF;

            if (!simpleRecoveryModel && (!database.LastLogBackupDateTime.HasValue || now - database.LastLogBackupDateTime.Value >= Repository.MaxTimeBetweenLogBackups))
                return BackupMode.LOG;

            return BackupMode.None;
        }

        private static void Backup(SqlConnection connection, DatabaseMaintenanceInfo info, string catalog)
        {
            var folder = string.IsNullOrWhiteSpace(info.Repository.BackupPath) ? null : info.Repository.BackupPath;
            var file = string.Format("{0}_{1}_{2:yyyyMMddHHmmss}.{3}", catalog, info.BackupTypeToExecute, DateTime.Now, info.BackupTypeToExecute == BackupMode.LOG ? "trn" : "bak");
            var path = folder == null ? file : Path.Combine(folder, file);

            switch (info.BackupTypeToExecute)
            {
                case BackupMode.FULL:
                    Run(connection, info, "BACKUP DATABASE @Catalog TO DISK = @Path WITH INIT", P("@Catalog", catalog), P("@Path", path));
                    info.FullBackupExecutedDateTime = DateTime.UtcNow;
                    break;
                case BackupMode.DIFF:
                    Run(connection, info, "BACKUP DATABASE @Catalog TO DISK = @Path WITH DIFFERENTIAL, INIT", P("@Catalog", catalog), P("@Path", path));
                    info.DiffBackupExecutedDateTime = DateTime.UtcNow;
                    break;
                case BackupMode.LOG:
                    Run(connection, info, "BACKUP LOG @Catalog TO DISK = @Path WITH INIT", P("@Catalog", catalog), P("@Path", path));
                    info.LogBackupExecutedDateTime = DateTime.UtcNow;
                    break;
            }
            info.LogMessage("Backup written to " + path);
        }

        private static DatabaseVersionInfo GetVersionInfo(SqlConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128)), recovery_model_desc, name FROM sys.databases WHERE name = DB_NAME()";
                using (var reader = command.ExecuteReader())
                {
                    reader.Read();
                    return new DatabaseVersionInfo { Version = reader.GetString(0), RecoveryModel = reader.GetString(1), DatabaseName = reader.GetString(2) };
                }
            }
        }

        private static void Step(DatabaseMaintenanceInfo info, string name, Action action)
        {
            try
            {
                info.LogMessage(name + " started");
                action();
                info.LogMessage(name + " finished");
            }
            catch (Exception ex)
            {
                info.LogMessage(string.Format("{0} failed: {1}", name, ex.GetExceptionChain()), true);
            }
        }

        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static void Run(SqlConnection connection, DatabaseMaintenanceInfo info, string sql, params SqlParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.CommandTimeout = CommandTimeoutSeconds;
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The repository's own connection (its proxy's for queue repositories, the configuration database's
        /// otherwise), signed in with the enterprise administrator account when one is configured.
        /// </summary>
        private static string GetConnectionString(Repository database, EnterpriseSettings settings)
        {
            var provider = database.RepositoryType == RepositoryType.Queue
                ? RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(database.RepositoryKey).ProviderConnectionString
                : ChannelMethods.Instance.ProviderConnectionString;

            var builder = new SqlConnectionStringBuilder(provider);
            var admin = settings?.GlobalDatabaseAdministratorUserAccount;
            if (admin != null && admin.IsConfigured)
            {
                builder.IntegratedSecurity = admin.UseIntegratedSecurity;
                if (!admin.UseIntegratedSecurity)
                {
                    builder.UserID = admin.Account;
                    builder.Password = admin.PlainTextPassword;
                }
            }
            return builder.ConnectionString;
        }
    }
}
