using System.Collections.Generic;

namespace Alrora.Queue
{
    /// <summary>
    /// DataTransferObject for LocalDb SqlLocalDb Info
    /// </summary>
    public class DatabaseInfo
    {
        /// <summary>
        /// Set by GetExistingDatabases from sys.master_files name and physical_name.
        /// </summary>
        public string Name { get; internal set; }
        public string PathofMdfFile { get; internal set; }
    }
}
