#region Systemusing

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Alrora.Share.Entity;
using Alrora.Share.Logger;

#endregion

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    public class DatabaseMaintenanceInfo
    {
        private readonly List<InfoMessageEvent> _messages = new List<InfoMessageEvent>();

        public DatabaseMaintenanceInfo(Repository repository)
        {
            Repository = repository;
        }


        public string Catalog
        {
            get { return Repository.Catalog; }
        }

        public IEnumerable<InfoMessageEvent> InfoMessages
        {
            get { return _messages; }
        }

        public BackupMode BackupTypeToExecute { get; internal set; }

        public DateTime? FullBackupExecutedDateTime { get; set; }

        public DateTime? DiffBackupExecutedDateTime { get; set; }

        public DateTime? LogBackupExecutedDateTime { get; set; }

        public DateTime? IntegrityCheckExecutedDateTime { get; set; }

        public DateTime? NightlyCleanupExecutedDateTime { get; set; }

        public DateTime? EmergencyCleanupExecutedDateTime { get; set; }

        public DateTime? IndexMaintenanceExecutedDateTime { get; set; }

        public bool ScriptsReset { get; set; }

        public bool IsSimpleRecoveryModel { get; internal set; }

        public bool HasError { get; private set; }

        public bool WorkDone
        {
            get
            {
                return FullBackupExecutedDateTime != null
                       || DiffBackupExecutedDateTime != null
                       || LogBackupExecutedDateTime != null
                       || IntegrityCheckExecutedDateTime != null
                       || NightlyCleanupExecutedDateTime != null
                       || IndexMaintenanceExecutedDateTime != null;
            }
        }

        #region Helpers

        public Repository Repository { get; private set; }

        public void LogMessage(string message, bool isError = false)
        {
            HasError |= isError;
            _messages.Add(new InfoMessageEvent(message, isError));
            _logger.DebugFormat(message);
        }

        public void OnInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            _logger.Debug(e.ToString());
            _messages.Add(new InfoMessageEvent(e.ToString(), false));
        }

        public string FirstError
        {
            get
            {
                var firstError = _messages.FirstOrDefault(e => e.IsError);
                if (firstError != null)
                    return firstError.Message;
                return null;
            }
        }

        #endregion

        public string GenerateResultDescription()
        {
            StringBuilder builder = new StringBuilder();
            if (HasError)
                builder.Append("Error executing ");
            builder.AppendFormat("Database Operation(s) on {0}:", Catalog);

            if (IntegrityCheckExecutedDateTime != null)
                builder.Append(" CHECKDB");
            if (NightlyCleanupExecutedDateTime != null)
                builder.Append(" CLEANUP");
            if (IndexMaintenanceExecutedDateTime != null)
                builder.Append(" INDEX");
            if (BackupTypeToExecute != BackupMode.None)
                builder.AppendFormat(" {0}BACKUP", BackupTypeToExecute);
            if (EmergencyCleanupExecutedDateTime != null)
                builder.AppendFormat(" EmergencyFreeUpSpace");

            return builder.ToString();
        }

        public override string ToString()
        {
            var builder = new StringBuilder(10240);
            foreach (var message in InfoMessages)
            {
                builder.AppendFormat("\n{0} {1} - {2}", message.CreatedDateTime.ToString("yyyyMMdd HH:mm:ss.fff"), message.IsError ? "[Error]" : "[Info]", message.Message);
            }
            return builder.ToString();
        }

        private static readonly Logger _logger = LogManager.GetLogger("DatabaseMaintenanceInfo");
    }
}
