using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share.Provisioning
{
    /// <summary>
    /// Enterprise settings file for deployment to installers
    /// </summary>
    [DataContract(IsReference = true)]
    [Encrypted]
    public class EnterpriseSettings
    {
        /// <summary>
        /// Global unique identifier for settings package
        /// </summary>
        public static readonly Guid EnterpriseSettingsKey = new Guid("E422C740-B874-46AC-92DD-E1D4E3A5974D");

        private DatabaseAccountInfo _globalDatabaseUserAccount;
        private DatabaseAccountInfo _globalDatabaseAdministratorUserAccount;

        /// <summary>
        /// Default account for the database user account
        /// </summary>
        [DataMember]
        public DatabaseAccountInfo GlobalDatabaseUserAccount
        {
            get { return _globalDatabaseUserAccount; }
            set { _globalDatabaseUserAccount = value; }
        } // GlobalDatabaseUserAccount

        /// <summary>
        /// Default account for the database admin account
        /// </summary>
        [DataMember]
        public DatabaseAccountInfo GlobalDatabaseAdministratorUserAccount
        {
            get { return _globalDatabaseAdministratorUserAccount; }
            set { _globalDatabaseAdministratorUserAccount = value; }
        } // GlobalDatabaseAdministratorUserAccount
    } // EnterpriseSettings
}
