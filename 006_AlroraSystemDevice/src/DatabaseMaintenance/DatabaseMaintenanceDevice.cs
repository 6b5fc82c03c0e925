using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Data;
using Alrora.Core;
using Alrora.Queue;
using Alrora.Share;
using Alrora.Share.Provisioning;
using Alrora.Share.Entity;
using Alrora.DataLayer;

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    [DevicePlugin(
        "Database Maintenance Device",
        "Performs database maintenance on configured databases",
        DeviceDefinitionFlags.SupportsUnitProcedures | DeviceDefinitionFlags.SupportsStreaming,
        null,
        typeof(string),
        typeof(DatabaseMaintenanceConfigurationFactory)
        )]
    public class DatabaseMaintenanceDevice : VelreVanBaseDevice<DatabaseMaintenanceConfiguration>
    {
        public const string DatabaseMaintenancePlanSettings = "DatabaseMaintenanceSettings";
        public const string DatabaseMaintenanceHourlyJob = "DatabaseMaintenanceHourlyJob";
        public const string DeviceName = "DatabaseMaintenanceDevice";
        private readonly MinuteBoundaryTimer _Timer;
        private DateTime emergencyFreeSpaceDateTime;

        public DatabaseMaintenanceDevice()
        {
            _Timer = new MinuteBoundaryTimer(scheduledTimer, MinuteBoundaryTimerFrequency.EveryHour_60);
        }

        public override bool DeviceChangesMessage
        {
            get { return false; }
        }

        public override void Start()
        {
            _Timer.Start();
        }

        public override void Stop()
        {
            _Timer.Stop();
        }
        private void scheduledTimer(object e)
        {
            var t = new Task(scheduledTimer);
            t.Start();
        }

        private void checkDatabaseFreeSpace(System.Collections.Generic.IList<Repository> databases)
        {
            foreach (Repository db in databases)
            {
                try
                {
                    string providerConnectionString = null;
                    if (db.RepositoryType == RepositoryType.Queue)
                    {
                        var repositoryProxy = RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(db.RepositoryKey);
                        if (repositoryProxy.IsSpaceLimitedDatabase)
                        {
                            providerConnectionString = repositoryProxy.ProviderConnectionString;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (db.RepositoryType == RepositoryType.CNXN)
                    {
                        if (ChannelMethods.Instance.IsSpaceLimitedDatabase)
                        {
                            providerConnectionString = ChannelMethods.Instance.ProviderConnectionString;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    var remainingFreeSpace = freeSpaceInMegaBytes(providerConnectionString);
                    if (remainingFreeSpace <= 512)
                    {
                        this.Logger.ErrorFormat(5795, "CRITICAL PLEASE INVESTIGATE, the database {0}\\{1} is reaching its maximum allowed size (10 GB). There is currently {2} MB of free space available.", db.DataSource, db.Catalog, remainingFreeSpace);
                        if (db.RepositoryType == RepositoryType.Queue)
                        {
                            if ((DateTime.UtcNow - this.emergencyFreeSpaceDateTime).TotalHours > 24)
                            {
                                this.Logger.ErrorFormat(5796, "CRITICAL PLEASE INVESTIGATE, running emergency routine to purge the oldest messages from database {0}\\{1} to free space.", db.DataSource, db.Catalog);
                                this.emergencyFreeSpaceDateTime = DateTime.UtcNow;
                                var job = new DatabaseMaintenanceJob();
                                try
                                {
                                    var enterpriseSetting = ChannelMethods.Instance.GetEnterpriseSettings().Item;
                                    db.EmergencyFreeSpace = true;
                                    job.Execute(db, enterpriseSetting, true);
                                }
                                catch (Exception ex)
                                {
                                    this.Logger.ErrorFormat(5797, "Error running Emergency Free Space on database {0}\\{1}. {2}", db.DataSource, db.Catalog, ex.GetExceptionChain());
                                }
                                db.EmergencyFreeSpace = false;
                            }
                        }
                    }
                    else if (remainingFreeSpace <= 1024)
                    {
                        this.Logger.ErrorFormat(5790, "Error, the database {0}\\{1} is reaching its maximum allowed size (10 GB). There is currently {2} MB of free space available.", db.DataSource, db.Catalog, remainingFreeSpace);
                    }
                    else if (remainingFreeSpace <= 1500)
                    {
                        this.Logger.WarnFormat(5791, "Warning, the database {0}\\{1} is reaching its maximum allowed size (10 GB). There is currently {2} MB of free space available.", db.DataSource, db.Catalog, remainingFreeSpace);
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.WarnFormat(5792, "Failed to check the database size for {0}\\{1}. {2}", db.DataSource, db.Catalog, ex.GetExceptionChain());
                }
            }
        }
        private static int freeSpaceInMegaBytes(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "SELECT SUM(CAST(FILEPROPERTY(name, 'SpaceUsed') AS int)/128.0) AS UsedSpaceInMB FROM sys.database_files WHERE type != 1";
                    command.CommandType = CommandType.Text;
                    var usedSpace = command.ExecuteScalar();
                    var megaBytes = Convert.ToInt32(usedSpace);
                    return 10000 - megaBytes;
                }
            }
        }
        public override void ProcessMessage(IMessageContext context)
        {

        }
        private void scheduledTimer()
        {
            try
            {
                var now = DateTime.Now;
                var utcNow = DateTime.UtcNow;
                var databases = ChannelMethods.Instance.GetDatabasesToBackup();
                this.checkDatabaseFreeSpace(databases);
                var settings = ChannelMethods.Instance.GetEnterpriseSettings();
                var memoryDbs = databases.Where(db => db.IsMaintenanceEnabled || db.IsAlroraDatabase);
                foreach (var database in memoryDbs)
                {
                    var start = DateTime.Today + database.MaintenanceTime;
                    var end = start + Repository.MaintenanceWindowLength;
                    var simpleRecoveryModel = string.Compare(database.RecoveryModel, "SIMPLE", System.StringComparison.OrdinalIgnoreCase) == 0;
                    if (!simpleRecoveryModel || (now >= start && now < end))
                    {
                        if (simpleRecoveryModel)
                        {
                            if (database.LastMaintenanceDateTimeUTC.HasValue)
                            {
                                if (Math.Abs((utcNow - database.LastMaintenanceDateTimeUTC.Value).TotalMinutes) < Repository.MaxTimeBetweenDifferentialBackups.TotalMinutes / 2)
                                {
                                    continue;
                                }
                            }
                        }
                        var job = new DatabaseMaintenanceJob();
                        var result = job.Execute(database, settings.Item, false);
                        var resultDescription = result.GenerateResultDescription();

                        if (result.HasError)
                        {
                            this.Logger.ErrorFormat(5083, "{0}. {1}\n{2}", resultDescription, result.FirstError, result);
                            continue;
                        }

                        if (result.WorkDone)
                        {
                            if (!result.LogBackupExecutedDateTime.HasValue)
                            {
                                this.Logger.InfoFormat("{0} succeeded\n{1}", resultDescription, result);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.ErrorFormat(5232, "Error running DatabaseMaintenanceJob {0}", ex.GetExceptionChain());
            }
            this._Timer.Start();
        }
    }
}
