/*
 * Describes a database connection target layered on a user account: a data source, a catalog, an
 * integrated-security flag and an optional timeout. Server and instance names are derived by
 * splitting the data source at its first backslash. Three connection-string variants come from
 * passing these values, with the inherited account and the decrypted password, to
 * DatabaseUtility.UpdateSqlConnectionString. Serialized setters expand a leading dot to the
 * machine name and raise change notifications only when the value actually differs.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share
{
	[DataContract(IsReference = true)]
	public class DatabaseAccountInfo : UserAccountInfo
	{
		/// <summary>
		/// Defaults to true, so a new instance counts as configured as soon as DataSource is set,
		/// with no account or password.
		/// </summary>
		private bool _useIntegratedSecurity = true;
		private string _initialCatalog;
		private string _dataSource;
		private int? _connectionTimeout;

		[DataMember]
		public bool UseIntegratedSecurity
		{
			get => _useIntegratedSecurity;
			set
			{
				if (_useIntegratedSecurity != value)
				{
					_useIntegratedSecurity = value;
					RaisePropertyChanged(nameof(UseIntegratedSecurity));
				}
			}
		}

		[DataMember]
		public string InitialCatalog
		{
			// Null is read back as empty, so the derived members below can call string methods
			// without null checks.
			get => _initialCatalog ?? string.Empty;
			set
			{
				if (_initialCatalog != value)
				{
					_initialCatalog = value;

					RaisePropertyChanged(nameof(InitialCatalog));
				}
			}
		}

		public string InitialCatalogWithoutPrefix
		{
			get
			{
				// Only a "cx-" prefix at position 0 counts, and its three characters are removed, so
				// "cx-Data" yields "Data".
				var iindex = InitialCatalog.IndexOf("cx-", 0, StringComparison.InvariantCultureIgnoreCase);
				if (iindex == 0)
				{
					return InitialCatalog.Substring(iindex + 3);
				}

				return InitialCatalog;
			}
		}

		[DataMember]
		public string DataSource
		{
			get => _dataSource ?? string.Empty;
			set
			{
				// The dot expansion runs before the change check, so ".\SQLEXPRESS" on machine
				// HOST is stored and compared as "HOST\SQLEXPRESS".
				if (value != null)
					if (value.StartsWith(@"."))
						value = Environment.MachineName + value.Remove(0, 1);

				if (_dataSource != value)
				{
					_dataSource = value;
					RaisePropertyChanged(nameof(DataSource));
				}
			}
		}

		/// <summary>
		/// Has no DataMember attribute, so under the opt-in data contract it is not serialized; it
		/// also raises no notification.
		/// </summary>
		public int? ConnectionTimeout
		{
			get => _connectionTimeout;
			set => _connectionTimeout = value;
		}

		public string InstanceName
		{
			get
			{
				// "HOST\SQLEXPRESS" gives "SQLEXPRESS"; with no backslash, or one at position 0,
				// the whole DataSource is returned.
				var iindex = DataSource.IndexOf(@"\", StringComparison.Ordinal);
				if (iindex > 0)
					return DataSource.Substring(iindex + 1);

				return DataSource;
			}
		}

		public string ServerName
		{
			get
			{
				var iindex = DataSource.IndexOf(@"\", StringComparison.Ordinal);
				// "HOST\SQLEXPRESS" gives "HOST"; with no backslash the whole DataSource is used.
				var data = iindex > 0 ? DataSource.Substring(0, iindex) : DataSource;

				if (data.StartsWith(@"."))
					return Environment.MachineName;

				return data;
			}
		}

		public bool IsLocalDb
		{
			get { return DataSource != null && DataSource.StartsWith(@"(localdb)", StringComparison.OrdinalIgnoreCase); }
		}

		public bool IsWindowsAccount
		{
			get
			{
				if (IsLocalAccount ||
				    IsLocalSystemAccount ||
				    IsNetworkServiceAccount)
					return true;

				return IsDomainAccount;
			}
		}

		public bool IsDomainAccount
		{
			get
			{
				if (!string.IsNullOrEmpty(Domain) && Domain != @".")
				{
					// A domain equal to the machine name means a local account, so only a
					// different name counts as a domain.
					return string.Compare(Domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase) != 0;
				}

				return false;
			}
		}

		public string ConnectionString
		{
			get
			{
				// The first argument is empty and the password is the decrypted form from
				// PlainTextPassword.
				return DatabaseUtility.UpdateSqlConnectionString(
					"",
					DataSource,
					Account,
					PlainTextPassword,
					UseIntegratedSecurity,
					InitialCatalog,
					ConnectionTimeout);
			}
		}

		public string ConnectionStringWithoutInitialCatalog
		{
			get
			{
				return DatabaseUtility.UpdateSqlConnectionString(
					"",
					DataSource,
					Account,
					PlainTextPassword,
					UseIntegratedSecurity,
					"",
					ConnectionTimeout);
			}
		}

		public string ConnectionStringWithoutPassword
		{
			get
			{
				// A fixed mask replaces the password, so the result carries no real password.
				return DatabaseUtility.UpdateSqlConnectionString(
					"",
					DataSource,
					Account,
					"************",
					UseIntegratedSecurity,
					InitialCatalog,
					ConnectionTimeout);
			}
		}

		public override bool IsConfigured
		{
			get
			{
				// Integrated security needs only DataSource; otherwise both Account and the stored
				// Password must be non-empty.
				if (!string.IsNullOrEmpty(DataSource))
				{
					if (UseIntegratedSecurity)
						return true;

					if (!string.IsNullOrEmpty(Account))
						return !string.IsNullOrEmpty(Password);
				}

				return false;
			}
		}

		public bool IsDatabaseLocal
		{
			get { return string.Compare(ServerName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0; }
		}
	}
}
