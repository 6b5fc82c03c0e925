/*
 * Provisions and inspects SQL Server databases and logins through one administrative connection
 * string whose initial catalog is cleared, so every call opens its own connection in the login's
 * default database and then selects a database with USE or a three-part name. Public methods open
 * that connection and hand it to connection-taking overloads; where an overload issues several
 * statements, each USE carries over to the next statement on that connection. Values are spliced
 * into T-SQL text after EscapeLiteral or EscapeIdentifier, and account names starting with "." get
 * the local machine name in place of the dot. Server facts such as default file folders come back
 * in a SqlServerInfo, which CreateDatabase uses to place new database files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Alrora.Core;

using System.Reflection;

namespace Alrora.Queue
{
    /// <summary>
    /// Methods fall into pairs: a public one that opens a new connection from m_ConnectionString,
    /// and an overload that runs the statement on a connection the caller has already opened.
    /// </summary>
    public class DatabaseProvisioner
    {
        /// <summary>
        /// Holds the server facts read by GetSqlServerInfo; the two directory setters are internal
        /// so the registry fallback can fill them in after construction.
        /// </summary>
        public class SqlServerInfo
        {
            /// <summary>
            /// Stays null when the version text does not parse, so callers must check Version for
            /// null.
            /// </summary>
            private readonly Version m_Version;

            public SqlServerInfo(string machineName, string hostName, string version, string versionDescription, 
                string defaultDataPath, string defaultLogPath)
            {
                this.MachineName = machineName;
                this.HostName = hostName;
                // The TryParse result is ignored, so a version such as "15.0.2000.5" parses to
                // 15.0.2000.5, while text that does not parse leaves Version null instead of
                // throwing.
                Version.TryParse(version, out m_Version);
                this.VersionDescription = versionDescription;
                this.DefaultDataDirectory = defaultDataPath;
                this.DefaultLogDirectory = defaultLogPath;
            }

            public string MachineName { get; private set; }
            public string HostName { get; private set; }
            public Version Version { get { return m_Version; } }
            public string VersionDescription { get; private set;}
            /// <summary>
            /// Null when the server reports no instance default path and the registry fallback also
            /// yields nothing; CreateDatabase then throws unless the caller passes a path.
            /// </summary>
            public string DefaultDataDirectory { get; internal set; }
            public string DefaultLogDirectory { get; internal set; }
        }

        /// <summary>
        /// Administrative connection string with no initial catalog, built once in the constructor
        /// and reused by every call that opens its own connection.
        /// </summary>
        private readonly string m_ConnectionString;

        public DatabaseProvisioner(string serverAdminConnectionString)
        {
            // Clearing InitialCatalog means new connections land in the login's default database,
            // which is why most statements select their database explicitly.
            var builder = new SqlConnectionStringBuilder(serverAdminConnectionString) { InitialCatalog = string.Empty };
            m_ConnectionString = builder.ToString();
        }

        /// <summary>
        /// Exposes the rewritten string, not the one passed in, so it never names a catalog.
        /// </summary>
        public string AdministratorConnectionString
        {
            get { return m_ConnectionString; }
        }

        /// <summary>
        /// Returns false without changing anything when the catalog already exists; otherwise
        /// creates it with files under the given or default folders, switches it to SIMPLE recovery
        /// and returns true.
        /// </summary>
        public bool CreateDatabase(string catalogName, bool hasIndexFileGroup, string databasePath = null, string indexPath = null, string logPath = null)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                // check for existing db
                using (var command = new SqlCommand(string.Format("SELECT name FROM sys.databases WHERE name = N'{0}'", EscapeLiteral(catalogName)), sqlConnection))
                {
                    // ExecuteScalar returns the name when a row matches and null when none does,
                    // so any string result means the database is already there.
                    if (command.ExecuteScalar() is string)
                    {
                        return false;
                    }
                }

                // Read only after the existence check, so the server info is fetched only when a
                // database will actually be created.
                var info = GetSqlServerInfo(sqlConnection);

                // An empty path counts as missing here, but the index and log checks below test
                // only for null, so an empty string passed for those is used as given.
                if (string.IsNullOrEmpty(databasePath))
                    databasePath = info.DefaultDataDirectory;
                if (databasePath == null)
                    throw new Exception("Could not determine location of database files.");

                // Index and log files default to the data folder; for example, only databasePath
                // "D:\Sql" puts the .mdf, .ndf and .ldf files all in D:\Sql.
                if (indexPath == null)
                    indexPath = databasePath;

                if (logPath == null)
                    logPath = databasePath;

                // CREATE DATABASE must finish before the ALTER below, since that statement names
                // the new database.
                using (var command = new SqlCommand(BuildCreateDatabaseCommand(catalogName, hasIndexFileGroup, databasePath, indexPath, logPath), sqlConnection))
                {
                    command.ExecuteNonQuery();
                }
                // Run as a separate statement after creation; the identifier is bracketed and any
                // "]" in it is doubled.
                using (var command = new SqlCommand(string.Format("ALTER DATABASE [{0}] SET RECOVERY SIMPLE", EscapeIdentifier(catalogName)), sqlConnection))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
        }

        /// <summary>
        /// Builds the CREATE DATABASE text. Placeholder {0} is the bracketed database name, {1} to
        /// {3} are the data, index and log folders, and {4} is the name as a literal used in the
        /// existence test and file names. For catalog "Queue", folder "D:\Sql" and no index group,
        /// the data file is D:\Sql\Queue.mdf and the log file is D:\Sql\Queue_log.ldf.
        /// </summary>
        internal static string BuildCreateDatabaseCommand(string catalogName, bool hasIndexFileGroup, string databasePath, string indexPath, string logPath)
        {
            // The template contains no other braces, so string.Format below replaces only the
            // numbered placeholders.
            var commandLineBuilder = new StringBuilder(@"IF NOT EXISTS (SELECT name FROM sys.databases WHERE name = N'{4}')CREATE DATABASE [{0}] ON PRIMARY
(NAME = [{0}], FILENAME = '{1}\{4}.mdf' , SIZE = 50MB , MAXSIZE = UNLIMITED, FILEGROWTH = 100MB )
");
            // The optional part adds a second filegroup named INDEX whose file sits in indexPath,
            // for example D:\Idx\Queue_Index.ndf.
            if (hasIndexFileGroup)
                commandLineBuilder.Append(@", FILEGROUP [INDEX]
(NAME = [{0}_Index], FILENAME = '{2}\{4}_Index.ndf' , SIZE = 50MB , MAXSIZE = UNLIMITED, FILEGROWTH = 100MB )
");

            commandLineBuilder.Append(@"LOG ON(NAME = [{0}_log], FILENAME = '{3}\{4}_log.ldf' , SIZE = 20MB , MAXSIZE = UNLIMITED , FILEGROWTH = 10%)");

            // The name is passed twice, escaped as an identifier for bracketed names and as a
            // literal for quoted text, because each kind of quoting needs its own escape.
            return string.Format(commandLineBuilder.ToString(), EscapeIdentifier(catalogName), EscapeLiteral(databasePath), EscapeLiteral(indexPath), EscapeLiteral(logPath), EscapeLiteral(catalogName));
        }

        /// <summary>
        /// Does nothing when the database does not exist; otherwise drops it, ending other sessions
        /// first.
        /// </summary>
        public void DropDatabase(string catalogName)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions so
                // DROP DATABASE is not blocked by open connections.
                using (var command = new SqlCommand(string.Format(@"IF EXISTS (SELECT name FROM sys.databases WHERE name = N'{1}') BEGIN
ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
DROP DATABASE [{0}]
END", EscapeIdentifier(catalogName), EscapeLiteral(catalogName)), sqlConnection))
                    command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Uses the connection string passed in, not the administrative one; any failure in Open or
        /// in the query surfaces as an exception, and a normal return means the login works.
        /// </summary>
        public void TestLogin(string connectionString)
        {
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                var command = sqlConnection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT 1";
                // The result is not read; running the trivial query proves the session can execute
                // statements.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fallback for servers where SERVERPROPERTY gives no default paths: reads the configured
        /// default data and log folders from the instance registry and, where one is unset, uses
        /// the folder of the master database's files instead.
        /// </summary>
        private static void GetDatabaseDefaultFileLocation2008R2(SqlConnection connection, SqlServerInfo info)
        {
            // For the master fallback the first two characters of the startup value are dropped,
            // then the text is cut at the last backslash; for example "-dC:\Data\master.mdf"
            // becomes "C:\Data\master.mdf", whose last backslash is 11 characters from the end, so
            // 18 - 11 keeps "C:\Data".
            const string commandText = @"declare @DefaultData nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultData', @DefaultData output
declare @DefaultLog nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultLog', @DefaultLog output
declare @MasterData nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', N'SqlArg0', @MasterData output
select @MasterData=substring(@MasterData, 3, 255)
select @MasterData=substring(@MasterData, 1, len(@MasterData) - charindex('\', reverse(@MasterData)))
declare @MasterLog nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', N'SqlArg2', @MasterLog output
select @MasterLog=substring(@MasterLog, 3, 255)
select @MasterLog=substring(@MasterLog, 1, len(@MasterLog) - charindex('\', reverse(@MasterLog)))
select isnull(@DefaultData, @MasterData) DefaultData, isnull(@DefaultLog, @MasterLog) DefaultLog
";

            var command = new SqlCommand(commandText, connection);
            // The batch ends in a single SELECT, so exactly one row is expected.
            using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                reader.Read();
                // The as cast turns DBNull into null, so a folder that could not be found leaves
                // the property null.
                info.DefaultDataDirectory = reader[0] as string;
                info.DefaultLogDirectory = reader[1] as string;
            }
        }

        /// <summary>
        /// Determines if the user can access the database with the windows account.
        /// </summary>
        public bool CanExecuteAs(string windowsAccount)
        {
            // The connection is opened outside the try, so a failure to connect throws instead of
            // returning false.
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                
                // A leading dot stands for the local machine; for example ".\svc" becomes
                // "HOST\svc" when the machine name is HOST.
                if (windowsAccount.StartsWith("."))
                    windowsAccount = Environment.MachineName + windowsAccount.Substring(1);

                // check that the specified account can execute as the windows account
                try
                {
                    // EXECUTE AS followed at once by REVERT tests impersonation without leaving
                    // the session changed; any error from the batch is treated as a no.
                    new SqlCommand(string.Format(@"EXECUTE AS LOGIN = '{0}';
REVERT;", EscapeLiteral(windowsAccount)), sqlConnection).ExecuteNonQuery();

                    return true;
                }
                catch
                {}

                // Reached only when the impersonation batch threw.
                return false;
            }
        }
        
        /// <summary>
        /// Returns the SID bytes the server resolves for the account, or null when SUSER_SID gives
        /// NULL, since DBNull cast with as byte[] is null.
        /// </summary>
        public byte[] GetAccountSid(string windowsAccount)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                if (windowsAccount.StartsWith("."))
                    windowsAccount = Environment.MachineName + windowsAccount.Substring(1);

                sqlConnection.Open();
                // The dot prefix is expanded before the query, the same way as the other account
                // methods do it.
                return new SqlCommand(string.Format(@"select SUSER_SID('{0}')
", EscapeLiteral(windowsAccount)), sqlConnection).ExecuteScalar() as byte[];
            }
        }
        /// <summary>
        /// Opens a connection and delegates to the private overload, which expands a leading dot
        /// and drops the login only if its SID is known.
        /// </summary>
        public void DropLogin(string windowsAccount)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                DropLogin(sqlConnection, windowsAccount);
            }
        }
        /// <summary>
        /// Delegates to the private overload, which changes the owner only when the account has no
        /// user in that database.
        /// </summary>
        public void ChangeDatabaseOwner(string database, string login)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                ChangeDatabaseOwner(sqlConnection, database, login);
            }
        }
        /// <summary>
        /// Passing null leaves out the account argument, so IS_SRVROLEMEMBER checks the login of
        /// the administrative connection itself.
        /// </summary>
        public bool UserHasServerRole(string role)
        {
            // The cast picks the two-string overload rather than this one.
            return UserHasServerRole((string) null, role);
        }
        /// <summary>
        /// True when the account's SID belongs to the principal named dbo in the database, meaning
        /// the account owns that database.
        /// </summary>
        public bool IsDboUser(string database, string windowsAccount)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
            
                return IsDboUser(sqlConnection, database, windowsAccount);
            }
        }

        /// <summary>
        /// The USE stays in effect on the caller's connection after this returns, so later
        /// statements on it run in this database. The account name is used as given, with no dot
        /// expansion.
        /// </summary>
        public bool IsDboUser(SqlConnection connection, string database, string windowsAccount)
        {
            // COUNT over principals named dbo that carry the account's SID gives 1 for the owner
            // and 0 otherwise.
            var result = new SqlCommand(string.Format(@"USE [{0}]
select COUNT(*) from sys.database_principals where sid=SUSER_SID('{1}') AND name = 'dbo'", EscapeIdentifier(database), EscapeLiteral(windowsAccount)), connection).ExecuteScalar();
            // Any result other than integer 1 counts as false.
            return result is int && (int)result == 1;
        }

        /// <summary>
        /// Builds SELECT IS_SRVROLEMEMBER(N'role'[, N'account']); for role "sysadmin" and account
        /// ".\svc" on HOST the text is SELECT IS_SRVROLEMEMBER(N'sysadmin', N'HOST\svc').
        /// </summary>
        public bool UserHasServerRole(string windowsAccount, string role)
        {
            var commandLineBuilder = new StringBuilder();
            commandLineBuilder.AppendFormat("SELECT IS_SRVROLEMEMBER(N'{0}'", EscapeLiteral(role));
            // A null, empty or blank account leaves the argument out, which makes the check apply
            // to the current login.
            if (!string.IsNullOrWhiteSpace(windowsAccount))
            {
                if (windowsAccount.StartsWith("."))
                    windowsAccount = Environment.MachineName + windowsAccount.Substring(1);

                commandLineBuilder.AppendFormat(", N'{0}'", EscapeLiteral(windowsAccount));
            }
            commandLineBuilder.Append(')');

            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                // IS_SRVROLEMEMBER returns 1, 0 or NULL; NULL comes back as DBNull, which fails
                // the int test below.
                object result = new SqlCommand(commandLineBuilder.ToString(), sqlConnection).ExecuteScalar();

                // Only a definite 1 means membership; 0, NULL and anything else give false.
                return result is int && (int)result == 1;
            }
        }

        /// <summary>
        /// Runs a series of permission checks for the administrative login and collects warning
        /// text for each failure. Each check has its own try so one failure does not stop the rest.
        /// Returns true only when no warning was raised, and error always receives the collected
        /// text, empty when all checks pass.
        /// </summary>
        public bool HasRequiredServerPermissions(string catalog, out string error)
        {
            // Accumulates the failing statement text and a message for each failed check, in check
            // order.
            var builder = new StringBuilder();
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                var command = sqlConnection.CreateCommand();
                command.CommandType = CommandType.Text;

                // Set by any failed check and never cleared, so one failure makes the method
                // return false.
                var warning = false;

                // test that the login has a valid user in the database
                try
                {
                    command.CommandText = string.Format("USE [{0}]; SELECT 1", EscapeIdentifier(catalog));
                }
                catch (Exception ex)
                {
                    builder.AppendLine(command.CommandText);
                    builder.AppendLine();
                    builder.AppendLine("Warning: Could not perform a simple select on database");
                    builder.AppendLine();
                    builder.AppendLine(ex.GetExceptionChain());
                    warning = true;
                }
                
                // test if user is write member (backup is dependent on read that is why read is not explicitly checked)
                command.CommandText = string.Format("USE [{0}]; SELECT 1 WHERE IS_MEMBER ('db_owner') = 1 OR IS_MEMBER('db_datawriter') = 1", EscapeIdentifier(catalog));
                try
                {
                    // The USE in the command text switches this connection to the catalog for this
                    // and later statements.
                    var result = command.ExecuteScalar();
                    // The WHERE clause yields no row when neither role applies, so ExecuteScalar
                    // returns null; a row holds the integer 1.
                    if (result == null || result is DBNull || (int) result != 1)
                    {
                        warning = true;
                        builder.AppendLine();
                        builder.AppendLine(command.CommandText);
                        builder.AppendLine();
                        builder.Append("Warning: The alrora user does not have sufficient permissions to write to the database");
                    }
                }
                catch (Exception ex)
                {
                    warning = true;
                    builder.AppendLine();
                    builder.AppendLine(command.CommandText);
                    builder.AppendLine();
                    builder.AppendFormat("Warning: Could not execute command. {0}", ex.GetExceptionChain());
                }

                 // test if user is backup member
                command.CommandText = string.Format("USE [{0}]; SELECT 1 WHERE IS_MEMBER ('db_owner') = 1 OR IS_MEMBER('db_backupoperator') = 1", EscapeIdentifier(catalog));
                try
                {
                    // Same pattern as the write check: no row means neither db_owner nor
                    // db_backupoperator membership.
                    var result = command.ExecuteScalar();
                    if (result == null || result is DBNull || (int)result != 1)
                    {
                        warning = true;
                        builder.AppendLine();
                        builder.AppendLine(command.CommandText);
                        builder.AppendLine();
                        builder.Append("Warning: The alrora user does not have sufficient permissions to backup database");
                    }
                }
                catch (Exception ex)
                {
                    warning = true;
                    builder.AppendLine();
                    builder.AppendLine(command.CommandText);
                    builder.AppendLine();
                    builder.AppendFormat("Warning: Could not execute command. {0}", ex.GetExceptionChain());
                }

                // test if user has the VIEW SERVER STATE permission
                command.CommandText = "select COUNT(*) FROM fn_my_permissions (NULL, 'SERVER') where permission_name in ('VIEW SERVER STATE')";
                try
                {
                    // COUNT(*) always returns one integer row, so the cast holds; 0 means the
                    // server permission is missing.
                    var result = (int)command.ExecuteScalar();
                    if (result == 0)
                    {
                        warning = true;
                        builder.AppendLine();
                        builder.AppendLine(command.CommandText);
                        builder.AppendLine();
                        builder.AppendLine("Warning: Missing required SERVER permission 'VIEW SEVER STATE' which is required for database backup");
                    }
                }
                catch (Exception ex)
                {
                    warning = true;
                    builder.AppendLine();
                    builder.AppendLine(command.CommandText);
                    builder.AppendLine();
                    builder.AppendLine("Warning: ");
                    builder.Append(ex.GetExceptionChain());
                }

                // test that the login has a valid user in MSDB
                command.CommandText = "SELECT COUNT(*) FROM msdb.dbo.log_shipping_primary_databases";
                try   
                {
                    // Only whether the query runs matters; the count itself is ignored, and a
                    // failure means the login cannot read that msdb table.
                    command.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    warning = true;
                    builder.AppendLine();
                    builder.AppendLine(command.CommandText);
                    builder.AppendLine();
                    builder.AppendLine(ex.GetExceptionChain());
                    builder.AppendLine();
                    builder.Append("Warning: Alrora user is must have at least the db_datareader role in the database msdb in order to perform the backup.");
                }

                // Assigned on every path through the method, so callers can always read the text.
                error = builder.ToString();
                return !warning;
            }
        }

        /// <summary>
        /// Adds a login to a fixed server role through sp_addsrvrolemember, after expanding a
        /// leading dot to the machine name.
        /// </summary>
        public void AssignServerRole(string account, string role)
        {
            if (account.StartsWith("."))
                account = Environment.MachineName + account.Substring(1);

            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                // Both values are placed in quoted literals with single quotes doubled.
                new SqlCommand(string.Format(@"exec sp_addsrvrolemember '{0}', '{1}'
", EscapeLiteral(account), EscapeLiteral(role)), sqlConnection)
                    .ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets up a login for the service: creates the login, grants two server permissions, maps
        /// it to the database as db_owner unless it already owns it, and maps it to msdb as
        /// db_datareader. Each step runs through Run so later steps still execute after a failure.
        /// The login "sa" is skipped entirely, in any letter case.
        /// </summary>
        public void AddAlroraUser(string database, string login, string password)
        {
            // Case-insensitive, so "SA" and "Sa" are skipped too.
            if (string.Compare(login, "sa", StringComparison.OrdinalIgnoreCase) == 0)
                return;
			
            // equivalent of service accounts
            using (var connection = new SqlConnection(m_ConnectionString))
            {
                var builder = new StringBuilder();
                connection.Open();

                // This overload opens its own connection, separate from the one used by the steps
                // below.
                Run(builder, "CREATE LOGIN", () => CreateLogin(login, password));

                // create a login with server roles
                Run(builder, "GRANTING VIEW SERVER STATE", () => GrantServerRole(connection, login, "VIEW SERVER STATE"));
                // GrantServerRole puts the permission text into the GRANT statement as given.
                Run(builder, "GRANTING VIEW ANY DEFINITION", () => GrantServerRole(connection, login, "VIEW ANY DEFINITION"));

                // add to db_owner - but only if they are not the DBO
                if (!IsDboUser(database, login))
                    Run(builder, string.Format("ADDING USER TO '{0}' WITH ROLE db_owner", database), () => AddDatabaseUser(connection, database, login, "db_owner"));

                // Taken before the msdb step, so a failure only in the msdb mapping does not
                // throw; if an earlier step failed, the thrown message still includes any msdb
                // failure too.
                var errorOccurred = builder.Length > 0;

                // add to db_datareader since need to check last backup date progress etc 
                Run(builder, "ADDING USER TO 'msdb' WITH ROLE db_datareader", () => AddDatabaseUser(connection, "msdb", login, "db_datareader"));

                // All collected messages go into one exception, for example the CREATE LOGIN and
                // db_owner failures together.
                if (errorOccurred)
                {
                    throw new Exception(builder.ToString());
                }
            }
        }

        /// <summary>
        /// Runs one step and turns any exception into text in builder; a blank line separates
        /// entries, so a non-empty builder means at least one step failed.
        /// </summary>
        private void Run(StringBuilder builder, string description, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Only later entries get a leading blank line, so the text never starts with one.
                if (builder.Length > 0)
                    builder.AppendLine();
                builder.AppendLine(description);
                builder.Append(ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Removes the service login: the user in the target database, then the user in msdb, then
        /// the server login, all on one connection. "sa" is skipped.
        /// </summary>
        public void DropAlroraUser(string database, string login)
        {
            if (string.Compare(login, "sa", StringComparison.OrdinalIgnoreCase) == 0)
                return;

            using (var connection = new SqlConnection(m_ConnectionString))
            {
                connection.Open();

                // Each DropUser issues USE for its database, so the connection's database changes
                // between these calls; DropLogin works at server level, where that does not
                // matter.
                DropUser(connection, database, login);
                DropUser(connection, "msdb", login);
                DropLogin(connection, login);
            }
        }

        /// <summary>
        /// Opens a connection and adds the login to each listed database role.
        /// </summary>
        public void AddDatabaseRoles(string database, string login, params string[] roles)
        {
            using (var connection = new SqlConnection(m_ConnectionString))
            {
                connection.Open();

                AddDatabaseRoles(connection, database, login, roles);
            }
        }

        /// <summary>
        /// Roles are applied in the given order; an error on one throws and leaves the rest
        /// unapplied. A null array does nothing, and an empty one runs no statements.
        /// </summary>
        public void AddDatabaseRoles(SqlConnection connection, string database, string login, params string[] roles)
        {
            if (roles == null)
                return;

            foreach (var role in roles)
            {
                // USE is repeated per role, so the database is selected even on the first pass;
                // role and login are passed as bracketed names with "]" doubled.
                new SqlCommand(string.Format("USE [{0}]; exec sp_addrolemember [{1}], [{2}]", EscapeIdentifier(database), EscapeIdentifier(role), EscapeIdentifier(login)), connection)
                    .ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The permission text is inserted unbracketed, so it must already be a permission name
        /// such as VIEW SERVER STATE; only the login is escaped.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "The values are not from user input.")]
        private void GrantServerRole(SqlConnection connection, string login, string role)
        {
            // USE master switches the caller's connection to master, and later statements on it
            // stay there until another USE.
            new SqlCommand(string.Format(@"USE master;
GRANT {0} TO [{1}]", role, EscapeIdentifier(login)), connection).ExecuteNonQuery();
        }

        /// <summary>
        /// Maps a login into a database and adds the given roles, skipping "sa" and logins that
        /// already own the database.
        /// </summary>
        public void AddDatabaseUser(string database, string login, params string[] roles)
        {
            if (string.Compare(login, "sa", StringComparison.OrdinalIgnoreCase) == 0)
                return;

            using (var connection = new SqlConnection(m_ConnectionString))
            {
                connection.Open();
                // The dbo check issues a USE, so the connection is already in the target database
                // afterwards.
                if (IsDboUser(connection, database, login))
                    return;

                // No roles are passed here, so the private overload adds none and the roles are
                // applied by the next line.
                AddDatabaseUser(connection, database, login);
                AddDatabaseRoles(connection, database, login, roles);
            }
        }

        /// <summary>
        /// Returns the database role names held by a principal with this name in the administrative
        /// connection's default database, since the query has no USE; "sa" always yields db_owner
        /// without querying.
        /// </summary>
        public List<string> GetUsersRoles(string login)
        {
            // A new list per call, holding the single entry db_owner.
            if (string.Compare(login, "sa", StringComparison.OrdinalIgnoreCase) == 0)
                return new List<string> { "db_owner" };

            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                var command = sqlConnection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Joins role membership to the principal table twice, once for the role and once
                // for the member, and filters on the member's name.
                command.CommandText = string.Format(@"select rp.name as database_role from sys.database_role_members drm
join sys.database_principals rp on drm.role_principal_id = rp.principal_id
join sys.database_principals mp on drm.member_principal_id = mp.principal_id
where mp.name = '{0}'", EscapeLiteral(login));
                
                // An unknown name gives an empty list, not null.
                using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
                {
                    var list = new List<string>();
                    while (reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                    return list;
                }
            }
        }
        #region Helper methods
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal; for example O'Brien
        /// becomes O''Brien. Null stays null, which string.Format writes as nothing.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles "]" so a value can sit inside square brackets; for example a]b becomes a]]b
        /// inside [a]]b].
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Maps a login to a database user unless the login already owns the database: when a user
        /// with that name exists it is re-linked to the login with ALTER USER, otherwise it is
        /// created with default schema dbo. Roles are added afterwards on the same connection.
        /// </summary>
        private void AddDatabaseUser(SqlConnection connection, string database, string login, params string[] roles)
        {
            // Placeholder {1} is the bracketed name and {2} the quoted name; the owner test uses
            // SID while the existence test uses the user name.
            var rows = new SqlCommand(string.Format(@"USE [{0}];
IF NOT EXISTS(select * from sys.database_principals where sid=SUSER_SID('{2}') AND name = 'dbo')
BEGIN
IF NOT EXISTS(select * from sys.database_principals where name = N'{2}')
CREATE USER [{1}] FOR LOGIN [{1}] WITH DEFAULT_SCHEMA=[dbo]
ELSE ALTER USER [{1}] WITH LOGIN = [{1}]
END", EscapeIdentifier(database), EscapeIdentifier(login), EscapeLiteral(login)), connection).ExecuteNonQuery();

            // With no roles passed, the params array is empty and nothing further runs.
            AddDatabaseRoles(connection, database, login, roles);
        }

        /// <summary>
        /// Returns the name the server gives for the account's SID, or null when the SQL result is
        /// NULL; the account is used as given, with no dot expansion.
        /// </summary>
        public string GetWindowsLoginName(string windowsAccount)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                return new SqlCommand(string.Format(@"SELECT SUSER_SNAME(SUSER_SID('{0}'))", EscapeLiteral(windowsAccount)), sqlConnection).ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Opens a connection and delegates to the overload that builds the CREATE LOGIN statement.
        /// </summary>
        public void CreateLogin(string login, string password)
        {
            using (var connection = new SqlConnection(m_ConnectionString))
            {
                connection.Open();
                CreateLogin(connection, login, password);
            }
        }

        /// <summary>
        /// Maps each server-level permission's type code to its name for the principal with the
        /// given name; an unknown name gives an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetServerPermissions(string user)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                
                sqlConnection.Open();

                var command = sqlConnection.CreateCommand();
                // Class 100 limits the rows to permissions granted on the server itself.
                command.CommandText = string.Format(@"SELECT p.type, p.permission_name FROM sys.server_permissions AS p INNER JOIN sys.server_principals AS grantee_principal ON grantee_principal.principal_id = p.grantee_principal_id
WHERE (p.class = 100)and(grantee_principal.name='{0}')", EscapeLiteral(user));

                using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
                {
                    var dictionary = new Dictionary<string, string>();
                    while (reader.Read())
                    {
                        // Dictionary.Add throws ArgumentException if two rows carry the same type
                        // code.
                        dictionary.Add(reader.GetString(0), reader.GetString(1));
                    }
                    return dictionary;
                }
            }
        }
        /// <summary>
        /// True when some server principal has the SID resolved from the name; a name the server
        /// cannot resolve gives a NULL SID, which matches no row, so the count is 0.
        /// </summary>
        public bool LoginExists(string login)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                var command = sqlConnection.CreateCommand();
                command.CommandText = string.Format("SELECT COUNT(*) from sys.server_principals where sid = SUSER_SID('{0}')", EscapeLiteral(login));
                command.CommandType = CommandType.Text;

                // COUNT returns a row even when nothing matches, so the null branch is a guard
                // only.
                var result = command.ExecuteScalar();
                if (result == null)
                    return false;

                return (int)result > 0;
            }
        }

        /// <summary>
        /// Creates a login unless one with the same SID exists. A name containing a backslash
        /// becomes a Windows login with no password; any other name becomes a SQL login with the
        /// given password. For example ".\svc" on HOST becomes CREATE LOGIN [HOST\svc] FROM
        /// WINDOWS.
        /// </summary>
        public void CreateLogin(SqlConnection connection, string login, string password)
        {
            if (login.StartsWith("."))
                login = Environment.MachineName + login.Substring(1);

            var builder = new StringBuilder();
            // The existence test uses the SID, so a login found under a different spelling of the
            // same account also counts as existing.
            builder.AppendFormat("if not exists (select * from sys.server_principals where sid = SUSER_SID('{1}')) CREATE LOGIN [{0}]", EscapeIdentifier(login), EscapeLiteral(login));
            // The test runs after the dot expansion, so ".\svc" is already "HOST\svc" and counts
            // as a Windows account.
            if (login.IndexOf('\\') >= 0)
            {
                builder.Append(" FROM WINDOWS");
            }
            else
            {
                builder.AppendFormat(" WITH PASSWORD = '{0}'", EscapeLiteral(password));
            }

            new SqlCommand(builder.ToString(), connection).ExecuteNonQuery();
        }

        /// <summary>
        /// Drops the login only when a server principal with its SID exists, after expanding a
        /// leading dot.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropLogin(SqlConnection connection, string login)
        {
            if (login.StartsWith("."))
                login = Environment.MachineName + login.Substring(1);

            new SqlCommand(string.Format(@"if exists (select * from sys.server_principals where sid = SUSER_SID('{1}'))DROP LOGIN [{0}]
", EscapeIdentifier(login), EscapeLiteral(login)), connection).ExecuteNonQuery();
        }

        /// <summary>
        /// Drops the database user with the login's name if one exists; "sa" is skipped and a
        /// leading dot is expanded first. The USE stays in effect on the connection afterwards.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropUser(SqlConnection connection, string database, string login)
        {
            if (string.Compare(login, "sa", StringComparison.OrdinalIgnoreCase) == 0)
                return;

            if (login.StartsWith("."))
                login = Environment.MachineName + login.Substring(1);

            new SqlCommand(string.Format(@"USE [{0}];
IF EXISTS (SELECT * FROM sys.database_principals WHERE name = N'{2}')
DROP USER [{1}]
", EscapeIdentifier(database), EscapeIdentifier(login), EscapeLiteral(login)), connection).ExecuteNonQuery();
        }

        /// <summary>
        /// Opens a connection and reads the server facts through the static overload.
        /// </summary>
        public SqlServerInfo GetSqlServerInfo()
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();
                return GetSqlServerInfo(sqlConnection);
            }
        }

        public static bool IsLimitedSizeDb(string version)
        {
            return version.IndexOf("Express", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Reads machine name, client host name, version, version description and default file
        /// folders in one query. When the server gives no default data path, it falls back to the
        /// registry-based lookup on the same connection.
        /// </summary>
        public static SqlServerInfo GetSqlServerInfo(SqlConnection connection)
        {
            // Result columns follow this select list in order, which the constructor arguments
            // below rely on.
            using (var command = new SqlCommand(@"SELECT SERVERPROPERTY('MachineName'), HOST_NAME(), SERVERPROPERTY('ProductVersion'), @@VERSION, SERVERPROPERTY('InstanceDefaultDataPath'), SERVERPROPERTY('InstanceDefaultLogPath')", connection))
            using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                reader.Read();
                // The first four columns are cast directly and throw if NULL, while the two paths
                // use as, so NULL becomes null.
                var info = new SqlServerInfo((string)reader[0], (string)reader[1], (string)reader[2], (string)reader[3], reader[4] as string, reader[5] as string);
                if (info.DefaultDataDirectory == null)
                {
                    // The reader must be closed before the fallback runs another command on this
                    // connection, because a connection allows only one open reader unless multiple
                    // active result sets are enabled.
                    reader.Close();
                    GetDatabaseDefaultFileLocation2008R2(connection, info);
                }
                return info;
            }
        }

        /// <summary>
        /// Uses DB_ID, which is NULL for an unknown name, so the CASE turns the lookup into 0 or 1.
        /// </summary>
        public bool DatabaseExists(string databaseName)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                var command = sqlConnection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = string.Format(@"SELECT CASE WHEN DB_ID('{0}') IS NULL THEN 0 ELSE 1 END", EscapeLiteral(databaseName));
                return (int) command.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Returns the newest version string from the RoundhousE version table, null when that
        /// table has no rows, and an empty string when anything fails, such as a missing database
        /// or table; DebuggerHidden keeps the debugger from stepping into it.
        /// </summary>
        [DebuggerHidden]
        public string GetRoundHouseVersion(string databaseName)
        {
            try
            {
                using (var sqlConnection = new SqlConnection(m_ConnectionString))
                {
                    sqlConnection.Open();

                    // ChangeDatabase throws for an unknown database, which lands in the catch
                    // below.
                    sqlConnection.ChangeDatabase(databaseName);

                    var command = sqlConnection.CreateCommand();
                    command.CommandType = CommandType.Text;
                    command.CommandText = @"SELECT TOP 1 version FROM [RoundhousE].[Version] ORDER BY id DESC";
                    // ORDER BY id DESC with TOP 1 picks the row with the highest id as the current
                    // version.
                    return command.ExecuteScalar() as string;
                }
            }
            catch
            {}

            // Reached only after an exception, so an empty string means failure while null means
            // an empty table.
            return string.Empty;
        }



        #region Drop all

        /// <summary>
        /// Walks a cursor over the user stored procedures of the connection's current database and
        /// drops each one with dynamic SQL; P and PC cover T-SQL and CLR procedures.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropAllStoredProcedures(SqlConnection sqlConnection)
        {
            using (var command = new SqlCommand(@"declare @procName varchar(500), cur cursor
for select [name] from sys.objects where is_ms_shipped = 0 AND type in (N'P', N'PC')
open cur
fetch next from cur into @procName
while @@fetch_status = 0
begin
    exec('drop procedure ' + @procName)
    fetch next from cur into @procName
end
close cur
deallocate cur
", sqlConnection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Same cursor pattern for user functions: scalar, inline, table-valued and the two CLR
        /// kinds listed.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropAllFunctions(SqlConnection sqlConnection)
        {
            using (var command = new SqlCommand(@"declare @procName varchar(500), cur cursor
for select [name] from sys.objects where is_ms_shipped = 0 AND type in (N'FN', N'IF', N'TF', N'FS', N'FT')
open cur
fetch next from cur into @procName
while @@fetch_status = 0
begin
    exec('drop function ' + @procName)
    fetch next from cur into @procName
end
close cur
deallocate cur
", sqlConnection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Same cursor pattern over sys.triggers, skipping triggers shipped with the server.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropAllTriggers(SqlConnection sqlConnection)
        {
            using (var command = new SqlCommand(@"declare @procName varchar(500), cur cursor
for select [name] from sys.triggers where is_ms_shipped = 0
open cur
fetch next from cur into @procName
while @@fetch_status = 0
begin
    exec('drop trigger ' + @procName)
    fetch next from cur into @procName
end
close cur
deallocate cur
", sqlConnection))
                command.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Same cursor pattern over user-defined assemblies.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "")]
        private void DropAllAssemblies(SqlConnection sqlConnection)
        {
            using (var command = new SqlCommand(@"declare @procName varchar(500), cur cursor
for select [name] from sys.assemblies where is_user_defined = 1
open cur
fetch next from cur into @procName
while @@fetch_status = 0
begin
    exec('drop assembly ' + @procName)
    fetch next from cur into @procName
end
close cur
deallocate cur
", sqlConnection))
                command.ExecuteNonQuery();
        }
        #endregion

        #region Lock helpers
        /// <summary>
        /// Tries once to take an exclusive application lock named lockName, owned by the session,
        /// with timeout 0 so it does not wait. Returns true when granted and false when another
        /// session holds it. The lock stays until ReleaseMigrationLock runs on the same connection
        /// or that session ends.
        /// </summary>
        private bool AcquireMigrationLock(SqlConnection connection, string lockName)
        {
            using(var command = new SqlCommand("sp_getapplock", connection)
            {
                CommandType = CommandType.StoredProcedure,
            })
            {
                command.Parameters.Add("@Resource", SqlDbType.NVarChar, 255).Value = lockName;
                command.Parameters.Add("@LockMode", SqlDbType.NVarChar, 32).Value = "Exclusive";
                command.Parameters.Add("@LockOwner", SqlDbType.NVarChar, 32).Value = "Session";
                // Timeout 0 makes sp_getapplock return at once instead of waiting for the lock.
                command.Parameters.Add("@LockTimeout", SqlDbType.Int).Value = 0;
                command.Parameters.Add("@DbPrincipal", SqlDbType.NVarChar, 128).Value = "public";
                // The procedure's status comes back through the return value parameter, not a
                // result set.
                var status = command.Parameters.Add("@ReturnValue", SqlDbType.Int);
                status.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                // sp_getapplock returns 0 or 1 when the lock is granted and a negative code
                // otherwise, so any value of 0 or more means success.
                return (int)command.Parameters["@ReturnValue"].Value >= 0;
            }
        }

        /// <summary>
        /// Releases the session-owned lock; it must run on the same connection that took it, since
        /// session locks belong to that session.
        /// </summary>
        private static void ReleaseMigrationLock(SqlConnection connection, string lockName)
        {
            using(var command = new SqlCommand("sp_releaseapplock", connection)
            {
                CommandType = CommandType.StoredProcedure,
            })
            {
                command.Parameters.Add("@Resource", SqlDbType.NVarChar, 255).Value = lockName;
                command.Parameters.Add("@LockOwner", SqlDbType.NVarChar, 32).Value = "Session";
                command.Parameters.Add("@ReturnValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
            }
        }
        #endregion

        /// <summary>
        /// Makes the account the owner of the database, after expanding a leading dot, but only
        /// when the account has no user in that database, since SQL Server refuses to give
        /// ownership to a login that is already mapped to a user there.
        /// </summary>
        private void ChangeDatabaseOwner(SqlConnection connection, string database, string windowsAccount)
        {
            if (windowsAccount.StartsWith("."))
                windowsAccount = Environment.MachineName + windowsAccount.Substring(1);

            // The three-part name lets the check read the target database's principals without a
            // USE.
            new SqlCommand(string.Format(@"if not exists (select * from [{0}].sys.database_principals where sid=SUSER_SID('{2}'))
ALTER AUTHORIZATION ON DATABASE::[{0}] TO [{1}]
", EscapeIdentifier(database), EscapeIdentifier(windowsAccount), EscapeLiteral(windowsAccount)), connection).ExecuteNonQuery();
        }

        /// <summary>
        /// Turns on Service Broker unless it is already enabled. WITH ROLLBACK IMMEDIATE ends other
        /// sessions' work so the ALTER can get exclusive access, and timeoutInSeconds bounds how
        /// long the command may run.
        /// </summary>
        public void EnableServiceBroker(string databaseName, int timeoutInSeconds)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                new SqlCommand(string.Format(@"if NOT EXISTS(select * from sys.databases where name = '{1}' AND is_broker_enabled = 1)
ALTER DATABASE [{0}] SET ENABLE_BROKER WITH ROLLBACK IMMEDIATE;", EscapeIdentifier(databaseName), EscapeLiteral(databaseName)), sqlConnection)
                    {
                        // Applies to this one statement only; other commands use the default
                        // timeout.
                        CommandTimeout = timeoutInSeconds
                    }
                    .ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the database's is_broker_enabled flag; an unknown database gives no row, so the
        /// result is false, the same as a disabled broker.
        /// </summary>
        public bool? IsServiceBrokerEnabled(string databaseName)
        {
            using (var sqlConnection = new SqlConnection(m_ConnectionString))
            {
                sqlConnection.Open();

                object result = new SqlCommand(string.Format(@"select is_broker_enabled from sys.databases where name = '{0}'
", EscapeLiteral(databaseName)), sqlConnection).ExecuteScalar();

                // The bit column comes back as bool; null and any other type give false.
                return (result is bool && (bool)result);
            }
        }
        #endregion
    }
}
