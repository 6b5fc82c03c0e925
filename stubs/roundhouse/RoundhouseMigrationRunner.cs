// Stand-in for the roundhouse.lib package (RoundhousE database migrations): runs the script
// folders in order on the given SQL Server connection and records the version and every script
// run in the RoundhousE schema of the database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using roundhouse.consoles;
using roundhouse.folders;
using roundhouse.infrastructure.containers;
using roundhouse.infrastructure.logging;

namespace roundhouse.runners
{
    public class RoundhouseMigrationRunner
    {
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*(?:--.*)?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        private readonly string m_RepositoryPath;
        private readonly Container m_Container;
        private readonly bool m_DropTheDatabase;
        private readonly bool m_DontCreateTheDatabase;
        private readonly bool m_RunInATransaction;
        private readonly bool m_UseSimpleRecovery;
        private readonly DefaultConfiguration m_Configuration;

        /// <summary>
        /// The environment, known folders, file system, database migrator and version resolver
        /// are all served by the container the run was set up with.
        /// </summary>
        public RoundhouseMigrationRunner(string repositoryPath, Container environment, Container knownFolders, Container fileSystem,
            Container databaseMigrator, Container versionResolver, bool silent, bool dropTheDatabase, bool dontCreateTheDatabase,
            bool runInATransaction, bool useSimpleRecovery, DefaultConfiguration configuration)
        {
            m_RepositoryPath = repositoryPath ?? string.Empty;
            m_Container = knownFolders ?? environment ?? fileSystem ?? databaseMigrator ?? versionResolver ?? Container.an_instance_of;
            m_DropTheDatabase = dropTheDatabase;
            m_DontCreateTheDatabase = dontCreateTheDatabase;
            m_RunInATransaction = runInATransaction;
            m_UseSimpleRecovery = useSimpleRecovery;
            m_Configuration = configuration ?? m_Container.configuration;
        }

        public void run()
        {
            var log = new ChangeLog(m_Container.change_drop.folder_full_path);
            log.info("Running migrations against {0} - {1}.", m_Configuration.ServerName, m_Configuration.DatabaseName);
            log.info("Looking in {0} for scripts to run.", m_Configuration.SqlFilesDirectory);

            // The plan is made before connecting so the log shows what a run would do even when
            // the server cannot be reached.
            var plan = m_Container.script_folders
                .Select(f => new { Folder = f, Scripts = GetScripts(f) })
                .ToList();
            foreach (var step in plan)
            {
                foreach (var script in step.Scripts)
                {
                    log.info("Found {0}\\{1}", step.Folder.folder_name, Path.GetFileName(script));
                }
            }

            try
            {
                Migrate(log, plan.Select(p => new KeyValuePair<Folder, IList<string>>(p.Folder, p.Scripts)).ToList());
            }
            catch (Exception e)
            {
                log.error("Migration of {0} failed. {1}", m_Configuration.DatabaseName, e.Message);
                throw;
            }
        }

        private void Migrate(ChangeLog log, IList<KeyValuePair<Folder, IList<string>>> plan)
        {
            var databaseName = m_Configuration.DatabaseName;
            var created = false;
            var adminBuilder = new SqlConnectionStringBuilder(m_Configuration.ConnectionString) { InitialCatalog = "master" };
            using (var admin = new SqlConnection(adminBuilder.ToString()))
            {
                admin.Open();
                var exists = DatabaseExists(admin, databaseName);
                if (m_DropTheDatabase)
                {
                    if (exists)
                    {
                        Execute(admin, null, string.Format("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE [{0}];", Identifier(databaseName)), m_Configuration.CommandTimeoutAdmin);
                        log.info("Dropped database {0}.", databaseName);
                    }
                    return;
                }
                if (!exists && !m_DontCreateTheDatabase)
                {
                    var createScript = string.IsNullOrWhiteSpace(m_Configuration.CreateDatabaseCustomScript)
                        ? string.Format("CREATE DATABASE [{0}]", Identifier(databaseName))
                        : m_Configuration.CreateDatabaseCustomScript;
                    foreach (var batch in SplitBatches(ReplaceTokens(createScript)))
                    {
                        Execute(admin, null, batch, m_Configuration.CommandTimeoutAdmin);
                    }
                    created = true;
                    log.info("Created database {0}.", databaseName);
                }
                if (m_UseSimpleRecovery)
                {
                    Execute(admin, null, string.Format("ALTER DATABASE [{0}] SET RECOVERY SIMPLE", Identifier(databaseName)), m_Configuration.CommandTimeoutAdmin);
                }
            }

            var builder = new SqlConnectionStringBuilder(m_Configuration.ConnectionString) { InitialCatalog = databaseName };
            using (var connection = new SqlConnection(builder.ToString()))
            {
                connection.Open();
                EnsureRoundhouseTables(connection);
                var transaction = m_RunInATransaction ? connection.BeginTransaction() : null;
                try
                {
                    var version = ResolveVersion(m_Configuration.VersionFile);
                    var versionId = InsertVersion(connection, transaction, version);
                    log.info("Migrating {0} to version {1}.", databaseName, version);

                    foreach (var step in plan)
                    {
                        if (step.Key.run_mode == ScriptRunMode.AfterCreate && !created)
                        {
                            continue;
                        }
                        foreach (var script in step.Value)
                        {
                            RunScript(connection, transaction, versionId, step.Key, script, log);
                        }
                    }
                    transaction?.Commit();
                    log.info("All scripts have been run for {0}.", databaseName);
                }
                catch
                {
                    transaction?.Rollback();
                    throw;
                }
            }
        }

        private IList<string> GetScripts(Folder folder)
        {
            if (!Directory.Exists(folder.folder_full_path))
            {
                return new List<string>();
            }
            // Scripts run in ordinal order of their file names, so numbered names such as
            // 0001_x.sql, 0002_y.sql run in that order.
            return Directory.GetFiles(folder.folder_full_path, "*.sql", SearchOption.AllDirectories)
                .Where(f => m_Container.environment.applies_to(Path.GetFileName(f)))
                .OrderBy(f => f.Substring(folder.folder_full_path.Length), StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private void RunScript(SqlConnection connection, SqlTransaction transaction, long versionId, Folder folder, string path, ChangeLog log)
        {
            var scriptName = folder.folder_name + "/" + path.Substring(folder.folder_full_path.Length).TrimStart('\\', '/').Replace('\\', '/');
            var text = File.ReadAllText(path);
            var hash = Hash(text);
            var previousHash = GetLastHash(connection, transaction, scriptName);

            if (previousHash != null && folder.run_mode != ScriptRunMode.EveryTime)
            {
                if (previousHash == hash)
                {
                    return;
                }
                if (folder.run_mode == ScriptRunMode.OneTime)
                {
                    if (m_Configuration.WarnOnOneTimeScriptChanges)
                    {
                        log.warn("One time script {0} has changed since it was run. It is not run again.", scriptName);
                        return;
                    }
                    throw new Exception(string.Format("One time script {0} has changed since it was run.", scriptName));
                }
            }

            foreach (var batch in SplitBatches(ReplaceTokens(text)))
            {
                try
                {
                    Execute(connection, transaction, batch, m_Configuration.CommandTimeout);
                }
                catch (SqlException e)
                {
                    log.error("{0} failed: {1}", scriptName, e.Message);
                    throw new Exception(string.Format("Script {0} failed. {1}", scriptName, e.Message), e);
                }
            }

            using (var command = new SqlCommand(@"INSERT INTO [RoundhousE].[ScriptsRun] (version_id, script_name, text_of_script, text_hash, one_time_script, entry_date, modified_date, entered_by)
VALUES (@versionId, @scriptName, @text, @hash, @oneTime, GETDATE(), GETDATE(), SUSER_SNAME())", connection, transaction))
            {
                command.Parameters.Add("@versionId", SqlDbType.BigInt).Value = versionId;
                command.Parameters.Add("@scriptName", SqlDbType.NVarChar, 255).Value = scriptName;
                command.Parameters.Add("@text", SqlDbType.NVarChar, -1).Value = text;
                command.Parameters.Add("@hash", SqlDbType.NVarChar, 512).Value = hash;
                command.Parameters.Add("@oneTime", SqlDbType.Bit).Value = folder.run_mode == ScriptRunMode.OneTime;
                command.ExecuteNonQuery();
            }
            log.info("Ran {0}.", scriptName);
        }

        private static string GetLastHash(SqlConnection connection, SqlTransaction transaction, string scriptName)
        {
            using (var command = new SqlCommand("SELECT TOP 1 text_hash FROM [RoundhousE].[ScriptsRun] WHERE script_name = @scriptName ORDER BY id DESC", connection, transaction))
            {
                command.Parameters.Add("@scriptName", SqlDbType.NVarChar, 255).Value = scriptName;
                return command.ExecuteScalar() as string;
            }
        }

        private long InsertVersion(SqlConnection connection, SqlTransaction transaction, string version)
        {
            using (var command = new SqlCommand(@"INSERT INTO [RoundhousE].[Version] (repository_path, version, entry_date, modified_date, entered_by)
VALUES (@repositoryPath, @version, GETDATE(), GETDATE(), SUSER_SNAME()); SELECT CAST(SCOPE_IDENTITY() AS bigint);", connection, transaction))
            {
                command.Parameters.Add("@repositoryPath", SqlDbType.NVarChar, 255).Value = m_RepositoryPath;
                command.Parameters.Add("@version", SqlDbType.NVarChar, 50).Value = version;
                return (long)command.ExecuteScalar();
            }
        }

        private static void EnsureRoundhouseTables(SqlConnection connection)
        {
            Execute(connection, null, @"IF SCHEMA_ID('RoundhousE') IS NULL EXEC('CREATE SCHEMA [RoundhousE]')", 0);
            Execute(connection, null, @"IF OBJECT_ID('[RoundhousE].[Version]') IS NULL
CREATE TABLE [RoundhousE].[Version] (id bigint IDENTITY(1,1) PRIMARY KEY, repository_path nvarchar(255) NULL, version nvarchar(50) NULL,
 entry_date datetime NULL, modified_date datetime NULL, entered_by nvarchar(50) NULL)", 0);
            Execute(connection, null, @"IF OBJECT_ID('[RoundhousE].[ScriptsRun]') IS NULL
CREATE TABLE [RoundhousE].[ScriptsRun] (id bigint IDENTITY(1,1) PRIMARY KEY, version_id bigint NULL, script_name nvarchar(255) NULL,
 text_of_script nvarchar(max) NULL, text_hash nvarchar(512) NULL, one_time_script bit NULL, entry_date datetime NULL, modified_date datetime NULL,
 entered_by nvarchar(50) NULL)", 0);
        }

        private static bool DatabaseExists(SqlConnection connection, string databaseName)
        {
            using (var command = new SqlCommand("SELECT DB_ID(@name)", connection))
            {
                command.Parameters.Add("@name", SqlDbType.NVarChar, 128).Value = databaseName;
                return !(command.ExecuteScalar() is DBNull);
            }
        }

        private static void Execute(SqlConnection connection, SqlTransaction transaction, string sql, int timeout)
        {
            using (var command = new SqlCommand(sql, connection, transaction) { CommandTimeout = timeout })
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// {{Name}} in a script is replaced by the configuration setting of that name, e.g.
        /// {{DatabaseName}}; unknown names stay as they are.
        /// </summary>
        private string ReplaceTokens(string text)
        {
            return Regex.Replace(text, @"\{\{(\w+)\}\}", m =>
            {
                var property = typeof(DefaultConfiguration).GetProperty(m.Groups[1].Value, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                return property == null ? m.Value : Convert.ToString(property.GetValue(m_Configuration, null));
            });
        }

        private static IEnumerable<string> SplitBatches(string text)
        {
            return BatchSeparator.Split(text).Where(b => !string.IsNullOrWhiteSpace(b));
        }

        /// <summary>
        /// An XML version file gives //buildInfo/version, an assembly its file version; anything
        /// else, or nothing, gives 0.0.0.0.
        /// </summary>
        private static string ResolveVersion(string versionFile)
        {
            if (string.IsNullOrEmpty(versionFile) || !File.Exists(versionFile))
            {
                return "0.0.0.0";
            }
            var extension = Path.GetExtension(versionFile).ToLowerInvariant();
            if (extension == ".xml")
            {
                var version = XDocument.Load(versionFile).Descendants("buildInfo").Elements("version").FirstOrDefault();
                return version != null ? version.Value : "0.0.0.0";
            }
            if (extension == ".dll" || extension == ".exe")
            {
                return FileVersionInfo.GetVersionInfo(versionFile).FileVersion ?? "0.0.0.0";
            }
            return "0.0.0.0";
        }

        private static string Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text.Replace("\r\n", "\n"))));
            }
        }

        private static string Identifier(string name)
        {
            return name.Replace("]", "]]");
        }
    }
}
