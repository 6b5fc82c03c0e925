/*
 * Describes a database repository for statistics: its server, edition, version, status, recovery
 * setting and message count, the files it uses and its backup history, plus an error text. All
 * three classes are data contracts with reference tracking, so an object reached twice in one
 * graph is written once and then referred to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Share.Statistics {
    [DataContract(IsReference=true)]
    public class RepositoryInfo {
        private List<DatabaseFileInfo> databaseFileInfos;
        private List<DatabaseBackupHistory> backupHistory;

        [DataMember(Order=1)]
        public Guid RepositoryKey { get; set; }

        [DataMember(Order=2)]
        public string Catalog { get; set; }

        [DataMember(Order=3)]
        public string DataSource { get; set; }

        [DataMember(Order=4)]
        public string Edition { get; set; }

        [DataMember(Order=5)]
        public string ProductVersion { get; set; }

        [DataMember(Order=6)]
        public string Status { get; set; }

        [DataMember(Order=7)]
        public string Recovery { get; set; }

        /// <summary>
        /// Nullable, so a missing count stays apart from zero.
        /// </summary>
        [DataMember(Order=8)]
        public long? MessageCount { get; set; }

        /// <summary>
        /// Getter only and created on first read, so it never returns null, even on instances made
        /// by deserialization, which runs no constructor; callers and the serializer add items to
        /// the returned list.
        /// </summary>
        [DataMember(Order=9)]
        public List<DatabaseFileInfo> DatabaseFiles {
            get {
                if (databaseFileInfos == null) {
                    databaseFileInfos = new List<DatabaseFileInfo>();
                }
                return databaseFileInfos;
            }
        }

        /// <summary>
        /// Same lazy creation as DatabaseFiles, so an empty history is an empty list rather than
        /// null.
        /// </summary>
        [DataMember(Order=10)]
        public List<DatabaseBackupHistory> BackupHistory {
            get {
                if (backupHistory == null) {
                    backupHistory = new List<DatabaseBackupHistory>();
                }
                return backupHistory;
            }
        }

        [DataMember(Order=11)]
        public string Error { get; set; }
    }

    [DataContract(IsReference=true)]
    public class DatabaseBackupHistory {

        [DataMember(Order = 1)]
        public string BackupType { get; set; }

        [DataMember(Order = 2)]
        public DateTime? BackupStartDate { get; set; }

        [DataMember(Order = 3)]
        public DateTime? BackupFinishDate { get; set; }

        [DataMember(Order = 4)]
        public string PhysicalDeviceName { get; set; }

        [DataMember(Order = 5)]
        public decimal? BackupSize { get; set; }
    }

    [DataContract(IsReference=true)]
    public class DatabaseFileInfo {
        [DataMember(Order=1)]
        public string LogicalName { get; set; }

        [DataMember(Order=2)]
        public string PhysicalName { get; set; }

        [DataMember(Order=3)]
        public int SizeInMB { get; set; }

        [DataMember(Order=4)]
        public int UsedSizeInMB { get; set; }
    }
}
