/*
 * Manages SQL Server LocalDB instances for provisioning: sharing, starting, stopping and
 * inspecting them, attaching, detaching and listing database files, and granting the current
 * Windows identity the sysadmin role. It also checks that LocalDB version 12.0 is present and that
 * an installer file matches a stored MD5 digest. Most methods resolve an instance by name through
 * a new SqlLocalDbProvider, open a connection from it and run one or more statements. Several
 * methods swallow errors, writing them to debug output, storing them or returning false, so
 * callers learn of failure only through the result or later state.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlLocalDb;
using System.Diagnostics;
using Alrora.Share;
using System.Security.Cryptography;
using System.IO;
using System.Data.SqlClient;
using Alrora.Core;
using Alrora.Provisioning.Database;

namespace Alrora.Provisioning
{
    public class SqlLocalDbUtility
    {
        /// <summary>
        /// Lowercase hex MD5 digest that IsValidSqlLocalDb2014Installer compares an installer file
        /// against.
        /// </summary>
        private const string LocalDbMd5 = "4e3daa9965ce51deab3a3c4c7812be63";

        public static void UnshareInstance(string instanceName)
        {
            SqlLocalDbApi.UnshareInstance(instanceName);
        }

        public static void ShareInstance(string ownerSid, string instanceName, string sharedInstanceName, bool unshareFirst)
        {
            // Unsharing the target shared name first is best effort: any error is ignored so the
            // share call below still runs.
            if (unshareFirst)
            {
                try { SqlLocalDbApi.UnshareInstance(sharedInstanceName); }
                catch { }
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
            // SharedName starts as the requested name so a failed lookup still reports which
            // instance was asked for; on success it is replaced with the value LocalDB reports.
            var r = new SqlLocalDbInstanceInfo()
            {
                SharedName = instanceName
            };

            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance;
            ISqlLocalDbInstanceInfo info;

            try
            {
                instance = provider.GetInstance(instanceName);
                info = instance.GetInstanceInfo();
                r.Name = info.Name;
                r.SharedName = info.SharedName;
                r.Exists = info.Exists;
                r.OwnerSid = info.OwnerSid;
                r.NamedPipe = info.NamedPipe;
                r.IsShared = info.IsShared;
                r.IsRunning = info.IsRunning;
            }
            catch (Exception x)
            {
                // A lookup failure is stored in LastError instead of thrown, leaving the remaining
                // fields at their defaults.
                r.LastError = x;
            }

            return r;
        }

        /// <summary>
        /// Checks if the current user have a sysadmin permission on an instance
        /// </summary>        
        public static bool CurrentUserHasSysadminServerRole(string instanceName)
        {
            try
            {
                var provider = new SqlLocalDbProvider();
                SqlLocalDbInstance instance = provider.GetInstance(instanceName);
                // The role check runs through DatabaseProvisioner over the instance's connection
                // string; any failure, including a missing instance, gives false rather than an
                // exception.
                var dbProv = new DatabaseProvisioner(instance.CreateConnection().ConnectionString);
                return dbProv.UserHasServerRole("sysadmin");
            }
            catch
            {
                return false;
            }
        }

        public static void DetachExistingDatabase(string instanceName, string dbName)
        {
            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance = provider.GetInstance(instanceName);

            using (SqlConnection con = instance.CreateConnection())
            {
                con.Open();

                // The second argument 'true' makes sp_detach_db skip updating statistics before
                // detaching; the name goes in as a parameter and null becomes an empty string.
                using (SqlCommand cmd = new SqlCommand("EXEC sp_detach_db @dbName, 'true';", con))
                {
                    cmd.Parameters.AddWithValue("@dbName", (object)dbName ?? String.Empty);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void AttachExistingDatabase(string instanceName, string file)
        {
            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance = provider.GetInstance(instanceName);

            using (SqlConnection con = instance.CreateConnection())
            {
                con.Open();

                // The database name is the file name without extension, e.g.
                // "C:\Data\ELDETOR_AlroraLDb_A.mdf" gives "ELDETOR_AlroraLDb_A".
                string dbName = Path.GetFileNameWithoutExtension(file);

                // sp_attach_db attaches the database from the single given .mdf path under the
                // derived name.
                using (SqlCommand cmd = new SqlCommand("EXEC sp_attach_db @dbName, @file;", con))
                {
                    cmd.Parameters.AddWithValue("@dbName", (object)dbName ?? String.Empty);
                    cmd.Parameters.AddWithValue("@file", (object)file ?? String.Empty);
                    cmd.ExecuteNonQuery();
                }

            }
        }

        /// <summary>
        /// The method is an iterator: the connection opens only when enumeration starts and stays
        /// open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<DatabaseInfo> GetExistingDatabases(string instanceName)
        {
            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance = provider.GetInstance(instanceName);

            using (SqlConnection con = instance.CreateConnection())
            {
                con.Open();
                // Only .mdf rows whose path contains "\ELDETOR_AlroraLDb" match, giving one row per
                // data file and no log files; '_' is the LIKE single-character wildcard.
                using (SqlCommand cmd = new SqlCommand("SELECT name, physical_name FROM sys.master_files where physical_name like '%\\ELDETOR_AlroraLDb%.mdf'", con))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            yield return new DatabaseInfo
                            {
                                Name = reader.GetString(0),
                                PathofMdfFile = reader.GetString(1)
                            };
                        }
                    }
                }
            }
        }

        public static void SetLocalDbSysAdminPermissions(UserAccountInfo account, string instanceName)
        {
            // set local db sysadmin permissions based on current windows identity and current owner identity
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            if (identity == null)
                throw new Exception("Failed to get the current identity");
            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance = provider.GetInstance(instanceName);

            // The identity was read before this block, so the statements below name the caller's
            // own Windows identity, while the connection is created and used inside the block
            // under the given account.
            using (Impersonation.LogonUser(account.Domain, account.UserWithoutDomain, account.PlainTextPassword, LogonType.LOGON32_LOGON_INTERACTIVE))
            {
                using (SqlConnection con = instance.CreateConnection())
                {
                    con.Open();

                    try
                    {
                        // Closing brackets in the name are doubled so the whole name stays inside
                        // the bracket quoting, e.g. "DOM\a]b" becomes [DOM\a]]b]; a failure here,
                        // such as an existing login, goes only to debug output so the role grant
                        // still runs.
                        using (SqlCommand cmd = new SqlCommand(String.Format("CREATE LOGIN [{0}] FROM WINDOWS;GRANT CONNECT TO [{0}]", identity.Name.Replace("]", "]]")), con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception x)
                    {
                        Debug.Write(x.GetExceptionChain());
                    }

                    try
                    {
                        // The login name is passed as a parameter and sysadmin is the literal role
                        // name; errors are written to debug output only.
                        using (SqlCommand cmd = new SqlCommand("exec sp_addsrvrolemember @loginName, sysadmin", con))
                        {
                            cmd.Parameters.AddWithValue("@loginName", identity.Name);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception x)
                    {
                        Debug.Write(x.GetExceptionChain());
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
                    // A null result, a version reported as not existing, or any exception all
                    // count as not installed.
                    ISqlLocalDbVersionInfo r = SqlLocalDbApi.GetVersionInfo("12.0");
                    return (r != null) && r.Exists;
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
                    // The 16-byte hash is rendered as hex pairs, with dashes removed and
                    // lowercased to match the constant's format; a missing or unreadable file
                    // throws rather than returning false.
                    return (BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower() == LocalDbMd5);
                }
            }
        }

        public static void SetLocalDbNoAutoShutdown(string instanceName)
        {
            var provider = new SqlLocalDbProvider();
            SqlLocalDbInstance instance = provider.GetInstance(instanceName);

            using (SqlConnection con = instance.CreateConnection())
            {
                con.Open();
                try
                {
                    // 'user instance timeout' is an advanced option, so advanced options are made
                    // visible first; an error in either step is only written to debug output.
                    using (SqlCommand cmd = new SqlCommand("sp_configure 'show advanced options', 1;RECONFIGURE;", con))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    using (SqlCommand cmd = new SqlCommand("sp_configure 'user instance timeout', 65535;", con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception x)
                {
                    Debug.Write(x.GetExceptionChain());
                }
            }
        }

        /// <summary>
        /// Download location for the LocalDB installer package.
        /// </summary>
        public const string LocalDb2014Source = "http://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/LocalDB%2064BIT/SqlLocalDB.msi";
        /// <summary>
        /// In C# this string is .\AlroraV14; the leading dot and backslash are part of the value.
        /// </summary>
        public const string AlroraSqlLocalDbInstanceName = ".\\AlroraV14";
    }
}
