/*
 * Holds install and provisioning settings as one change-notifying object that can be written to
 * disk and read back through data contracts. Most setters compare the incoming value with the
 * stored field and only then store it and raise a property-changed notification carrying the
 * property's name, so listeners hear only real changes. A few values are computed from other state
 * (UserDisplayName, TrimmedSiteName, IsLocalDbInstall, HardwareId). Members without [DataMember]
 * sit outside the data contract and hold run-time state for the current session. Clone builds a
 * separate instance by serializing this one and deserializing the result.
 */
namespace Alrora.Provisioning {
  using Alrora.Core;
  using Alrora.Share;
  using Alrora.Share.Entity;
  using Newtonsoft.Json;
  using System;
  using System.Runtime.Serialization;
  using Alrora.License;

  /// <summary>
  /// This is the root object of the configuration graph. It is serialized/de-serialized
  /// on disk, and is the object that we use when we're attempting to listen for configuration
  /// changes
  /// </summary>
  [DataContract(IsReference=true)]
  public class InstallConfiguration : NotifyBase {

    /// <summary>
    /// This is read straight from the database account each time it is called, so no notification
    /// is raised here when that account changes.
    /// </summary>
    public bool IsLocalDbInstall { get { return AlroraDatabaseAccount.IsLocalDb; } }

    /// <summary>
    /// This is a plain auto-property outside the data contract, so setting it raises no
    /// notification.
    /// </summary>
    public bool IsNewInstance { get; set; }

    private string m_MachineNameAtTimeOfInstall;

    [DataMember]
    public string MachineNameAtTimeOfInstall {
      get { return m_MachineNameAtTimeOfInstall; }
      set {
        // The inequality guard keeps a repeated assignment, such as reloading the same machine
        // name, from raising a redundant notification; the same pattern repeats in the setters
        // below.
        if (m_MachineNameAtTimeOfInstall != value) {
          m_MachineNameAtTimeOfInstall = value;
          RaisePropertyChanged("MachineNameAtTimeOfInstall");
        }
      }
    }

    /// <param name="nullPasswords"></param>
    /// <returns></returns>
    public InstallConfiguration Clone(bool nullPasswords) {
      // The copy comes from a serialize and deserialize round trip, so it is a distinct object
      // with its own account objects rather than one sharing references with this instance.
      InstallConfiguration iOut = Serialization.Deserialize<InstallConfiguration>(Serialization.Serialize(this));
      if (nullPasswords) { 
        // The chained assignment gives all three account passwords on the copy the same masked
        // text; this instance keeps its real passwords.
        iOut.AlroraServiceAccount.Password = iOut.AlroraDatabaseAccount.Password = iOut.InstallAccount.Password = "xxxxxxx"; 
      }
      return iOut;
    }

    private InstallType m_InstallType;

    [DataMember]
    public InstallType InstallType {
      get { return m_InstallType; }
      set {
        if (m_InstallType != value) {
          m_InstallType = value;
          switch (m_InstallType) { 
            case InstallType.Default:
              break;
            case InstallType.Clustered:
              break;
          }
        }
      }
    }

    /// <summary>
    /// Each newly constructed instance gets its own random key; a loaded configuration replaces it
    /// through the setter.
    /// </summary>
    private Guid m_ApplicationServerKey = Guid.NewGuid();

    [DataMember]
    public Guid ApplicationServerKey {
      get { return m_ApplicationServerKey; }
      set {
        if (m_ApplicationServerKey != value) {
          m_ApplicationServerKey = value;
          RaisePropertyChanged("ApplicationServerKey");
        }
      }
    }
    
    private int m_AlroraServicePrimaryPort = 8081;

    [DataMember]
    public int AlroraServicePrimaryPort {
      get { return m_AlroraServicePrimaryPort; }
      set {
        if (m_AlroraServicePrimaryPort != value) {
          m_AlroraServicePrimaryPort = value;
          RaisePropertyChanged("AlroraServicePrimaryPort");
        }
      }
    }

    private int m_AlroraHealthCheckPort = 8088;

    [DataMember]
    public int AlroraHealthCheckPort {
      get { return m_AlroraHealthCheckPort; }
      set {
        if (m_AlroraHealthCheckPort != value) {
          m_AlroraHealthCheckPort = value;
          RaisePropertyChanged("AlroraHealthCheckPort");
        }
      }
    }

    private ChangeTrackingMode m_AlroraManagementChangeTrackingMode;

    [DataMember]
    public ChangeTrackingMode AlroraManagementChangeTrackingMode {
      get { return m_AlroraManagementChangeTrackingMode; }
      set {
        if (m_AlroraManagementChangeTrackingMode != value) {
          m_AlroraManagementChangeTrackingMode = value;
          RaisePropertyChanged("AlroraManagementChangeTrackingMode");
        }
      }
    }

    /// <summary>
    /// Accounts are stored as one semicolon-terminated string, so the default is a single entry
    /// followed by a separator.
    /// </summary>
    private string m_AlroraManagementGroupAccounts = "BUILTIN\\Users;";
    
    [DataMember]
    public string AlroraManagementGroupAccounts {
      get { return m_AlroraManagementGroupAccounts; }
      set {
        if (m_AlroraManagementGroupAccounts != value) {
          m_AlroraManagementGroupAccounts = value;
          RaisePropertyChanged("AlroraManagementGroupAccounts");
        }
      }
    }

    private string m_AlroraManagementUserAccounts = "Administrator;";

    [DataMember]
    public string AlroraManagementUserAccounts {
      get { return m_AlroraManagementUserAccounts; }
      set { 
        if (m_AlroraManagementUserAccounts != value) {
          m_AlroraManagementUserAccounts = value;
          RaisePropertyChanged("AlroraManagementUserAccounts");
        }
      }
    }

    private ServiceAccountType m_AlroraServiceAccountType;

    [DataMember]
    public ServiceAccountType AlroraServiceAccountType {
      get { return m_AlroraServiceAccountType; }
      set {
        if (m_AlroraServiceAccountType != value) {
          m_AlroraServiceAccountType = value;
          RaisePropertyChanged("AlroraServiceAccountType");
          // UserDisplayName is derived from the account type, so bound views are told to re-read
          // it as well.
          RaisePropertyChanged("UserDisplayName");
        }
      }
    }

    public string UserDisplayName { 
      get {
        // For example, UserAccount yields the service account's Account value, while any enum
        // value not listed falls through to "?".
        switch (AlroraServiceAccountType) { 
          case ServiceAccountType.UserAccount:
            return AlroraServiceAccount.Account;
          case ServiceAccountType.AlroraServiceAccount:
            return "__cxne_user__";
          case ServiceAccountType.LocalSystemAccount:
            return "Local System Account";
        }
        return "?";
      }
    }

    /// <summary>
    /// The field is readonly and exposed without a setter, so callers edit this one object in
    /// place; edits to its members raise no notification from this class.
    /// </summary>
    private readonly UserAccountInfo m_AlroraServiceAccount = new UserAccountInfo();

    [DataMember]
    public UserAccountInfo AlroraServiceAccount {
      get { return m_AlroraServiceAccount; } 
    }

    /// <summary>
    /// The database account starts out with a default initial catalog that configuration can
    /// override.
    /// </summary>
    private readonly DatabaseAccountInfo m_AlroraDatabaseAccount = new DatabaseAccountInfo() { InitialCatalog = "ELDETOR_Alrora" };

    [DataMember]
    public DatabaseAccountInfo AlroraDatabaseAccount {
      get { return m_AlroraDatabaseAccount; }
    }

    private readonly DatabaseAccountInfo m_InstallAccount = new DatabaseAccountInfo();

    [DataMember]
    public DatabaseAccountInfo InstallAccount {
      get { return m_InstallAccount; }
    }

    private string m_SiteName;

    [DataMember]
    public string SiteName {
      // Null is returned as an empty string, which lets TrimmedSiteName call Trim without a null
      // check.
      get { return m_SiteName ?? string.Empty; }
      set {
        if (m_SiteName != value) {
          m_SiteName = value;
          RaisePropertyChanged("SiteName");
          // The trimmed form depends on this value, so its listeners are notified too.
          RaisePropertyChanged("TrimmedSiteName");
        }
      }
    }

    private bool m_RetainElevatedPassword;

    [DataMember]
    public bool RetainElevatedPassword { 
      get {return m_RetainElevatedPassword; }
      set { 
        if (m_RetainElevatedPassword != value) {
          m_RetainElevatedPassword = value;
          RaisePropertyChanged("RetainElevatedPassword");
        }
      }
    }

    /// <summary>
    /// For example, "  Main Site " becomes "Main Site"; an unset name gives an empty string.
    /// </summary>
    public string TrimmedSiteName { get { return SiteName.Trim(); } }

    private string m_Company;

    [DataMember]
    public string Company {
      get { return m_Company ?? string.Empty; }
      set {
        if (m_Company != value) {
          m_Company = value;
          RaisePropertyChanged("Company");
        }
      }
    }

    private string m_Licensee;

    [DataMember]
    public string Licensee {
      get { return m_Licensee ?? string.Empty; }
      set {
        if (m_Licensee != value) {
          m_Licensee = value;
          RaisePropertyChanged("Licensee");
        }
      }
    }

    private string m_LicenseKey;

    [DataMember]
    public string LicenseKey {
      get { return m_LicenseKey ?? string.Empty; }
      set {
        if (m_LicenseKey != value) {
          // The value is trimmed before it is stored, so " AB-12 " is kept as "AB-12". The guard
          // compares the untrimmed input, so assigning " AB-12 " again still stores the key and
          // raises a notification.
          m_LicenseKey = value.Trim();
          RaisePropertyChanged("LicenseKey");
        }
      }
    }

    private bool m_AssociateEldetor = true;

    [DataMember]
    public bool AssociateEldetor {
      get { return m_AssociateEldetor; }
      set {
        if (m_AssociateEldetor != value) {
          m_AssociateEldetor = value;
          RaisePropertyChanged("AssociateEldetor");
        }
      }
    }

    /// <summary>
    /// This is an auto-property and is persisted, but it raises no change notification.
    /// </summary>
    [DataMember]
    public Uri ExternalAlroraUri { get; set; }

    private bool m_EnableDistributedServices;

    [DataMember]
    public bool EnableDistributedServices {
      get { return m_EnableDistributedServices; }
      set {
        if (m_EnableDistributedServices != value) {
          m_EnableDistributedServices = value;
          RaisePropertyChanged("EnableDistributedServices");
        }
      }
    }

    private bool m_IsMasterInstance;

    [DataMember]
    public bool IsMasterInstance { 
      get {return m_IsMasterInstance; }
      set { 
        if (m_IsMasterInstance != value) {
          m_IsMasterInstance = value;
          RaisePropertyChanged("IsMasterInstance");
        }
      }
    }

    private bool m_IsRemoteInstance;

    [DataMember]
    public bool IsRemoteInstance {
      get { return m_IsRemoteInstance; }
      set {
        if (m_IsRemoteInstance != value) {
          m_IsRemoteInstance = value;
          RaisePropertyChanged("IsRemoteInstance");
        }
      }
    }

    private bool m_EnableHttpServices;

    [DataMember]
    public bool EnableHttpServices {
      get { return m_EnableHttpServices; }
      set {
        if (m_EnableHttpServices != value) {
          m_EnableHttpServices = value;
          RaisePropertyChanged("EnableHttpServices");
        }
      }
    }

    private int m_HttpPort;

    [DataMember]
    public int HttpPort {
      get { return m_HttpPort; }
      set {
        if (m_HttpPort != value) {
          m_HttpPort = value;
          RaisePropertyChanged("HttpPort");
        }
      }
    }

    private int m_HttpsPort = 7060;

    [DataMember]
    public int HttpsPort {
      get { return m_HttpsPort; }
      set {
        if (m_HttpsPort != value) {
          m_HttpsPort = value;
          RaisePropertyChanged("HttpsPort");
        }
      }
    }

    private string m_HttpsCertificateFriendlyName = "AlroraV14";

    [DataMember]
    public string HttpsCertificateFriendlyName {
      get { return m_HttpsCertificateFriendlyName; }
      set {
        if (m_HttpsCertificateFriendlyName != value) {
          m_HttpsCertificateFriendlyName = value;
          RaisePropertyChanged("HttpsCertificateFriendlyName");
        }
      }
    }

    private Guid m_HardwareId;

    public Guid HardwareId {
      // The key is generated lazily: the first read, while the field is still Guid.Empty, calls
      // GenerateHardwareKey and caches the result, and later reads return the cached value.
      // Because it is not a data member, the key is computed on each machine rather than loaded
      // from disk.
      get { return m_HardwareId  == Guid.Empty ? m_HardwareId = LicenseValidator.GenerateHardwareKey() : m_HardwareId; }
    }

    /// <summary>
    /// This is not a data member, so it only holds the target database type for the current run.
    /// </summary>
    public AlroraDatabaseType TargetDatabaseType { get; set; }

    private string m_MasterCertificateFriendlyName = "AlroraV14";
    
    [DataMember]
    public string MasterCertificateFriendlyName {
      get { return m_MasterCertificateFriendlyName; }
      set {
        if (m_MasterCertificateFriendlyName != value) {
          m_MasterCertificateFriendlyName = value;
          RaisePropertyChanged("MasterCertificateFriendlyName");
        }
      }
    }

    private bool m_InstallationSuccessful;

    /// <summary>
    /// The outcome is reported to listeners but is not part of the saved configuration.
    /// </summary>
    public bool InstallationSuccessful {
      get { return m_InstallationSuccessful; }
      set {
        if (m_InstallationSuccessful != value) {
          m_InstallationSuccessful = value;
          RaisePropertyChanged("InstallationSuccessful");
        }
      }
    }

    /// <summary>
    /// This is not persisted and raises no notification; it is a run-time option read while tasks
    /// execute.
    /// </summary>
    public bool ContinueOnTaskError { get; set; }

    private bool m_IsAdminMode;

    /// <summary>
    /// This mode is session state and sits outside the data contract, but its changes are still
    /// announced to listeners.
    /// </summary>
    public bool IsAdminMode {
      get { return m_IsAdminMode; }
      set {
        if (m_IsAdminMode != value) {
          m_IsAdminMode = value;
          RaisePropertyChanged("IsAdminMode");
        }
      }
    }
  }
}
