/*
 * Applies a folder of SQL migration scripts to a SQL Server database through the RoundhousE
 * runner, by default inside a new AppDomain that is unloaded afterwards. A constructor fixes the
 * database name, server and normalized connection string from the caller's input. Run copies that
 * state onto an instance in the new domain, or uses itself if that setup fails, and calls
 * RunInternal there. RunInternal builds the RoundhousE configuration, fills path tokens in an
 * optional CreateDatabase.sql, builds the container and runs the migration. The change-log folder
 * recorded by the run is copied back so LastRunLog can read it, and GetDatabaseVersion reads the
 * newest recorded version.
 */
namespace Alrora.Queue
{
    using Alrora.Core;
    using log4net;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using roundhouse.consoles;
    using roundhouse.databases;
    using roundhouse.environments;
    using roundhouse.folders;
    using roundhouse.infrastructure;
    using roundhouse.infrastructure.app;
    using roundhouse.infrastructure.containers;
    using roundhouse.infrastructure.logging;
    using roundhouse.runners;
    using Alrora.Share;

    /// <summary>
    /// Deriving from MarshalByRefObject lets Run reach an instance created in another AppDomain
    /// through a proxy, so the property assignments and the RunInternal call in Run act on that
    /// remote instance.
    /// </summary>
    public class DatabaseMigrator : MarshalByRefObject
    {
        /// <summary>
        /// Static fields are per AppDomain, so each domain that runs RunInternal sets its own copy;
        /// it stays null if obtaining the logger throws, hence the null checks before use.
        /// </summary>
        public static log4net.ILog Logger;

        /// <summary>
        /// Parameterless constructor used by CreateInstanceFromAndUnwrap in Run; all properties
        /// stay null until Run copies them in.
        /// </summary>
        public DatabaseMigrator()
        {

        }

        public DatabaseMigrator(string connectionString)
        {
            // Parsing through the builder throws on a malformed string, and its ToString below
            // yields the normalized string that is stored.
            var builder = new SqlConnectionStringBuilder(connectionString);
            this.DatabaseName = builder.InitialCatalog;
            if (string.IsNullOrWhiteSpace(this.DatabaseName))
            {
                throw new System.ArgumentException("The InitialCatalog must be set in the connection string", "connectionString");
            }
            this.ServerName = builder.DataSource;
            this.ConnectionString = builder.ToString();
        }

        /// <summary>
        /// The explicit name wins: "Data Source=.;Initial Catalog=A" with databaseName "B" gives a
        /// ConnectionString that targets B.
        /// </summary>
        public DatabaseMigrator(string databaseName, string connectionString)
        {
            this.DatabaseName = databaseName;
            if (string.IsNullOrWhiteSpace(this.DatabaseName))
            {
                throw new System.ArgumentException("The InitialCatalog must be set", "databaseName");
            }
            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                InitialCatalog = databaseName
            };
            this.ServerName = builder.DataSource;
            this.ConnectionString = builder.ToString();
        }

        public string DatabaseName { get; private set; }

        public string ServerName { get; private set; }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// Set only by RunInternal and copied back from the remote instance by Run; null before any
        /// run, which LastRunLog treats as no log.
        /// </summary>
        public string MigrationLogPath { get; private set; }

        /// <summary>
        /// Optional folders substituted into CreateDatabase.sql; RunInternal fills them when unset
        /// and appends a trailing backslash.
        /// </summary>
        public string DataFilePath { get; set; }

        public string IndexFilePath { get; set; }

        public string LogFilePath { get; set; }

        /// <summary>
        /// Returns the version from the row with the highest id, or null on any failure such as a
        /// missing table or unreachable server, so null does not tell those cases apart.
        /// </summary>
        public string GetDatabaseVersion()
        {
            try
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand("SELECT TOP 1 [version] FROM [RoundhousE].[Version] ORDER BY id DESC", connection))
                {
                    command.CommandType = CommandType.Text;
                    connection.Open();
                    // No rows gives null; a NULL column value comes back as DBNull, the cast
                    // throws, and the catch also turns that into null.
                    return (string)command.ExecuteScalar();
                }
            }
            catch
            {
                return null;
            }
        }

        public string LastRunLog
        {
            get
            {
                // No run yet, or no log file on disk, both give an empty string rather than null.
                if (string.IsNullOrEmpty(MigrationLogPath))
                {
                    return string.Empty;
                }
                var file = Path.Combine(MigrationLogPath, "roundhouse.changes.log");
                if (!System.IO.File.Exists(file))
                {
                    return string.Empty;
                }
                try
                {
                    // FileShare.ReadWrite lets the file open even while another handle still has
                    // it open for writing.
                    using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception exc)
                {
                    // Read errors come back as the returned text instead of an exception, so
                    // callers always receive a string.
                    return string.Format("Could not read log file '{0}'. {1}", file, exc);
                }
            }
        }

        public void Run(string pathToScripts, string outputPath, string pathToVersionFile, bool doNotCreateDatabase, bool runInSeparateAppDomain = true)
        {
            AppDomain domain = null;
            DatabaseMigrator migrator = null;
            if (runInSeparateAppDomain)
            {
                try
                {
                    // Any failure while creating the domain or the remote instance is swallowed,
                    // and the migration then runs in the current domain.
                    domain = AppDomain.CreateDomain("RoundHouseRunner", null, AppDomain.CurrentDomain.SetupInformation);
                    var type = typeof(DatabaseMigrator);
                    migrator = (DatabaseMigrator)domain.CreateInstanceFromAndUnwrap(type.Assembly.Location, type.FullName);
                    // These strings are copied by value into the remote instance, which otherwise
                    // would have null settings.
                    migrator.ConnectionString = ConnectionString;
                    migrator.DatabaseName = DatabaseName;
                    migrator.ServerName = ServerName;
                    migrator.DataFilePath = DataFilePath;
                    migrator.IndexFilePath = IndexFilePath;
                    migrator.LogFilePath = LogFilePath;
                }
                catch
                {

                }
            }
            // Also reached when the domain was created but the remote instance was not; this
            // instance then runs and the finally still unloads that domain.
            if (migrator == null)
            {
                migrator = this;
            }
            try
            {
                migrator.RunInternal(pathToScripts, outputPath, doNotCreateDatabase, pathToVersionFile);
            }
            finally
            {
                if (domain != null)
                {
                    // The log path must be read through the proxy before Unload, after which the
                    // remote instance is gone; in-process runs already set it on this instance.
                    this.MigrationLogPath = migrator.MigrationLogPath;
                    AppDomain.Unload(domain);
                }
            }
        }

        private void RunInternal(string pathToScripts, string outputPath, bool doNotCreateDatabase, string pathToVersionFile)
        {
            if (!Directory.Exists(pathToScripts))
            {
                // Fails before any RoundhousE setup when the scripts folder is missing.
                throw new Exception(string.Format("Could not locate directory {0}", pathToScripts));
            }
            roundhouse.infrastructure.app.logging.Log4NetAppender.configure_without_console();
            try
            {
                Logger = LogManager.GetLogger(typeof(DatabaseMigrator));
            }
            catch
            { }
            var configuration = new DefaultConfiguration
            {
                Silent = true,
                DatabaseName = DatabaseName,
                ServerName = ServerName,
                ConnectionString = ConnectionString,
                SqlFilesDirectory = pathToScripts,
                OutputPath = outputPath,
                VersionFile = pathToVersionFile,
                WarnOnOneTimeScriptChanges = true,
                RecoveryMode = RecoveryMode.NoChange,
                DoNotCreateDatabase = doNotCreateDatabase,
            };
            // When CreateDatabase.sql exists, its text with the {{DataFilePath}},
            // {{IndexFilePath}} and {{LogFilePath}} tokens replaced becomes the create-database
            // script.
            var createDatabasePath = Path.Combine(pathToScripts, "CreateDatabase.sql");
            if (File.Exists(createDatabasePath))
            {
                StringBuilder contents;
                // An explicit DataFilePath skips both branches; LocalDB servers such as
                // "(localdb)\MSSQLLocalDB" use the resolver's folder, and any other server is
                // asked for its default data and log folders.
                if (ServerName.StartsWith(@"(localdb)\", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(DataFilePath))
                {
                    DataFilePath = AssemblyResolver.LocalDbDirectory;
                }
                else if (string.IsNullOrEmpty(DataFilePath))
                {
                    var databaseProvisioner = new DatabaseProvisioner(this.ConnectionString);
                    var serverInfo = databaseProvisioner.GetSqlServerInfo();
                    DataFilePath = serverInfo.DefaultDataDirectory;
                    LogFilePath = serverInfo.DefaultLogDirectory;
                }
                // Index and log files fall back to the data folder when still unset.
                if (IndexFilePath == null)
                {
                    IndexFilePath = DataFilePath;
                }
                if (LogFilePath == null)
                {
                    LogFilePath = DataFilePath;
                }
                // The trailing backslash lets a script put a file name right after the token, e.g.
                // "D:\Data" becomes "D:\Data\" before "{{DataFilePath}}Db.mdf" is expanded; these
                // writes land on the instance that runs this method.
                if (!string.IsNullOrEmpty(DataFilePath))
                {
                    DataFilePath += @"\";
                }
                if (!string.IsNullOrEmpty(IndexFilePath))
                {
                    IndexFilePath += @"\";
                }
                if (!string.IsNullOrEmpty(LogFilePath))
                {
                    LogFilePath += @"\";
                }
                contents = new StringBuilder(File.ReadAllText(createDatabasePath));
                contents.Replace("{{DataFilePath}}", DataFilePath);
                contents.Replace("{{IndexFilePath}}", IndexFilePath);
                contents.Replace("{{LogFilePath}}", LogFilePath);
                configuration.CreateDatabaseCustomScript = contents.ToString();
            }
            // The same object is registered as the defaults and then given the 7200 timeouts, so
            // build_the_container sees those values.
            ApplicationConfiguraton.defaults_if_properties_are_not_set = configuration;
            configuration.CommandTimeout = 7200;
            configuration.CommandTimeoutAdmin = 7200;
            ApplicationConfiguraton.build_the_container(configuration);
            try
            {
                // Raising this assembly's log threshold to Debug is optional; failures are only
                // logged.
                LogManager.GetRepository(Assembly.GetExecutingAssembly()).Threshold = log4net.Core.Level.Debug;
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.ErrorFormat("Error configuring roundhouse logging. {0}", ex.GetExceptionChain(false));
                }
            }
            // Kept in a variable because its change_drop folder is read after the runner is
            // constructed.
            var folders = Container.an_instance_of;
            var migrator = new RoundhouseMigrationRunner(configuration.RepositoryPath,
                                                            Container.an_instance_of,
                                                            folders,
                                                            Container.an_instance_of,
                                                            Container.an_instance_of,
                                                            Container.an_instance_of,
                                                            configuration.Silent,
                                                            configuration.Drop,
                                                            configuration.DoNotCreateDatabase,
                                                            configuration.WithTransaction,
                                                            configuration.RecoveryMode == RecoveryMode.Simple,
                                                            configuration);
            // Recorded before run, so LastRunLog can find the log even when the migration throws.
            MigrationLogPath = folders.change_drop.folder_full_path;
            try
            {
                migrator.run();
            }
            catch (Exception ex)
            {
                if (Logger != null)
                {
                    Logger.ErrorFormat("Unexpected Error during migration {0}", ex);
                }
                // Rethrown after logging, so the failure reaches Run's caller, crossing back
                // through the proxy when a separate domain is used, while Run's finally unloads
                // it.
                throw;
            }
        }
    }
}
