/*
 * Holds the settings an install works from as one object that raises change notifications and is
 * serialized through a data contract. Almost every settable property compares the new value with
 * its backing field and calls RaisePropertyChanged only when they differ, so assigning the same
 * value again notifies no one. The three account objects are created with the instance and exposed
 * without setters, so callers edit them in place rather than replace them. Clone copies through
 * Serialization.Clone and can overwrite the copy's passwords. IsLocalDbInstall, UserDisplayName,
 * TrimmedSiteName and HardwareId are derived from other state when read.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.License;

namespace Alrora.Share
{
	[DataContract(IsReference = true)]
	public class InstallConfiguration : NotifyBase
	{
		/// <summary>
		/// Each new instance gets a fresh key; InstallConfigurationFactory.GetConfiguration also
		/// replaces a Guid.Empty key with a new one after loading.
		/// </summary>
		private Guid _applicationServerKey = Guid.NewGuid();
		private string _machineNameAtTimeOfInstall;
		private int _alroraServicePrimaryPort = 8081;
		private int _externalQueueServicePort = 8090;
		private int _alroraHealthCheckPort = 8088;
		private ChangeTrackingMode _alroraManagementChangeTrackingMode;
		private string _alroraManagementGroupAccounts = "CX-CMS";
		private string _alroraManagementUserAccounts = "CX-CMU";
		private ServiceAccountType _alroraServiceAccountType;
		/// <summary>
		/// The account fields are readonly: the objects live as long as this configuration, and
		/// only their contents change, for example through Clone's password overwrite.
		/// </summary>
		private readonly UserAccountInfo _alroraServiceAccount = new UserAccountInfo();
		/// <summary>
		/// The operational database account starts with its initial catalog already set; the other
		/// accounts start with the defaults of their own types.
		/// </summary>
		private readonly DatabaseAccountInfo _alroraDatabaseAccount = new DatabaseAccountInfo()
		{
			InitialCatalog = "CX-OPERATIONAL"
		};
		private readonly DatabaseAccountInfo _installAccount = new DatabaseAccountInfo();
		private InstallType _installType;
		private bool _advancedServicesEnabled;
		private int _advancedServicesHubServicePort = 8085;
		private string _advancedServicesDataSource;
		private string _advancedServicesHubCertificateName;
		private bool _unitTestApiEnabled;
		/// <summary>
		/// The default matches AlroraServicePrimaryPort, 8081; changing one default does not
		/// move the other.
		/// </summary>
		private int _apiServicePort = 8081;
		private string _siteName;
		private bool _retainElevatedPassword;
		private string _company;
		private string _licensee;
		private string _licenseKey;
		private bool _enableDistributedServices;
		private bool _isMasterInstance;
		private bool _isRemoteInstance;
		private bool _enableHttpServices;
		private int _httpPort;
		private int _httpsPort = 7060;
		private string _httpsCertificateFriendlyName = Constants.DefaultCertificateFriendlyName;
		private string _masterCertificateFriendlyName = Constants.DefaultCertificateFriendlyName;
		/// <summary>
		/// Guid.Empty marks a hardware id that has not been computed yet; HardwareId fills it on
		/// first read.
		/// </summary>
		private Guid _hardwareId = Guid.Empty;
		private bool _installationSuccessful;
		private bool _isNewInstance;
		private bool _isAdminMode;
		private Uri _externalAlroraUri;
		private AlroraDatabaseType _targetDatabaseType;
		private bool _continueOnTaskError;

		/// <summary>
		/// Derived on every read from the database account, so it raises no notification of its own
		/// when that account changes.
		/// </summary>
		public bool IsLocalDbInstall
		{
			get { return AlroraDatabaseAccount.IsLocalDb; }
		}

		/// <summary>
		/// Plain property: no change notification and no [DataMember], so it is not part of the
		/// data contract.
		/// </summary>
		public bool IsNewInstance
		{
			get => _isNewInstance;
			set => _isNewInstance = value;
		}

		[DataMember]
		public string MachineNameAtTimeOfInstall
		{
			get => _machineNameAtTimeOfInstall;
			set
			{
				if (_machineNameAtTimeOfInstall != value)
				{
					_machineNameAtTimeOfInstall = value;
					RaisePropertyChanged(nameof(MachineNameAtTimeOfInstall));
				}
			}
		}

		/// <summary>
		/// Returns the copy made by Serialization.Clone. With nullPasswords set, the chained
		/// assignment writes the same marker string into the Password of the service, database and
		/// install accounts of that copy.
		/// </summary>
		public InstallConfiguration Clone(bool nullPasswords = false)
		{
			var retval = Serialization.Clone(this);

			if (nullPasswords)
				retval.AlroraServiceAccount.Password = retval.AlroraDatabaseAccount.Password = retval.InstallAccount.Password = "$$REDACTED$$";

			return retval;
		}

		[DataMember]
		public InstallType InstallType
		{
			get { return _installType; }
			set
			{
				if (_installType != value)
				{
					_installType = value;

					switch (_installType)
					{
						case InstallType.Default:
						case InstallType.Clustered:
							break;
					}
				}
			}
		}

		[DataMember]
		public Guid ApplicationServerKey
		{
			get => _applicationServerKey;
			set
			{
				if (_applicationServerKey != value)
				{
					_applicationServerKey = value;
					RaisePropertyChanged(nameof(ApplicationServerKey));
				}
			}
		}

		[DataMember]
		public int AlroraServicePrimaryPort
		{
			get => _alroraServicePrimaryPort;
			set
			{
				if (_alroraServicePrimaryPort != value)
				{
					_alroraServicePrimaryPort = value;
					RaisePropertyChanged(nameof(AlroraServicePrimaryPort));
				}
			}
		}

		[DataMember]
		public int ExternalQueueServicePort
		{
			get => _externalQueueServicePort;
			set
			{
				if (_externalQueueServicePort != value)
				{
					_externalQueueServicePort = value;
					RaisePropertyChanged(nameof(ExternalQueueServicePort));
				}
			}
		}

		[DataMember]
		public int AlroraHealthCheckPort
		{
			get => _alroraHealthCheckPort;
			set
			{
				if (_alroraHealthCheckPort != value)
				{
					_alroraHealthCheckPort = value;
					RaisePropertyChanged(nameof(AlroraHealthCheckPort));
				}
			}
		}

		[DataMember]
		public ChangeTrackingMode AlroraManagementChangeTrackingMode
		{
			get => _alroraManagementChangeTrackingMode;
			set
			{
				if (_alroraManagementChangeTrackingMode != value)
				{
					_alroraManagementChangeTrackingMode = value;
					RaisePropertyChanged(nameof(AlroraManagementChangeTrackingMode));
				}
			}
		}

		[DataMember]
		public string AlroraManagementGroupAccounts
		{
			get => _alroraManagementGroupAccounts;
			set
			{
				if (_alroraManagementGroupAccounts != value)
				{
					_alroraManagementGroupAccounts = value;
					RaisePropertyChanged(nameof(AlroraManagementGroupAccounts));
				}
			}
		}

		[DataMember]
		public string AlroraManagementUserAccounts
		{
			get => _alroraManagementUserAccounts;
			set
			{
				if (_alroraManagementUserAccounts != value)
				{
					_alroraManagementUserAccounts = value;
					RaisePropertyChanged(nameof(AlroraManagementUserAccounts));
				}
			}
		}

		/// <summary>
		/// Raises a notification under the name IsAlroraServiceAccount as well as its own, so
		/// bindings to either name refresh when the type changes.
		/// </summary>
		[DataMember]
		public ServiceAccountType AlroraServiceAccountType
		{
			get => _alroraServiceAccountType;
			set
			{
				if (_alroraServiceAccountType != value)
				{
					_alroraServiceAccountType = value;
					RaisePropertyChanged("IsAlroraServiceAccount");
					RaisePropertyChanged(nameof(AlroraServiceAccountType));
				}
			}
		}

		/// <summary>
		/// Picks the name to show from the account type: the stored account name only for
		/// UserAccount, fixed names from UserAccountInfo for the two built-in choices, and the text
		/// Not Set for any other value.
		/// </summary>
		public string UserDisplayName
		{
			get
			{
				switch (AlroraServiceAccountType)
				{
					case ServiceAccountType.UserAccount:
						return AlroraServiceAccount.Account;
					case ServiceAccountType.AlroraServiceAccount:
						// This shows the constant account name, not the Account stored in
						// AlroraServiceAccount.
						return UserAccountInfo.AlroraDefaultAccount;
					case ServiceAccountType.LocalSystemAccount:
						return UserAccountInfo.LocalSystemAccount;
				}

				return "Not Set";
			}
		}

		/// <summary>
		/// Getter only: the account object is the one held in the field, so changes made through it
		/// reach this configuration directly.
		/// </summary>
		[DataMember]
		public UserAccountInfo AlroraServiceAccount
		{
			get { return _alroraServiceAccount; }
		}

		[DataMember]
		public DatabaseAccountInfo AlroraDatabaseAccount
		{
			get { return _alroraDatabaseAccount; }
		}

		[DataMember]
		public DatabaseAccountInfo InstallAccount
		{
			get { return _installAccount; }
		}

		[DataMember]
		public bool AdvancedServicesEnabled
		{
			get => _advancedServicesEnabled;
			set
			{
				if (_advancedServicesEnabled != value)
				{
					_advancedServicesEnabled = value;
					RaisePropertyChanged(nameof(AdvancedServicesEnabled));
				}
			}
		}

		[DataMember]
		public int AdvancedServicesHubServicePort
		{
			get => _advancedServicesHubServicePort;
			set
			{
				if (_advancedServicesHubServicePort != value)
				{
					_advancedServicesHubServicePort = value;
					RaisePropertyChanged(nameof(AdvancedServicesHubServicePort));
				}
			}
		}

		[DataMember]
		public string AdvancedServicesDataSource
		{
			get => _advancedServicesDataSource;
			set
			{
				if (_advancedServicesDataSource != value)
				{
					_advancedServicesDataSource = value;
					RaisePropertyChanged(nameof(AdvancedServicesDataSource));
				}
			}
		}

		[DataMember]
		public string AdvancedServicesHubCertificateName
		{
			get => _advancedServicesHubCertificateName;
			set
			{
				if (_advancedServicesHubCertificateName != value)
				{
					_advancedServicesHubCertificateName = value;
					RaisePropertyChanged(nameof(AdvancedServicesHubCertificateName));
				}
			}
		}

		[DataMember]
		public bool UnitTestApiEnabled
		{
			get => _unitTestApiEnabled;
			set
			{
				if (_unitTestApiEnabled != value)
				{
					_unitTestApiEnabled = value;
					RaisePropertyChanged(nameof(UnitTestApiEnabled));
				}
			}
		}

		[DataMember]
		public int ApiServicePort
		{
			get => _apiServicePort;
			set
			{
				if (_apiServicePort != value)
				{
					_apiServicePort = value;
					RaisePropertyChanged(nameof(ApiServicePort));
				}
			}
		}

		[DataMember]
		public string SiteName
		{
			// The getter turns a null field into an empty string, but the setter compares against
			// the raw field, so setting an empty string while the field is null still counts as a
			// change and notifies. TrimmedSiteName is notified too because it is derived from this
			// value.
			get => _siteName ?? string.Empty;
			set
			{
				if (_siteName != value)
				{
					_siteName = value;
					RaisePropertyChanged(nameof(TrimmedSiteName));
					RaisePropertyChanged(nameof(SiteName));
				}
			}
		}

		[DataMember]
		public bool RetainElevatedPassword
		{
			get => _retainElevatedPassword;
			set
			{
				if (_retainElevatedPassword != value)
				{
					_retainElevatedPassword = value;
					RaisePropertyChanged(nameof(RetainElevatedPassword));
				}
			}
		}

		/// <summary>
		/// Trims on every read; for example a SiteName of '  Main  ' reads here as 'Main', and a
		/// null field gives an empty string.
		/// </summary>
		public string TrimmedSiteName => SiteName.Trim();

		[DataMember]
		public string Company
		{
			// Same null-to-empty getter as SiteName; Licensee and LicenseKey follow it too.
			get => _company ?? string.Empty;
			set
			{
				if (_company != value)
				{
					_company = value;
					RaisePropertyChanged(nameof(Company));
				}
			}
		}

		[DataMember]
		public string Licensee
		{
			get => _licensee ?? string.Empty;
			set
			{
				if (_licensee != value)
				{
					_licensee = value;
					RaisePropertyChanged(nameof(Licensee));
				}
			}
		}

		[DataMember]
		public string LicenseKey
		{
			// The setter compares the untrimmed value with the stored one and then stores it
			// trimmed: with 'ABC' stored, assigning ' ABC ' counts as a change, stores 'ABC' again
			// and still raises the notification.
			get => _licenseKey ?? string.Empty;
			set
			{
				if (_licenseKey != value)
				{
					_licenseKey = value.Trim();
					RaisePropertyChanged(nameof(LicenseKey));
				}
			}
		}

		/// <summary>
		/// Plain setter: no change notification is raised when this changes.
		/// </summary>
		[DataMember]
		public Uri ExternalAlroraUri
		{
			get => _externalAlroraUri;
			set => _externalAlroraUri = value;
		}

		[DataMember]
		public bool EnableDistributedServices
		{
			get => _enableDistributedServices;
			set
			{
				if (_enableDistributedServices != value)
				{
					_enableDistributedServices = value;
					RaisePropertyChanged(nameof(EnableDistributedServices));
				}
			}
		}

		[DataMember]
		public bool IsMasterInstance
		{
			get => _isMasterInstance;
			set
			{
				if (_isMasterInstance != value)
				{
					_isMasterInstance = value;
					RaisePropertyChanged(nameof(IsMasterInstance));
				}
			}
		}

		[DataMember]
		public bool IsRemoteInstance
		{
			get => _isRemoteInstance;
			set
			{
				if (_isRemoteInstance != value)
				{
					_isRemoteInstance = value;
					RaisePropertyChanged(nameof(IsRemoteInstance));
				}
			}
		}

		[DataMember]
		public bool EnableHttpServices
		{
			get => _enableHttpServices;
			set
			{
				if (_enableHttpServices != value)
				{
					_enableHttpServices = value;
					RaisePropertyChanged(nameof(EnableHttpServices));
				}
			}
		}

		[DataMember]
		public int HttpPort
		{
			get => _httpPort;
			set
			{
				if (_httpPort != value)
				{
					_httpPort = value;
					RaisePropertyChanged(nameof(HttpPort));
				}
			}
		}

		[DataMember]
		public int HttpsPort
		{
			get => _httpsPort;
			set
			{
				if (_httpsPort != value)
				{
					_httpsPort = value;
					RaisePropertyChanged(nameof(HttpsPort));
				}
			}
		}

		[DataMember]
		public string HttpsCertificateFriendlyName
		{
			get => _httpsCertificateFriendlyName;
			set
			{
				if (_httpsCertificateFriendlyName != value)
				{
					_httpsCertificateFriendlyName = value;
					RaisePropertyChanged(nameof(HttpsCertificateFriendlyName));
				}
			}
		}

		[DataMember]
		public string MasterCertificateFriendlyName
		{
			get => _masterCertificateFriendlyName;
			set
			{
				if (_masterCertificateFriendlyName != value)
				{
					_masterCertificateFriendlyName = value;
					RaisePropertyChanged(nameof(MasterCertificateFriendlyName));
				}
			}
		}

		/// <summary>
		/// Computed lazily: the first read calls LicenseValidator.GenerateHardwareKey and keeps the
		/// result in the field, and later reads return the cached value. If the generator returns
		/// Guid.Empty, the next read calls it again. Not a [DataMember], so the value is not
		/// carried in the data contract.
		/// </summary>
		public Guid HardwareId
		{
			get
			{
				if (_hardwareId == Guid.Empty)
					_hardwareId = LicenseValidator.GenerateHardwareKey();

				return _hardwareId;
			}
		}

		/// <summary>
		/// Plain property without change notification or [DataMember].
		/// </summary>
		public AlroraDatabaseType TargetDatabaseType
		{
			get { return _targetDatabaseType; }
			set { _targetDatabaseType = value; }
		}

		/// <summary>
		/// Notifies on change but has no [DataMember], so it stays outside the data contract.
		/// </summary>
		public bool InstallationSuccessful
		{
			get => _installationSuccessful;
			set
			{
				if (_installationSuccessful != value)
				{
					_installationSuccessful = value;
					RaisePropertyChanged(nameof(InstallationSuccessful));
				}
			}
		}

		/// <summary>
		/// Plain property without change notification or [DataMember].
		/// </summary>
		public bool ContinueOnTaskError
		{
			get => _continueOnTaskError;
			set => _continueOnTaskError = value;
		}

		public bool IsAdminMode
		{
			get => _isAdminMode;
			set
			{
				if (_isAdminMode != value)
				{
					_isAdminMode = value;
					RaisePropertyChanged(nameof(IsAdminMode));
				}
			}
		}
	}
}
