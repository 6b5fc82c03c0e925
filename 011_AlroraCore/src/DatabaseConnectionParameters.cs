using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// What a device or the client needs to reach a database: the ADO.NET provider and either a
    /// complete connection string (OverrideConnectionString) or the server, database and account
    /// parts. Password holds the symmetrically encrypted text, never the clear password.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DatabaseConnectionParameters : NotifyBase
    {
        public const string DefaultProvider = "System.Data.SqlClient";

        private string m_Provider;
        private string m_DatabaseServerHost;
        private string m_InitialCatalog;
        private string m_UserName;
        private string m_Password;
        private bool m_UseWindowsAuthentication;
        private string m_OverrideConnectionString;

        /// <summary>
        /// The invariant name of the ADO.NET provider; may be empty.
        /// </summary>
        [DataMember]
        public string Provider
        {
            get { return m_Provider; }
            set { if (m_Provider == value) return; m_Provider = value; RaisePropertyChanged(nameof(Provider)); RaisePropertyChanged(nameof(SafeProvider)); }
        }

        /// <summary>
        /// The provider, or the SQL Server client when none is set.
        /// </summary>
        public string SafeProvider => String.IsNullOrWhiteSpace(Provider) ? DefaultProvider : Provider;

        [DataMember]
        public string DatabaseServerHost
        {
            get { return m_DatabaseServerHost; }
            set { if (m_DatabaseServerHost == value) return; m_DatabaseServerHost = value; RaisePropertyChanged(nameof(DatabaseServerHost)); }
        }

        [DataMember]
        public string InitialCatalog
        {
            get { return m_InitialCatalog; }
            set { if (m_InitialCatalog == value) return; m_InitialCatalog = value; RaisePropertyChanged(nameof(InitialCatalog)); }
        }

        [DataMember]
        public string UserName
        {
            get { return m_UserName; }
            set { if (m_UserName == value) return; m_UserName = value; RaisePropertyChanged(nameof(UserName)); }
        }

        /// <summary>
        /// The encrypted password.
        /// </summary>
        [DataMember]
        public string Password
        {
            get { return m_Password; }
            set { if (m_Password == value) return; m_Password = value; RaisePropertyChanged(nameof(Password)); }
        }

        [DataMember]
        public bool UseWindowsAuthentication
        {
            get { return m_UseWindowsAuthentication; }
            set { if (m_UseWindowsAuthentication == value) return; m_UseWindowsAuthentication = value; RaisePropertyChanged(nameof(UseWindowsAuthentication)); }
        }

        /// <summary>
        /// When set, used as the whole connection string instead of the separate parts.
        /// </summary>
        [DataMember]
        public string OverrideConnectionString
        {
            get { return m_OverrideConnectionString; }
            set { if (m_OverrideConnectionString == value) return; m_OverrideConnectionString = value; RaisePropertyChanged(nameof(OverrideConnectionString)); }
        }
    }
}
