using System;
using System.Data;
using System.Data.SqlClient;

namespace Alrora
{
    /// <summary>
    /// An exclusive SQL Server application lock (sp_getapplock, owned by the session) held on its own open
    /// connection; closing that connection releases the lock.
    /// </summary>
    internal sealed class SqlApplicationLock
    {
        private SqlConnection _connection;

        public string ConnectionString { get; set; }

        public string LockName { get; set; }

        /// <summary>Takes the lock without waiting; true when it is held afterwards.</summary>
        public bool TryAcquire()
        {
            if (VerifyOwnsLock())
                return true;
            Release();

            var connection = new SqlConnection(ConnectionString);
            try
            {
                connection.Open();
                using (var command = new SqlCommand("sp_getapplock", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddWithValue("@Resource", LockName);
                    command.Parameters.AddWithValue("@LockMode", "Exclusive");
                    command.Parameters.AddWithValue("@LockOwner", "Session");
                    command.Parameters.AddWithValue("@LockTimeout", 0);
                    var result = command.Parameters.Add("@Result", SqlDbType.Int);
                    result.Direction = ParameterDirection.ReturnValue;
                    command.ExecuteNonQuery();
                    // 0 and 1 mean granted; negative values mean timeout, cancel, deadlock or error.
                    if ((int)result.Value >= 0)
                    {
                        _connection = connection;
                        return true;
                    }
                }
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            connection.Dispose();
            return false;
        }

        /// <summary>True while this session still holds the lock; a broken connection no longer does.</summary>
        public bool VerifyOwnsLock()
        {
            if (_connection == null)
                return false;
            try
            {
                using (var command = new SqlCommand("SELECT APPLOCK_MODE('public', @Resource, 'Session')", _connection))
                {
                    command.Parameters.AddWithValue("@Resource", LockName);
                    return (string)command.ExecuteScalar() == "Exclusive";
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Release()
        {
            var connection = _connection;
            _connection = null;
            if (connection == null)
                return;
            try
            {
                using (var command = new SqlCommand("sp_releaseapplock", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddWithValue("@Resource", LockName);
                    command.Parameters.AddWithValue("@LockOwner", "Session");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                // closing the session below releases the lock as well
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
