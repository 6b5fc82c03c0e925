/*
 * Queries a SQL Server instance for database files whose volume has at most a given number of
 * megabytes free. It returns one FreeSpaceResult per such file, holding the database name, the
 * file's logical name and the free bytes. The threshold is converted to bytes and written into the
 * query text. sys.dm_os_volume_stats is cross-applied to each row of sys.master_files.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alrora.Core;

namespace Alrora.Share
{
  public class DiskSpaceChecker
  {
    public static async Task<List<FreeSpaceResult>> GetFreeDiskSpaceAsync(string connectionString, int thresholdInMegabytes)
    {
      // The L suffix makes the product long, so large thresholds do not overflow int. For example,
      // 500 MB becomes 524,288,000 bytes.
      var requiredSpaceBytes = thresholdInMegabytes * 1048576L;
      var results = new List<FreeSpaceResult>();

      var commandText = string.Format(@"
select
  DB_NAME(f.database_id) as DatabaseName,
  f.name as LogicalName,
  vs.available_bytes as FreeSpace
from 
(
  SELECT database_id, file_id
  FROM sys.master_files
) m
CROSS apply
(
  SELECT vs.available_bytes
  from sys.dm_os_volume_stats (m.database_id, m.file_id) vs
  WHERE vs.available_bytes <= {0}
) vs
LEFT JOIN sys.master_files f
ON f.database_id = m.database_id
AND f.file_id = m.file_id", requiredSpaceBytes);
      using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
      using (var command = connection.CreateCommand())
      {
        await connection.OpenAsync();
        command.CommandText = commandText;
        command.CommandType = System.Data.CommandType.Text;
        using (var reader = await command.ExecuteReaderAsync())
        {
          // Columns are read by position, so they must stay in SELECT order: name, logical name,
          // available bytes. FilePath receives the logical file name and Drive is left unset.
          while (await reader.ReadAsync())
            results.Add(new FreeSpaceResult()
            {
              DatabaseName = reader.GetString(0),
              FilePath = reader.GetString(1),
              FreeSpace = reader.GetInt64(2)
            });
        }
      }

      return results;
    }
  }
}
