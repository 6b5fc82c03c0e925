// Stand-in for the System.Data.SqlLocalDb package (SQL Server LocalDB API). LocalDB exists only on
// Windows; here every call reports that LocalDB is not installed.
using System.Data.SqlClient;

namespace System.Data.SqlLocalDb
{
    public class SqlLocalDbException : Exception
    {
        public SqlLocalDbException(string message) : base(message) { }

        internal static SqlLocalDbException NotInstalled()
        {
            return new SqlLocalDbException("SQL Server LocalDB is not installed.");
        }
    }

    public interface ISqlLocalDbVersionInfo
    {
        bool Exists { get; }
    }

    public interface ISqlLocalDbInstanceInfo
    {
        string Name { get; }
        string SharedName { get; }
        bool Exists { get; }
        string OwnerSid { get; }
        string NamedPipe { get; }
        bool IsShared { get; }
        bool IsRunning { get; }
    }

    public static class SqlLocalDbApi
    {
        public static void StartInstance(string instanceName) { throw SqlLocalDbException.NotInstalled(); }
        public static void StopInstance(string instanceName) { throw SqlLocalDbException.NotInstalled(); }
        public static void ShareInstance(string ownerSid, string instanceName, string sharedInstanceName) { throw SqlLocalDbException.NotInstalled(); }
        public static void UnshareInstance(string instanceName) { throw SqlLocalDbException.NotInstalled(); }
        public static ISqlLocalDbVersionInfo GetVersionInfo(string version) { throw SqlLocalDbException.NotInstalled(); }
    }

    public class SqlLocalDbInstance
    {
        private SqlLocalDbInstance() { }

        public SqlConnection CreateConnection() { throw SqlLocalDbException.NotInstalled(); }
        public ISqlLocalDbInstanceInfo GetInstanceInfo() { throw SqlLocalDbException.NotInstalled(); }
    }

    public class SqlLocalDbProvider
    {
        public SqlLocalDbInstance GetInstance(string instanceName) { throw SqlLocalDbException.NotInstalled(); }
    }
}
