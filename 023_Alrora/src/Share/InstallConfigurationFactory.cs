using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.Share;

using Alrora.Share.Logger;

namespace Alrora.Share
{
    /// <summary>
    /// Factory for InstallConfiguration settings.
    /// </summary>
    public class InstallConfigurationFactory
    {
        /// <summary>
        /// Builds, reads and writes the install configuration and the elevated credential under a
        /// key in the 32-bit view of HKLM.
        /// </summary>
        private static readonly Alrora.Core.ILogger log = Alrora.Share.Logger.LogManager.GetLogger("InstallConfigurationFactory");

        #region Registry Settings

        /// <summary>
        /// Registry path to settings registry key
        /// </summary>
        private const string RegistrySettingsNode = @"SOFTWARE\Alrora";

        /// <summary>
        /// Registry value name for settings stored in the registry.
        /// </summary>
        private const string SettingsValueKey = "SettingsV14";
        /// <summary>
        /// Backward compatible value name that is read when the current settings value does not exist.
        /// </summary>
        private const string BackwardCompatibleSettingsValueKey = @"Settings";

        /// <summary>
        /// Registry value name for elevated credentials stored in the registry.
        /// </summary>
        private const string ElevatedCredentialValueKey = "ElevatedCredential";

        /// <summary>
        /// Registry path or name to use by InstallConfiguration operations. By default it is the well known path.
        /// </summary>
        public static string RegistryPath
        {
            get
            {
                // A blank or whitespace-only override falls back to the well known path.
                if (!String.IsNullOrWhiteSpace(overrideRegistryPath))
                    return overrideRegistryPath;

                return RegistrySettingsNode;
            } // get
            set { overrideRegistryPath = value; }
        } // RegistryPath

        private static string overrideRegistryPath;

        #endregion // Registry Settings

        /// <summary>
        /// Deletes the settings registry key and saves the current configuration again.
        /// </summary>
        public static void Delete()
        {
            // Settings are read before the key is deleted, so the same configuration is written
            // back into a fresh key with fresh access rules.
            var settings = GetConfiguration();
            {
                var regHostKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                // This always uses the 32-bit registry view, the same one regKey opens.
                regHostKey.DeleteSubKey(RegistryPath);
            }
            SaveConfiguration(settings);
        } // Delete

        /// <summary>
        /// Once set, the settings key is opened read-only and is no longer created. It is never
        /// reset during the process.
        /// </summary>
        private static bool createIfNotExist = false;

        /// <summary>
        /// Returns the settings registry key, created if it does not exist.
        /// </summary>
        private static Microsoft.Win32.RegistryKey regKey
        {
            get
            {
                var regHostKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                try
                {
                    // The first attempt opens the key for writing and creates it when it is
                    // missing.
                    return regHostKey.OpenSubKey(RegistryPath, !createIfNotExist) ?? regHostKey.CreateSubKey(RegistryPath);
                }
                catch
                {
                    // A failure, such as lacking write access, switches every later call to
                    // read-only access.
                    createIfNotExist = true;
                    return regHostKey.OpenSubKey(RegistryPath, false); // this will throw the correct exception is something else is wrong.
                }
            } // get
        } // regKey
        
        /// <summary>
        /// Returns if this is a new service install by seeing if we have a Configuration saved.
        /// </summary>
        /// <returns></returns>
        public static bool IsNewInstall()
        {
            try
            {
                // Any error reading the key counts as an existing install, so a failure never
                // triggers new-install handling.
                return String.IsNullOrEmpty(regKey.GetValue(SettingsValueKey) as string);
            } // try
            catch
            {
                return false;
            } // catch
        } // IsNewInstall

        /// <summary>
        /// Gets the configuration in the well known registry value name.
        /// Return a default configuration if the settings do not exist.
        /// Note: If the settings do not exist, this function will not save an empty configuration.
        /// </summary>
        /// <returns></returns>
        public static InstallConfiguration GetConfiguration()
        {
            bool exists;
            return GetConfiguration(out exists);
        } // GetConfiguration()

        /// <summary>
        /// Gets the configuration in the well known registry value name.
        /// Return a default configuration if the settings do not exist.
        /// Note: If the settings do not exist, this function will not save an empty configuration.
        /// </summary>
        /// <returns></returns>
        public static InstallConfiguration GetConfiguration(out bool exists)
        {
            exists = false;
            string setting;
            try
            {
                // A missing value is read as an empty string, and the original exception is
                // rethrown after logging.
                setting = (string)regKey.GetValue(SettingsValueKey, "");
            } // try
            catch (Exception ex)
            {
                log.ErrorFormat(5522, "Error getting value key. \nDetails:\n{1}", SettingsValueKey, ex.GetExceptionChain());
                throw;
            } // catch

            // The older value name is read only when the current one is empty. Nothing is deleted,
            // so an install that fails partway leaves the old value in place.
            if (String.IsNullOrWhiteSpace(setting))
            {
                try
                {
                    // Migrate the backward compatible settings
                    setting = (string)regKey.GetValue(BackwardCompatibleSettingsValueKey, "");
                    log.Info("Migrated from SettingsV* in install configuration.");
                    // Note: we purposely don't call DELETE settings here so we don't corrupt that registry in the case of an install error.
                }
                catch (Exception ex)
                {
                    log.ErrorFormat(5523, "Error getting value key. \nDetails:\n{1}", BackwardCompatibleSettingsValueKey, ex.GetExceptionChain());
                }
            }

            InstallConfiguration config = null;
            if (!String.IsNullOrEmpty(setting))
            {
                try
                {
                    // The stored value is encrypted serialized data. Any failure to decrypt or
                    // deserialize falls back to defaults, and exists stays false.
                    config = setting.SymmetricDecryptData().Deserialize<InstallConfiguration>();
                    exists = true;
                } // try
                catch (Exception ex)
                {
                    log.ErrorFormat(5239, "Unable to deserialize install configuration. \nDetails:\n{0}", ex.GetExceptionChain());
                }
            }

            if (config == null)
            {
                config = new InstallConfiguration();
            }

            // Every configuration returned has a non-empty server key. A newly generated key is
            // not saved here.
            if (config.ApplicationServerKey == Guid.Empty)
                config.ApplicationServerKey = Guid.NewGuid();

            return config;
        } // GetConfiguration

        #region Security

        /// <summary>
        /// Grants the given rights on the settings key to an account.
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="rights"></param>
        private static void ApplyAcl(string accountName, System.Security.AccessControl.RegistryRights rights)
        {
            try
            {
                // Rules are added only after the DACL is in canonical order. The descriptor is
                // then read again, because canonicalizing changes the order the new rule is
                // inserted against.
                var currentAcl = regKey.GetAccessControl();

                // Check the security descriptor DACL list is canonical and if not, it will get safe ordering.
                if (!currentAcl.AreAccessRulesCanonical)
                {
                    CanonicalizeDacl(currentAcl);
                    regKey.SetAccessControl(currentAcl);
                    currentAcl = regKey.GetAccessControl();
                }

                // The rule is inherited by subkeys and values. Allow rules are merged with
                // existing ones for the same account.
                currentAcl.AddAccessRule(new System.Security.AccessControl.RegistryAccessRule(accountName,
                    rights, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                regKey.SetAccessControl(currentAcl);
            }
            catch (Exception ex)
            {
                // On failure this tries to leave the key's DACL in canonical order, then rethrows
                // with the account and rights included.
                CanonicalizeDacl(regKey);
                throw new Exception(String.Format("Unable to add ACL to registry \nAccount: {0} \nRights: {1} \nDetails: {2}", accountName, rights, ex.GetExceptionChain()), ex);
            }
        } // ApplyAcl

        /// <summary>
        /// Converts the DACL of the registry key's security descriptor to canonical order. Errors are logged.
        /// </summary>
        /// <param name="key"></param>
        internal static void CanonicalizeDacl(Microsoft.Win32.RegistryKey key)
        {
            try
            {
                CanonicalizeDacl(key.GetAccessControl());
            }
            catch (Exception ex)
            {
                log.ErrorFormat(5593, "Unable to put the DACL of registry key {0} in canonical order. \nDetails:\n{1}", key, ex.GetExceptionChain());
            }
        } // CanonicalizeDacl

        /// <summary>
        /// Converts the DACL of the security object to canonical order.
        /// </summary>
        /// <param name="security"></param>
        internal static void CanonicalizeDacl(System.Security.AccessControl.NativeObjectSecurity security)
        {
            #region Check Parameters

            if (security == null)
                throw new ArgumentNullException("nativeSecurity");

            #endregion // Check Parameters
            // Already canonical DACLs are left untouched.
            if (security.AreAccessRulesCanonical)
                return;

            #region Convert DACL to canonical order

            // Only the access section is copied through SDDL, so the owner and audit settings are
            // not touched when it is written back.
            var securityDescriptor = new System.Security.AccessControl.RawSecurityDescriptor(security.GetSecurityDescriptorSddlForm(System.Security.AccessControl.AccessControlSections.Access));

            var deniedAceList = new List<System.Security.AccessControl.CommonAce>();
            var deniedObjectAceList = new List<System.Security.AccessControl.CommonAce>();
            var inheritedAceList = new List<System.Security.AccessControl.CommonAce>();
            var allowedAceList = new List<System.Security.AccessControl.CommonAce>();
            var allowedObjectAceList = new List<System.Security.AccessControl.CommonAce>();

            // Entries are bucketed by kind. Inherited entries go into one list regardless of their
            // type.
            foreach (var item in securityDescriptor.DiscretionaryAcl)
            {
                var ace = (System.Security.AccessControl.CommonAce)item;

                if ((ace.AceFlags & System.Security.AccessControl.AceFlags.Inherited) == System.Security.AccessControl.AceFlags.Inherited)
                    inheritedAceList.Add(ace);
                else
                {
                    switch (ace.AceType)
                    {
                        case System.Security.AccessControl.AceType.AccessAllowed:
                            allowedAceList.Add(ace);
                            break;
                        case System.Security.AccessControl.AceType.AccessDenied:
                            deniedAceList.Add(ace);
                            break;
                        case System.Security.AccessControl.AceType.AccessAllowedObject:
                            allowedObjectAceList.Add(ace);
                            break;
                        case System.Security.AccessControl.AceType.AccessDeniedObject:
                            deniedObjectAceList.Add(ace);
                            break;
                    } // switch
                } // else
            } // foreach

            int aceIndex = 0;
            var newAcl = new System.Security.AccessControl.RawAcl(securityDescriptor.DiscretionaryAcl.Revision, securityDescriptor.DiscretionaryAcl.Count);

            // Canonical order: explicit deny, object deny, explicit allow, object allow, then
            // inherited entries last. The original order is kept within each group.
            deniedAceList.ForEach(a => newAcl.InsertAce(aceIndex++, a));
            deniedObjectAceList.ForEach(a => newAcl.InsertAce(aceIndex++, a));
            allowedAceList.ForEach(a => newAcl.InsertAce(aceIndex++, a));
            allowedObjectAceList.ForEach(a => newAcl.InsertAce(aceIndex++, a));
            inheritedAceList.ForEach(a => newAcl.InsertAce(aceIndex++, a));
            
            // Entries of any other type go into no list and would be dropped, and this check flags
            // that in debug builds.
            System.Diagnostics.Debug.Assert(aceIndex == securityDescriptor.DiscretionaryAcl.Count, "DACL is not safe");
            securityDescriptor.DiscretionaryAcl = newAcl;
            #endregion // Convert DACL to canonical order

            #region Set new security descriptor
            // This writes into the security object only. The caller must call SetAccessControl to
            // apply it to the key.
            security.SetSecurityDescriptorSddlForm(securityDescriptor.GetSddlForm(System.Security.AccessControl.AccessControlSections.Access));
            #endregion // Set new security descriptor
        } // CanonicalizeDacl


        /// <summary>
        /// Saves the settings to the well known registry value name.
        /// </summary>
        /// <param name="configuration"></param>
        public static void SaveConfiguration(InstallConfiguration configuration)
        {
            // The service account gets full control of the key. The account name must resolve, or
            // ApplyAcl throws and nothing is saved.
            ApplyAcl(
                configuration.AlroraServiceAccount.FullAccountName, 
                System.Security.AccessControl.RegistryRights.ReadKey | 
                System.Security.AccessControl.RegistryRights.WriteKey | 
                System.Security.AccessControl.RegistryRights.CreateSubKey | 
                System.Security.AccessControl.RegistryRights.Delete |
                System.Security.AccessControl.RegistryRights.FullControl);

            // Grant read access to Everyone
            try
            {
                // Translating the well known all-users SID into a name lets this work on localized
                // systems. Failure is only logged, and the save still proceeds.
                System.Security.Principal.SecurityIdentifier everyoneSid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                var everyoneAccount = everyoneSid.Translate(typeof(System.Security.Principal.NTAccount)) as System.Security.Principal.NTAccount;
                if (everyoneAccount != null)
                {
                    ApplyAcl(everyoneAccount.ToString(), 
                        System.Security.AccessControl.RegistryRights.ExecuteKey);
                } // if
            } // try
            catch (Exception ex)
            {
                log.Error(5524, ex.GetExceptionChain());
            } // catch

            // Serialized and encrypted before storing. GetConfiguration reverses both steps.
            var encryptSettings = configuration.Serialize(false).SymmetricEncryptData();

            regKey.SetValue(SettingsValueKey, encryptSettings);
        } // SaveConfiguration

        /// <summary>
        /// Securely save elevated account credentials in registry
        /// </summary>
        /// <param name="ec"></param>
        public static void SaveElevatedCredential(ElevatedCredential ec)
        {

            // Stored as serialized data without the symmetric encryption applied to the settings.
            // The protection relies on the cipher text and entropy the caller supplies.
            regKey.SetValue(ElevatedCredentialValueKey, ec.Serialize(false));
        } // SaveElevatedCredential

        /// <summary>
        /// Get the secure elevated credential from registry
        /// </summary>
        /// <returns></returns>
        public static ElevatedCredential GetElevatedCredential()
        {

            // The value must exist. A missing value makes ToString fail on null.
            return regKey.GetValue(ElevatedCredentialValueKey).ToString().Deserialize<ElevatedCredential>();

        } // GetElevatedCredential

        #endregion // Security
    } // InstallConfigurationFactory

    [DataContract]
    public class ElevatedCredential
    {
        private byte[] _cipherText;
        private byte[] _entropy;

        [DataMember]
        public byte[] CipherText
        {
            get { return _cipherText; }
            set { _cipherText = value; }
        }

        [DataMember]
        public byte[] Entropy
        {
            get { return _entropy; }
            set { _entropy = value; }
        }
    }
}
