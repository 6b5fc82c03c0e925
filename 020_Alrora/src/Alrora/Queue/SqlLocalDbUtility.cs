/*
 * Wraps the SqlLocalDb API and plain SQL commands to manage a LocalDB instance chosen by name:
 * starting, stopping and sharing it, reading its state, attaching and detaching database files,
 * granting sysadmin and tuning shutdown. Each call builds what it needs afresh, so no state is
 * kept between calls. Several methods catch errors and return a default such as false instead of
 * throwing. It also checks whether LocalDB version 12.0 is present and whether an installer file
 * matches a stored MD5 hash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlLocalDb;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Queue
{
    /// <summary>
    /// A class for interaction with SQLLocalDb
    /// </summary>
    public class SqlLocalDbUtility
    {
        /// <summary>
        /// Expected installer hash in lowercase hex with no separators, the form
        /// IsValidSqlLocalDb2014Installer builds before comparing.
        /// </summary>
        private const string LocalDbMd5 = "4e3daa9965ce51deab3a3c4c7812be63";

        public const string LocalDb2014Source = "http://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/LocalDB%2064BIT/SqlLocalDB.msi";

        public const string AlroraSqlLocalDbInstanceName = ".\\AlroraV14";

        public static void UnshareInstance(string instanceName)
        {
            SqlLocalDbApi.UnshareInstance(instanceName);
        }

        public static void ShareInstance(string ownerSid, string instanceName, string sharedInstanceName, bool unshareFirst)
        {

            // Any error from unsharing, such as the name not being shared yet, is ignored so
            // sharing still goes ahead, while errors from ShareInstance itself propagate.
            if (unshareFirst)
            {
                try
                {
                    SqlLocalDbApi.UnshareInstance(sharedInstanceName);
                }
                catch
                {
                }
            }

            SqlLocalDbApi.ShareInstance(ownerSid, instanceName, sharedInstanceName);
        }

        public static void StopInstance(string instanceName)
        {
            SqlLocalDbApi.StopInstance(instanceName);
        }

        public static void StartInstance(string instanceName)
        {
            SqlLocalDbApi.StartInstance(instanceName);
        }

        public static SqlLocalDbInstanceInfo GetInstanceState(string instanceName)
        {
            // SharedName starts as the requested name so that, if reading fails, the result still
            // names what was asked for. The method never throws, and on failure the flags stay
            // false and LastError holds the exception.
            var instance = new SqlLocalDbInstanceInfo {SharedName = instanceName};

            var provider = new SqlLocalDbProvider();
            try
            {
                var instanceInfo = provider.GetInstance(instanceName).GetInstanceInfo();
                instance.Name = instanceInfo.Name;
                instance.SharedName = instanceInfo.SharedName;
                instance.Exists = instanceInfo.Exists;
                instance.OwnerSid = instanceInfo.OwnerSid;
                instance.NamedPipe = instanceInfo.NamedPipe;
                instance.IsShared = instanceInfo.IsShared;
                instance.IsRunning = instanceInfo.IsRunning;
            }
            catch (Exception e)
            {
                instance.LastError = e;
            }

            return instance;
        }

        /// <summary>
        /// Any failure, from a missing instance to a refused connection, yields false, so false
        /// covers both lacking the role and not reaching the instance.
        /// </summary>
        public static bool CurrentUserHasSysadminServerRole(string instanceName)
        {
            try
            {
                var provider = new SqlLocalDbProvider();

                var instance = provider.GetInstance(instanceName);

                var connstr = instance.CreateConnection().ConnectionString;

                var provisioner = new DatabaseProvisioner(connstr);

                return provisioner.UserHasServerRole("sysadmin");
            }
            catch
            {
                
            }

            return false;
        }
        
        public static void DetachExistingDatabase(string instanceName, string dbName)
        {
            var provider = new SqlLocalDbProvider();

            var instance = provider.GetInstance(instanceName);

            using (var connection = instance.CreateConnection())
            {
                connection.Open();
                // The second argument skips the UPDATE STATISTICS pass that sp_detach_db otherwise
                // runs before detaching.
                using (var command = new SqlCommand("EXEC sp_detach_db @dbName, 'true';", connection))
                {
                    command.Parameters.AddWithValue("@dbName", (object)dbName ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void AttachExistingDatabase(string instanceName, string file)
        {
            var provider = new SqlLocalDbProvider();

            var instance = provider.GetInstance(instanceName);

            using (var connection = instance.CreateConnection())
            {
                connection.Open();

                // The database is named after the file, so C:\Data\Orders.mdf attaches as Orders.
                // A null path gives a null name, which is sent as DBNull.
                var fileName = Path.GetFileNameWithoutExtension(file);

                using (var command = new SqlCommand("EXEC sp_attach_db @dbName, @fileName;", connection))
                {
                    command.Parameters.AddWithValue("@dbName", (object)fileName ?? DBNull.Value);
                    command.Parameters.AddWithValue("@fileName", (object)file ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static IEnumerable<DatabaseInfo> GetExistingDatabases(string instanceName)
        {
            // As an iterator, nothing here runs until enumeration starts, and the connection then
            // stays open until the caller finishes or disposes the enumerator.
            var provider = new SqlLocalDbProvider();
            
            var instance = provider.GetInstance(instanceName);

            using (var connection = instance.CreateConnection())
            {
                connection.Open();
                // Each row is one file of the instance, filtered by a fixed physical-name pattern,
                // and name is the file's logical name as sys.master_files reports it.
                using (var command = new SqlCommand("SELECT name, physical_name FROM sys.master_files where physical_name like '%\\ELDETOR_AlroraLDb%.mdf'", connection))
                {
                    var dr = command.ExecuteReader();
                    while (dr.Read())
                    {
                        yield return new DatabaseInfo {Name = dr.GetString(0), PathofMdfFile = dr.GetString(1)};
                    }
                }
            }
        }


        public static void SetLocalDbSysAdminPermissions(UserAccountInfo account, string instanceName)
        {
            // 0. Get the Local User Account
            var currentIdentity = WindowsIdentity.GetCurrent();

            if (currentIdentity == null)
            {
                throw new Exception("Failed to get the current identity");
            }
            
            // 2. Assign Access
            var provider = new SqlLocalDbProvider();

            var instance = provider.GetInstance(instanceName);

            // The identity is read before impersonating, so the login created is the process's own
            // Windows user, while the connection is opened under the given account and the
            // commands run with its rights.
            using (LogonUtility.ImpersonateUser(account.FullAccountName, account.PlainTextPassword, LogonUtility.LogonTypes.LOGON32_LOGON_INTERACTIVE))
            {
                using (var connection = instance.CreateConnection())
                {
                    // From here both steps swallow their errors, so the method returns normally
                    // even if nothing was granted. Failures before this point, in getting the
                    // instance, impersonating or opening the connection, propagate.
                    connection.Open();

                    // This may already exist!
                    try
                    {
                        // Doubling each closing bracket keeps the name inside the bracketed
                        // identifier, so DOM\a]b becomes [DOM\a]]b].
                        using (var command = new SqlCommand(String.Format("CREATE LOGIN [{0}] FROM WINDOWS;GRANT CONNECT TO [{0}]", currentIdentity.Name.Replace("]", "]]")), connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception)
                    {
                        //couldn't create login/grant connect. probably already exists.
                    }

                    
                    // add login to sysadmin fixed server role
                    try
                    {
                        using (var command = new SqlCommand("exec sp_addsrvrolemember @loginName, sysadmin", connection))
                        {
                            command.Parameters.AddWithValue("@loginName", currentIdentity.Name);
                            command.ExecuteNonQuery();
                        }                        
                    }
                    catch (Exception)
                    {
                        //can't assign role. user may not have permissions, or login may not have existed.
                    }
                }
            }
        }

        public static bool IsLocal2014Installed
        {
            get
            {
                try
                {
                    // Any exception from the API, such as LocalDB not being installed at all,
                    // reads as not installed.
                    var versionInfo = SqlLocalDbApi.GetVersionInfo("12.0");
                    return versionInfo != null && versionInfo.Exists;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool IsValidSqlLocalDb2014Installer(string path)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(path))
                {
                    // BitConverter gives upper-case bytes joined by dashes, so AB-01 becomes ab01
                    // to match the stored form. A missing file throws from File.OpenRead.
                    var md5Source = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();

                    return md5Source == LocalDbMd5;
                }
            }
        }

        public static void SetLocalDbNoAutoShutdown(string instanceName)
        {
            var provider = new SqlLocalDbProvider();
            var instance = provider.GetInstance(instanceName);
            using (var connection = instance.CreateConnection())
            {
                // A failure to open the connection propagates, and only the configuration steps
                // below are guarded.
                connection.Open();
                //Allow configuration of advanced options
                try
                {
                    // The advanced option can be changed only once advanced options are shown, so
                    // this must run first, and if it fails the timeout step is skipped.
                    using (
                        var command = new SqlCommand("sp_configure 'show advanced options', 1;RECONFIGURE;", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    //Set instance timeout to max
                    using (
                        var command = new SqlCommand("sp_configure 'user instance timeout', 65535;", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {
                    //fail either we are on a newer version of SQL or we don't have permission...moving on                    
                }
            }
        }
    }
}
