/*
 * Collects a snapshot of an existing installation for the install wizard. SQL Server details are
 * always read. When the configuration database exists, its version, application servers,
 * enterprise settings and each queue database's version are also read through
 * ChannelMethods.Instance. That instance is first pointed at an elevated connection string for the
 * database. Queue databases are probed in parallel, and a failure on one is stored on its entry
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;

namespace InstallWizardControl
{
    public class InstallationDetailProvider
    {
        private readonly DatabaseProvisioner m_DatabaseProvisioner;
        private readonly string m_AlroraConfigurationDatabaseName;
        private readonly string m_ElevatedConnectionString;

        /// <summary>
        /// Keeps the server and credentials of the provisioner's administrator connection string
        /// but replaces the catalog with the configuration database name. Every channel and
        /// repository call below uses the result.
        /// </summary>
        public InstallationDetailProvider(DatabaseProvisioner provisioner, string alroraConfigurationDatabaseName)
        {
            m_DatabaseProvisioner = provisioner;
            m_AlroraConfigurationDatabaseName = alroraConfigurationDatabaseName;

            var elevatedConnectionString = new SqlConnectionStringBuilder(m_DatabaseProvisioner.AdministratorConnectionString)
            {
                InitialCatalog = alroraConfigurationDatabaseName
            };

            m_ElevatedConnectionString = elevatedConnectionString.ToString();
        }

        public InstallationDetail GetInstallInformation()
        {
            // SQL Server information is gathered even when the configuration database is missing,
            // so SqlServerVersionSupported can be evaluated for a fresh install.
            var installInfo = new InstallationDetail(m_AlroraConfigurationDatabaseName)
                                  {
                                      SqlServerVerion = m_DatabaseProvisioner.GetSqlServerInfo()
                                  };

            if (m_DatabaseProvisioner.DatabaseExists(m_AlroraConfigurationDatabaseName))
            {

                // Must run before the channel calls below, since they all go through the same
                // instance.
                ChannelMethods.Instance.SetDefaultProviderConnectionString(m_ElevatedConnectionString);

                installInfo.EnterpriseDatabaseVersion = ChannelMethods.Instance.GetDatabaseVersion();
                installInfo.ApplicationServers.AddRange(ChannelMethods.Instance.GetApplicationServersForInstaller());

                // Any failure reading enterprise settings falls back to a default
                // EnterpriseSettings, so the property is not left null when the database exists.
                try
                {
                    installInfo.EnterpriseSettings = ChannelMethods.Instance.EnterpriseSettings;
                }
                catch
                {
                    installInfo.EnterpriseSettings = new EnterpriseSettings();
                }
                
                // Only queue repositories are probed. Parallel.ForEach returns after every probe
                // finishes, so installInfo is complete when returned, but the order of
                // QueueDatabases is not fixed.
                Parallel.ForEach(

                    from d in ChannelMethods.Instance.GetDatabases() where d.RepositoryType == RepositoryType.Queue select d,

                    database =>
                    {
                        var queueInfo = new QueueDatabaseInfo {Catalog = database.Catalog};
                        // Each entry is added under a lock because List<T> does not support
                        // concurrent writers. It is added before probing, so an unreachable
                        // database still appears with its Error.
                        lock (installInfo.QueueDatabases)
                        {
                            installInfo.QueueDatabases.Add(queueInfo);
                        }

                        // If GetDatabaseVersion throws after the proxy is built,
                        // RepositoryDatabase is kept, Version stays null, and Error holds the
                        // message chain.
                        try
                        {
                            queueInfo.RepositoryDatabase = new RepositoryProxy(database, m_ElevatedConnectionString);
                            queueInfo.Version = queueInfo.RepositoryDatabase.GetDatabaseVersion();
                        }
                        catch (Exception ex)
                        {
                            queueInfo.Error = ex.GetExceptionChain();
                        }
                    });
            }

            return installInfo;
        }
    }

    /// <summary>
    /// Per-queue-database result filled by GetInstallInformation; Catalog is always set, and
    /// Version or Error records the probe outcome.
    /// </summary>
    public class QueueDatabaseInfo
    {
        public RepositoryProxy RepositoryDatabase { get; internal set; }
        public bool IsAvailable { get; internal set; }
        public bool Exists { get; internal set; }
        public string Version { get; internal set; }
        public string Error { get; internal set; }
        public string Catalog { get; internal set; }
    }

    public class InstallationDetail
    {
        private readonly List<QueueDatabaseInfo> m_QueueDatabases = new List<QueueDatabaseInfo>();
        private readonly List<ApplicationServer> m_ApplicationServers = new List<ApplicationServer>();

        public InstallationDetail(string alroraConfigurationDatabaseName)
        {
            AlroraConfigurationDatabaseName = alroraConfigurationDatabaseName;
        }

        public EnterpriseSettings EnterpriseSettings { get; internal set; }

        public string AlroraConfigurationDatabaseName { get; private set; }

        public DatabaseProvisioner.SqlServerInfo SqlServerVerion { get; internal set; }

        public string EnterpriseDatabaseVersion { get; internal set; }

        /// <summary>
        /// True only when a version string was read, which requires the configuration database to
        /// exist.
        /// </summary>
        public bool HasVersion14Install
        {
            get { return !string.IsNullOrEmpty(EnterpriseDatabaseVersion); }
        }

        public bool SqlServerVersionSupported
        {
            get { return (SqlServerVerion != null) && (SqlServerVerion.Version >= new Version(10, 50, 0, 0));}
        }

        public List<QueueDatabaseInfo> QueueDatabases
        {
            get { return m_QueueDatabases; }
        }

        public List<ApplicationServer> ApplicationServers
        {
            get { return m_ApplicationServers; }
        }        
    }
}
