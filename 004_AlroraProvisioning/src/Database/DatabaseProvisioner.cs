/*
 * Provisions and inspects SQL Server databases, logins, users and roles by building T-SQL text and
 * running it over short-lived connections. Each public method opens its own connection from one
 * server-level connection string and runs one or more commands. Some public methods take the
 * caller's open connection instead, and private helpers share that connection, so a multi-step
 * operation runs in one session. Values are put into the SQL text through EscapeLiteral or
 * EscapeIdentifier rather than parameters. Account names that begin with "." have that dot
 * replaced by the local machine name before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;
using Alrora.Core;

namespace Alrora.Provisioning.Database {
    /// <summary>
    /// Holds only the administrator connection string, so an instance carries no per-call state
    /// beyond it.
    /// </summary>
    public class DatabaseProvisioner {
        /// <summary>
        /// Server-level connection string with InitialCatalog cleared; every connection this class
        /// opens uses it.
        /// </summary>
        private readonly string m_ConnectionString;

        /// <summary>
        /// Clearing InitialCatalog means connections land in the login's default database, so
        /// commands that need a specific database switch with USE or ChangeDatabase themselves.
        /// </summary>
        public DatabaseProvisioner( string serverAdminConnectionString )  {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder( serverAdminConnectionString ) { InitialCatalog = string.Empty };
            m_ConnectionString = builder.ToString();
        }

        /// <summary>
        /// Returns the normalized string from the constructor, with InitialCatalog cleared.
        /// </summary>
        public string AdministratorConnectionString {
            get { return m_ConnectionString; }
        }

        /// <summary>
        /// Returns false without changing anything when the catalog already exists, and true after
        /// creating it and setting simple recovery. Paths are folders; file names are derived from
        /// the catalog name.
        /// </summary>
        public bool CreateDatabase( string catalogName, bool hasIndexFileGroup, string databasePath = null, string indexPath = null, string logPath = null ) {
            using ( SqlConnection macDbConnection = new SqlConnection( m_ConnectionString ) ) {
                macDbConnection.Open();

                SqlCommand command =
                    new SqlCommand(
                        string.Format(
                            "SELECT name FROM sys.databases WHERE name = N'{0}'", EscapeLiteral( catalogName ) ), macDbConnection );
                // ExecuteScalar yields null when no row matches, so a non-null name means the
                // database already exists.
                string databaseName = command.ExecuteScalar() as string;
                if ( databaseName != null ) {
                    return false;
                }

                SqlServerInfo sqlServerInfo = GetSqlServerInfo( macDbConnection );

                // An empty or null data path falls back to the server's default data folder, which
                // may come from the registry fallback in GetSqlServerInfo.
                if ( string.IsNullOrEmpty( databasePath ) ) {
                    databasePath = sqlServerInfo.DefaultDataDirectory;
                }
                if ( databasePath == null ) {
                    throw new Exception( "Could not determine location of database files." );
                }

                // Index and log folders default to the data folder only when they are null; an
                // empty string is passed through as given.
                if ( indexPath == null ) {
                    indexPath = databasePath;
                }
                if ( logPath == null ) {
                    logPath = databasePath;
                }

                // Placeholders: {0} is the bracketed identifier, {1} to {3} are the data, index
                // and log folders, {4} is the escaped name used in file names and the existence
                // check. For catalog "Sales" in "D:\Data" this yields D:\Data\Sales.mdf,
                // D:\Data\Sales_Index.ndf and D:\Data\Sales_log.ldf.
                StringBuilder commandBuilder = new StringBuilder( "IF NOT EXISTS (SELECT name FROM sys.databases WHERE name = N'{4}')" +
                                                                  "CREATE DATABASE [{0}] ON PRIMARY\n" +
                                                                  "(NAME = [{0}], FILENAME = '{1}\\{4}.mdf' , SIZE = 50MB , MAXSIZE = UNLIMITED, FILEGROWTH = 100MB )\n" );
                // The extra INDEX filegroup must be appended before LOG ON, because CREATE
                // DATABASE expects all data files ahead of the log clause.
                if ( hasIndexFileGroup ) {
                    commandBuilder.Append( 
                                                                  ", FILEGROUP [INDEX]\n" +
                                                                  "(NAME = [{0}_Index], FILENAME = '{2}\\{4}_Index.ndf' , SIZE = 50MB , MAXSIZE = UNLIMITED, FILEGROWTH = 100MB )\n" );
                }
                commandBuilder.Append(
                                                                  "LOG ON(NAME = [{0}_log], FILENAME = '{3}\\{4}_log.ldf' , SIZE = 20MB , MAXSIZE = UNLIMITED , FILEGROWTH = 10%)" );

                command = new SqlCommand( string.Format( commandBuilder.ToString(),
                      EscapeIdentifier( catalogName ), EscapeLiteral( databasePath ), EscapeLiteral( indexPath ), EscapeLiteral( logPath ), EscapeLiteral( catalogName ) ), macDbConnection );
                command.ExecuteNonQuery();

                // Runs after creation on the same connection; simple recovery lets log space be
                // reused at checkpoints without log backups.
                command = new SqlCommand( string.Format( "ALTER DATABASE [{0}] SET RECOVERY SIMPLE",
                      EscapeIdentifier( catalogName ) ), macDbConnection );
                command.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// Does nothing when the database is absent. Setting SINGLE_USER WITH ROLLBACK IMMEDIATE
        /// first rolls back and disconnects other sessions, since DROP DATABASE fails while the
        /// database is in use.
        /// </summary>
        public void DropDatabase( string catalogName ) {
            using ( SqlConnection macDbConnection = new SqlConnection( m_ConnectionString ) ) {
                macDbConnection.Open();
                SqlCommand command =
                    new SqlCommand(
                        string.Format(
                            "IF EXISTS (SELECT name FROM sys.databases WHERE name = N'{1}') BEGIN\n" +
                            "ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE\n" +
                            "DROP DATABASE [{0}]\n" +
							"END", EscapeIdentifier( catalogName ), EscapeLiteral( catalogName ) ), macDbConnection );
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Uses the supplied connection string, not the administrator one. It succeeds silently and
        /// lets any open or query failure propagate, so callers detect a bad login by catching.
        /// </summary>
        public void TestLogin( string connectionString )  {
            using ( SqlConnection db = new SqlConnection( connectionString ) )  {
                db.Open();
                SqlCommand command = db.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT 1";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fills the info object's default data and log folders from registry values when
        /// SERVERPROPERTY gave none. If the DefaultData or DefaultLog value is missing, isnull
        /// falls back to the folder of the startup arguments. The substrings drop the first two
        /// characters and cut at the last backslash, so a value like "xxC:\Data\master.mdf" becomes
        /// "C:\Data".
        /// </summary>
        private static void GetDatabaseDefaultFileLocation2008R2( SqlConnection connection, SqlServerInfo info )  {
            SqlCommand command =
                new SqlCommand( @"declare @DefaultData nvarchar(512)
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
", connection );
            using ( SqlDataReader r = command.ExecuteReader( CommandBehavior.SingleRow ) ) {
                // The query always returns exactly one row of two columns, so Read is not checked;
                // a NULL column becomes null through the as-cast.
                r.Read();
                info.DefaultDataDirectory = r[ 0 ] as string;
                info.DefaultLogDirectory = r[ 1 ] as string;
            }
        }

        /// <summary>
        /// Reports whether the server lets this connection impersonate the login. Opening the
        /// connection is outside the try, so connection failures still throw, while any failure of
        /// EXECUTE AS itself yields false.
        /// </summary>
        public bool CanExecuteAs( string windowsAccount )  {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) )  {
                db.Open();

                // For example ".\svc" becomes "HOST\svc" on a machine named HOST; the same rewrite
                // appears in most account-taking methods here.
                if ( windowsAccount.StartsWith( "." ) ) {
                    windowsAccount = Environment.MachineName + windowsAccount.Substring( 1 );
                }

                try  {
                    SqlCommand execAs = new SqlCommand( string.Format(
                                                              "EXECUTE AS LOGIN = '{0}';\n" +
                                                              "REVERT;", EscapeLiteral( windowsAccount ) ), db );
                    execAs.ExecuteNonQuery();
                    return true;
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Returns null when the server cannot resolve the account, because SUSER_SID then yields
        /// NULL and the as-cast turns DBNull into null.
        /// </summary>
        public byte[] GetAccountSid( string windowsAccount )  {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                if ( windowsAccount.StartsWith( "." ) ) {
                    windowsAccount = Environment.MachineName + windowsAccount.Substring( 1 );
                }
                db.Open();
                SqlCommand command = new SqlCommand( string.Format(
                                                         "select SUSER_SID('{0}')\n", EscapeLiteral( windowsAccount ) ), db );
                return command.ExecuteScalar() as byte[];
            }
        }

        public void DropLogin( string windowsAccount ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                DropLogin( db, windowsAccount );
            }
        }

        public void ChangeDatabaseOwner( string database, string login ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                ChangeDatabaseOwner( db, database, login );
            }
        }

        /// <summary>
        /// Passing no account makes IS_SRVROLEMEMBER test the login of the administrator connection
        /// itself.
        /// </summary>
        public bool UserHasServerRole( string role ) {
            return UserHasServerRole( null, role );
        }

        public bool IsDboUser( string database, string windowsAccount ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                return IsDboUser( db, database, windowsAccount );
            }
        }

        /// <summary>
        /// The USE switches the caller's connection to that database, and it stays there after
        /// return. The count is 1 only when the account's SID maps to the dbo user, so the owner
        /// login counts as dbo even without a separate user.
        /// </summary>
        public bool IsDboUser( SqlConnection connection, string database, string windowsAccount ) {
            SqlCommand command = new SqlCommand( string.Format( @"USE [{0}]
select COUNT(*) from sys.database_principals where sid=SUSER_SID('{1}') AND name = 'dbo'", EscapeIdentifier( database ), EscapeLiteral( windowsAccount ) ), connection );
            object result = command.ExecuteScalar();
            return result is int && (int)result == 1;
        }

        /// <summary>
        /// Only an int result of 1 gives true; 0 (not a member) and NULL (unknown role or account)
        /// both give false.
        /// </summary>
        public bool UserHasServerRole( string windowsAccount, string role ) {
            StringBuilder python = new StringBuilder();
            python.AppendFormat( "SELECT IS_SRVROLEMEMBER(N'{0}'", EscapeLiteral( role ) );
            if ( !string.IsNullOrWhiteSpace( windowsAccount ) ) {
                if ( windowsAccount.StartsWith( "." ) ) {
                    windowsAccount = Environment.MachineName + windowsAccount.Substring( 1 );
                }
                python.AppendFormat( ", N'{0}'", EscapeLiteral( windowsAccount ) );
            }
            python.Append( ')' );
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();

                SqlCommand cmd = new SqlCommand( python.ToString(), db );
                object testValue = cmd.ExecuteScalar();
                return testValue is int && (int)testValue == 1;
            }
        }

        /// <summary>
        /// Runs a series of permission checks as the login of the administrator connection and
        /// collects a warning for each one that fails rather than stopping at the first. Returns
        /// true only when no check flagged a problem; error then holds an empty string.
        /// </summary>
        public bool HasRequiredServerPermissions( string catalog, out string error ) {
            StringBuilder builder = new StringBuilder();

            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) )  {
                db.Open();
                SqlCommand command = db.CreateCommand();
                command.CommandType = CommandType.Text;
                bool hasProblems = false;

                try  {
                    command.CommandText = string.Format( "USE [{0}]; SELECT 1", EscapeIdentifier( catalog ) );
                } catch ( Exception ex )  {
                    builder.AppendLine( command.CommandText );
                    builder.AppendLine();
                    builder.AppendLine( "Warning: Could not perform a simple select on database" );
                    builder.AppendLine();
                    builder.AppendLine( ex.GetExceptionChain( false ) );
                    hasProblems = true;
                }

                // SELECT 1 WHERE ... returns no row when the condition fails, so ExecuteScalar
                // gives null and the null test below catches it before the int cast.
                command.CommandText = string.Format( "USE [{0}]; SELECT 1 WHERE IS_MEMBER ('db_owner') = 1 OR IS_MEMBER('db_datawriter') = 1", EscapeIdentifier( catalog ) );

                try {
                    object result = command.ExecuteScalar();
                    if ( result == null || result is DBNull || (int)result != 1 ) {
                        hasProblems = true;
                        builder.AppendLine();
                        builder.AppendLine( command.CommandText );
                        builder.AppendLine();
                        builder.Append( "Warning: The alrora user does not have sufficient permissions to write to the database" );
                    }
                } catch ( Exception ex ) {
                    hasProblems = true;
                    builder.AppendLine();
                    builder.AppendLine( command.CommandText );
                    builder.AppendLine();
                    builder.AppendFormat( "Warning: Could not execute command. {0}", ex.GetExceptionChain( false ) );
                }

                command.CommandText = string.Format( "USE [{0}]; SELECT 1 WHERE IS_MEMBER ('db_owner') = 1 OR IS_MEMBER('db_backupoperator') = 1", EscapeIdentifier( catalog ) );

                try {
                    object result = command.ExecuteScalar();
                    if ( result == null || result is DBNull || (int)result != 1 ) {
                        hasProblems = true;
                        builder.AppendLine();
                        builder.AppendLine( command.CommandText );
                        builder.AppendLine();
                        builder.Append( "Warning: The alrora user does not have sufficient permissions to backup database" );
                    }
                } catch ( Exception ex ) {
                    hasProblems = true;
                    builder.AppendLine();
                    builder.AppendLine( command.CommandText );
                    builder.AppendLine();
                    builder.AppendFormat( "Warning: Could not execute command. {0}", ex.GetExceptionChain( false ) );
                }

                // fn_my_permissions lists the effective server permissions of the current login; a
                // count of 0 means VIEW SERVER STATE is not held.
                command.CommandText = "select COUNT(*) FROM fn_my_permissions (NULL, 'SERVER') where permission_name in ('VIEW SERVER STATE')";

                try {
                    int result = (int)command.ExecuteScalar();
                    if ( result == 0 ) {
                        hasProblems = true;
                        builder.AppendLine();
                        builder.AppendLine( command.CommandText );
                        builder.AppendLine();
                        builder.AppendLine( "Warning: Missing required SERVER permission 'VIEW SEVER STATE' which is required for database backup" );
                    }
                } catch ( Exception ex ) {
                    hasProblems = true;
                    builder.AppendLine();
                    builder.AppendLine( command.CommandText );
                    builder.AppendLine();
                    builder.AppendLine( "Warning: " );
                    builder.Append( ex.GetExceptionChain( false ) );
                }

                // The result is ignored; only whether the login can read this msdb table matters,
                // so only an exception counts as a problem.
                command.CommandText = "SELECT COUNT(*) FROM msdb.dbo.log_shipping_primary_databases";
                try {
                    command.ExecuteScalar();
                } catch ( Exception ex ) {
                    hasProblems = true;
                    builder.AppendLine();
                    builder.AppendLine( command.CommandText );
                    builder.AppendLine();
                    builder.AppendLine( ex.GetExceptionChain( false ) );
                    builder.AppendLine();
                    builder.Append( "Warning: Alrora user is must have at least the db_datareader role in the database msdb in order to perform the backup." );
                }


                error = builder.ToString();
                return !hasProblems;
            }
        }

        /// <summary>
        /// sp_addsrvrolemember adds the login to a fixed server role and throws if the login or
        /// role does not exist.
        /// </summary>
        public void AssignServerRole( string account, string role ) {
            if ( account.StartsWith( "." ) ) {
                account = Environment.MachineName + account.Substring( 1 );
            }
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) )  {
                db.Open();
                SqlCommand cmd = new SqlCommand( string.Format(
                                                     "exec sp_addsrvrolemember '{0}', '{1}'\n", EscapeLiteral( account ), EscapeLiteral( role ) ), db );
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets up a login with server state access, db_owner in the target database and
        /// db_datareader in msdb. The "sa" login is skipped entirely. Each step runs through Run,
        /// so one failure does not stop the rest.
        /// </summary>
        public void AddAlroraUser( string database, string login, string password ) {
            if ( string.Compare( login, "sa", StringComparison.OrdinalIgnoreCase ) == 0 ) {
                return;
            }

            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                StringBuilder builder = new StringBuilder();
                db.Open();

                bool hasFailures;

                Run( builder, "CREATE LOGIN", () => CreateLogin( login, password ) );
                Run( builder, "GRANTING VIEW SERVER STATE", () => GrantServerRole( db, login, "VIEW SERVER STATE" ) );
                // This overload opens a second connection. The db_owner user is added only when
                // the login is not already dbo, since dbo cannot also be added as a user.
                if (!IsDboUser(database, login)) {
                    Run(builder, string.Format("ADDING USER TO '{0}' WITH ROLE db_owner", database), () => AddDatabaseUser(db, database, login, "db_owner"));
                }
                // Captured before the msdb step, so a failure there alone is recorded but does not
                // throw; if an earlier step failed, the msdb message is included in the thrown
                // text.
                hasFailures = builder.Length > 0;
                Run( builder, "ADDING USER TO 'msdb' WITH ROLE db_datareader", () => AddDatabaseUser( db, "msdb", login, "db_datareader" ) );
                if ( hasFailures ) {
                    throw new Exception( builder.ToString() );
                }
            }
        }

        /// <summary>
        /// Appends a description and the exception chain for a failed action, with a blank line
        /// between entries, so builder.Length &gt; 0 signals that something failed.
        /// </summary>
        private void Run( StringBuilder builder, string description, Action action ) {
            try {
                action();
            } catch ( Exception ex ) {
                if ( builder.Length > 0 ) {
                    builder.AppendLine();    
                }
                builder.AppendLine( description );
                builder.Append( ex.GetExceptionChain( false ) );
            }
        }

        /// <summary>
        /// Users are dropped from both databases before the login, the reverse of the order
        /// AddAlroraUser creates them.
        /// </summary>
        public void DropAlroraUser( string database, string login ) {
            // The "sa" login is never dropped.
            if ( string.Compare( login, "sa", StringComparison.OrdinalIgnoreCase ) == 0 ) {
                return;
            }
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                DropUser( db, database, login );
                DropUser( db, "msdb", login );
                DropLogin( db, login );
            }
        }

        /// <summary>
        /// Opens its own connection and delegates to the overload taking a connection.
        /// </summary>
        public void AddDatabaseRoles( string database, string login, params string[] roles ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                AddDatabaseRoles( db, database, login, roles );
            }
        }

        /// <summary>
        /// A null array is ignored. Each role becomes its own sp_addrolemember call, with USE
        /// switching the connection to the database each time; a failure stops the remaining roles.
        /// </summary>
        public void AddDatabaseRoles( SqlConnection connection, string database, string login, params string[] roles ) {
            if ( roles == null ) {
                return;
            }
            foreach ( string role in roles ) {
                SqlCommand command = new SqlCommand( string.Format(
                                                         "USE [{0}]; exec sp_addrolemember [{1}], [{2}]", EscapeIdentifier( database ), EscapeIdentifier( role ), EscapeIdentifier( login ) ), connection );
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The permission text is placed in the GRANT as given, for example "VIEW SERVER STATE",
        /// and applied at server scope from master.
        /// </summary>
        private void GrantServerRole( SqlConnection connection, string login, string role ) {
            SqlCommand command = new SqlCommand( string.Format(
                                                     "USE master;\nGRANT {0} TO [{1}]", role, EscapeIdentifier( login ) ), connection );
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Skips "sa" and logins already mapped to dbo, in which case no roles are added either;
        /// otherwise it creates or remaps the user and then adds each role.
        /// </summary>
        public void AddDatabaseUser( string database, string login, params string[] roles ) {
            if ( string.Compare( login, "sa", StringComparison.OrdinalIgnoreCase ) == 0 ) {
                return;
            }
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                if (IsDboUser(db, database, login))
                    return; 

                AddDatabaseUser( db, database, login );
                AddDatabaseRoles( db, database, login, roles );
            }
        }


        /// <summary>
        /// The query reads sys.database_role_members of whichever database the connection lands in,
        /// which is the login's default database because InitialCatalog is cleared. "sa"
        /// short-circuits to a single db_owner entry.
        /// </summary>
        public List<string> GetUsersRoles( string login ) {
            if ( string.Compare( login, "sa", StringComparison.OrdinalIgnoreCase ) == 0 ) {
                return new List<string> { "db_owner" };
            }
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                SqlCommand cmd = db.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = string.Format( @"select rp.name as database_role from sys.database_role_members drm
join sys.database_principals rp on drm.role_principal_id = rp.principal_id
join sys.database_principals mp on drm.member_principal_id = mp.principal_id
where mp.name = '{0}'", EscapeLiteral( login ) );
                // An unmatched login gives an empty list rather than null.
                using ( SqlDataReader reader = cmd.ExecuteReader( CommandBehavior.SingleResult ) ) {
                    List<string> result = new List<string>();
                    while ( reader.Read() ) {
                        result.Add( reader.GetString( 0 ) );
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Placeholders: {0} database, {1} bracketed login, {2} quoted login. The whole block is
        /// skipped when the login already maps to dbo. If a user with the login's name exists,
        /// ALTER USER ... WITH LOGIN remaps it to the login's SID instead of creating a duplicate.
        /// </summary>
        private void AddDatabaseUser( SqlConnection connection, string database, string login, params string[] roles ) {
            string value = string.Format( @"USE [{0}];
IF NOT EXISTS(select * from sys.database_principals where sid=SUSER_SID('{2}') AND name = 'dbo')
BEGIN
IF NOT EXISTS(select * from sys.database_principals where name = N'{2}')
CREATE USER [{1}] FOR LOGIN [{1}] WITH DEFAULT_SCHEMA=[dbo]
ELSE ALTER USER [{1}] WITH LOGIN = [{1}]
END",
                                          EscapeIdentifier( database ),
                                          EscapeIdentifier( login ),
                                          EscapeLiteral( login ) );
            SqlCommand cmd = new SqlCommand( value, connection );
            cmd.ExecuteNonQuery();
            AddDatabaseRoles( connection, database, login, roles );
        }

        /// <summary>
        /// Passing the account through SUSER_SID and back through SUSER_SNAME returns the name as
        /// the server stores it; the result is null when the account cannot be resolved.
        /// </summary>
        public string GetWindowsLoginName( string windowsAccount ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                SqlCommand cmd = new SqlCommand( string.Format(
                                                     "SELECT SUSER_SNAME(SUSER_SID('{0}'))", EscapeLiteral( windowsAccount ) ), db );
                return cmd.ExecuteScalar() as string;
            }
        }

        public void CreateLogin( string login, string password ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                CreateLogin( db, login, password );
            }
        }


        /// <summary>
        /// Keys are the permission type codes and values the permission names. Class 100 restricts
        /// rows to server-scope permissions. Dictionary.Add throws ArgumentException if two rows
        /// share a type code.
        /// </summary>
        public Dictionary<string, string> GetServerPermissions( string user ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();

                SqlCommand command = db.CreateCommand();
                command.CommandText = string.Format(
                    @"SELECT p.type, p.permission_name FROM sys.server_permissions AS p INNER JOIN sys.server_principals AS grantee_principal ON grantee_principal.principal_id = p.grantee_principal_id
WHERE (p.class = 100)and(grantee_principal.name='{0}')", EscapeLiteral( user ) );
                using ( SqlDataReader reader = command.ExecuteReader( CommandBehavior.SingleResult ) ) {
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    while ( reader.Read() ) {
                        dict.Add( reader.GetString( 0 ), reader.GetString( 1 ) );
                    }
                    return dict;
                }
            }
        }

        /// <summary>
        /// Matches by SID, so a Windows account is found under any spelling the server resolves to
        /// the same SID.
        /// </summary>
        public bool LoginExists( string login ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                SqlCommand command = db.CreateCommand();
                command.CommandText = string.Format( "SELECT COUNT(*) from sys.server_principals where sid = SUSER_SID('{0}')", EscapeLiteral( login ) );
                command.CommandType = CommandType.Text;
                object result = command.ExecuteScalar();
                if ( result == null )
                    return false;
                return ( (int)result ) > 0;
            }
        }

        /// <summary>
        /// Does nothing when a login with the account's SID already exists. A backslash marks a
        /// Windows account, as in "HOST\svc", which is created FROM WINDOWS and ignores the
        /// password; a name like "appuser" becomes a SQL login with that password.
        /// </summary>
        public void CreateLogin( SqlConnection connection, string login, string password ) {
            if ( login.StartsWith( "." ) ) {
                login = Environment.MachineName + login.Substring( 1 );
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat( @"if not exists (select * from sys.server_principals where sid = SUSER_SID('{1}')) CREATE LOGIN [{0}]", EscapeIdentifier( login ), EscapeLiteral( login ) );
            if ( login.IndexOf( '\\' ) >= 0 ) {
                builder.Append( " FROM WINDOWS" );
            } else
                builder.AppendFormat( " WITH PASSWORD = '{0}'", EscapeLiteral( password ) );

            SqlCommand cmd = new SqlCommand( builder.ToString(), connection );
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Guarded by the SID check, so dropping an absent login is a no-op.
        /// </summary>
        private void DropLogin( SqlConnection connection, string login ) {
            if ( login.StartsWith( "." ) ) {
                login = Environment.MachineName + login.Substring( 1 );
            }
            SqlCommand cmd = new SqlCommand( string.Format(
                                                        "if exists (select * from sys.server_principals where sid = SUSER_SID('{1}'))DROP LOGIN [{0}]\n", EscapeIdentifier( login ), EscapeLiteral( login ) ), connection );
            cmd.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Looks the user up by name in the given database, so it drops nothing when the user has
        /// another name. The USE leaves the shared connection in that database, which
        /// DropAlroraUser relies on only through later USE statements.
        /// </summary>
        private void DropUser( SqlConnection connection, string database, string login ) {
            if ( string.Compare( login, "sa", StringComparison.OrdinalIgnoreCase ) == 0 ) {
                return;
            }
            if ( login.StartsWith( "." ) ) {
                login = Environment.MachineName + login.Substring( 1 );
            }

            string value = string.Format( @"USE [{0}];
IF EXISTS (SELECT * FROM sys.database_principals WHERE name = N'{2}')
DROP USER [{1}]
", EscapeIdentifier( database ), EscapeIdentifier( login ), EscapeLiteral( login ) );
            SqlCommand cmd = new SqlCommand( value, connection );
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Opens its own connection and delegates to the static overload.
        /// </summary>
        public SqlServerInfo GetSqlServerInfo() {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                return GetSqlServerInfo( db );
            }
        }

        /// <summary>
        /// The first four columns are cast directly and would throw on NULL. The two default-path
        /// properties use as-casts because they can be NULL, in which case the registry-based
        /// lookup fills both folders.
        /// </summary>
        public static SqlServerInfo GetSqlServerInfo( SqlConnection connection ) {
            SqlCommand command = new SqlCommand( "SELECT SERVERPROPERTY('MachineName'), HOST_NAME(), SERVERPROPERTY('ProductVersion'), @@VERSION, SERVERPROPERTY('InstanceDefaultDataPath'), SERVERPROPERTY('InstanceDefaultLogPath')", connection );
            using ( SqlDataReader reader = command.ExecuteReader( CommandBehavior.SingleRow ) ) {
                reader.Read();
                var result = new SqlServerInfo( (string)reader[ 0 ], (string)reader[ 1 ], (string)reader[ 2 ], (string)reader[ 3 ], reader[ 4 ] as string, reader[ 5 ] as string );
                if ( result.DefaultDataDirectory == null ) {
                    // The reader must be closed before another command runs on the same
                    // connection, since an open reader blocks further commands on it.
                    reader.Close();
                    GetDatabaseDefaultFileLocation2008R2( connection, result );
                }
                return result;
            }
        }

        /// <summary>
        /// Snapshot of server identity and default file folders. The directory setters are internal
        /// so the registry fallback can fill them after construction.
        /// </summary>
        public class SqlServerInfo {
            private readonly Version m_Version;

            public SqlServerInfo( string machineName, string hostName, string version, string versionDescription, string defaultDataPath, string defaultLogPath ) {
                MachineName = machineName;
                HostName = hostName;
                // When the version string does not parse, TryParse leaves m_Version null, so
                // Version can be null.
                Version.TryParse( version, out m_Version );
                VersionDescription = versionDescription;
                DefaultDataDirectory = defaultDataPath;
                DefaultLogDirectory = defaultLogPath;
            }

            public string MachineName { get; private set; }
            public string HostName { get; private set; }
            public Version Version {
                get { return m_Version; }
            }
            public string VersionDescription { get; private set; }
            public string DefaultDataDirectory { get; internal set; }
            public string DefaultLogDirectory { get; internal set; }
        }


        /// <summary>
        /// DB_ID returns NULL for an unknown name, which the CASE turns into 0, so the scalar is
        /// always an int.
        /// </summary>
        public bool DatabaseExists( string databaseName ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                SqlCommand command = db.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = string.Format( "SELECT CASE WHEN DB_ID('{0}') IS NULL THEN 0 ELSE 1 END", EscapeLiteral( databaseName ) );
                return (int)command.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Any failure, such as a missing database or version table, yields an empty string, while
        /// an existing but empty table yields null. DebuggerHidden keeps the debugger from stopping
        /// inside this method.
        /// </summary>
        [DebuggerHidden]
        public string GetRoundHouseVersion( string databaseName ) {
            try {
                using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                    db.Open();
                    db.ChangeDatabase( databaseName );
                    SqlCommand command = db.CreateCommand();
                    command.CommandType = CommandType.Text;
                    command.CommandText = "SELECT TOP 1 version FROM [RoundhousE].[Version] ORDER BY id DESC";
                    return command.ExecuteScalar() as string;
                }
            } catch { 
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs in the connection's current database and drops each user-created procedure found by
        /// the cursor, one dynamic DROP per name; the following three methods use the same cursor
        /// pattern for functions, triggers and user-defined assemblies.
        /// </summary>
        private void DropAllStoredProcedures( SqlConnection sqlConnection ) {
            string text = @"declare @procName varchar(500), cur cursor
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
";

            using ( var command = new SqlCommand( text, sqlConnection ) {
                CommandType = CommandType.Text
            } ) {
                command.ExecuteNonQuery();
            }
        }


        private void DropAllFunctions( SqlConnection sqlConnection ) {
            string text = @"declare @procName varchar(500), cur cursor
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
";

            using ( var command = new SqlCommand( text, sqlConnection ) {
                CommandType = CommandType.Text
            } ) {
                command.ExecuteNonQuery();
            }
        }

        private void DropAllTriggers( SqlConnection sqlConnection ) {
            string text = @"declare @procName varchar(500), cur cursor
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
";

            using ( var command = new SqlCommand( text, sqlConnection ) {
                CommandType = CommandType.Text
            } ) {
                command.ExecuteNonQuery();
            }
        }

        private void DropAllAssemblies( SqlConnection sqlConnection ) {
            string text = @"declare @procName varchar(500), cur cursor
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
";

            using ( var command = new SqlCommand( text, sqlConnection ) {
                CommandType = CommandType.Text
            } ) {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Requests an exclusive application lock owned by the session, so it lasts until released
        /// or until the connection closes. A timeout of 0 returns at once instead of waiting;
        /// sp_getapplock returns 0 or 1 on success and a negative code otherwise.
        /// </summary>
        private bool AcquireMigrationLock( SqlConnection connection, string lockName ) {
            using ( var command = new SqlCommand( "sp_getapplock", connection ) {
                CommandType = CommandType.StoredProcedure
            } ) {
                command.Parameters.Add( "@Resource", SqlDbType.NVarChar, 255 ).Value = lockName;
                command.Parameters.Add( "@LockMode", SqlDbType.NVarChar, 32 ).Value = "Exclusive";
                command.Parameters.Add( "@LockOwner", SqlDbType.NVarChar, 32 ).Value = "Session";
                command.Parameters.Add( "@LockTimeout", SqlDbType.Int ).Value = 0;
                command.Parameters.Add( "@DbPrincipal", SqlDbType.NVarChar, 128 ).Value = "public";
                command.Parameters.Add( "@ReturnValue", SqlDbType.Int ).Direction = ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();

                return (int)command.Parameters[ "@ReturnValue" ].Value >= 0;
            }
        }

        /// <summary>
        /// Must use the same session that acquired the lock, because the lock is owned by the
        /// session.
        /// </summary>
        private static void ReleaseMigrationLock( SqlConnection connection, string lockName ) {
            using ( var command = new SqlCommand( "sp_releaseapplock", connection ) {
                CommandType = CommandType.StoredProcedure
            } ) {
                command.Parameters.Add( "@Resource", SqlDbType.NVarChar, 255 ).Value = lockName;
                command.Parameters.Add( "@ReturnValue", SqlDbType.Int ).Direction = ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The change is skipped when the account already has a principal in that database, because
        /// ALTER AUTHORIZATION fails when the new owner is already a user there.
        /// </summary>
        private void ChangeDatabaseOwner( SqlConnection connection, string database, string windowsAccount ) {
            if ( windowsAccount.StartsWith( "." ) ) {
                windowsAccount = Environment.MachineName + windowsAccount.Substring( 1 );
            }
            var command = new SqlCommand( string.Format(@"if not exists (select * from [{0}].sys.database_principals where sid=SUSER_SID('{1}'))
ALTER AUTHORIZATION ON DATABASE::[{0}] TO [{2}]
", EscapeIdentifier( database ), EscapeLiteral( windowsAccount ), EscapeIdentifier( windowsAccount ) ), connection );
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Only alters the database when the broker is not yet enabled. ROLLBACK IMMEDIATE ends
        /// other sessions so the ALTER can take exclusive access, and the caller's timeout bounds
        /// how long that may take.
        /// </summary>
        public void EnableServiceBroker( string databaseName, int timeoutInSeconds )  {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) )  {
                db.Open();

                var cmd = new SqlCommand( string.Format(
                    "if NOT EXISTS(select * from sys.databases where name = '{0}' AND is_broker_enabled = 1)\n" +
                    "ALTER DATABASE [{1}] SET ENABLE_BROKER WITH ROLLBACK IMMEDIATE;", EscapeLiteral( databaseName ), EscapeIdentifier( databaseName ) ), db ) { CommandTimeout = timeoutInSeconds };
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Yields false both when the database does not exist and when is_broker_enabled is 0.
        /// </summary>
        public bool? IsServiceBrokerEnabled( string databaseName ) {
            using ( SqlConnection db = new SqlConnection( m_ConnectionString ) ) {
                db.Open();
                var cmd = new SqlCommand( string.Format(
                    "select is_broker_enabled from sys.databases where name = '{0}'\n", EscapeLiteral( databaseName ) ), db );
                object result = cmd.ExecuteScalar();
                return result is bool && (bool)result;
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside '...' literals, for example O'Brien becomes
        /// O''Brien; null passes through.
        /// </summary>
        private static string EscapeLiteral( string value ) {
            return value == null ? null : value.Replace( "'", "''" );
        }

        /// <summary>
        /// Doubles closing brackets for use inside [...] identifiers, for example a]b becomes a]]b;
        /// null passes through.
        /// </summary>
        private static string EscapeIdentifier( string value ) {
            return value == null ? null : value.Replace( "]", "]]" );
        }
    }
}
