/*
 * Wizard tab for the security options step. Moving forward is allowed only once the database
 * account in the shared configuration is configured. GetNextTab then checks the private key file
 * chosen in AlroraSecurityOptionsUI and advances to the install tasks tab only if that check
 * passes. Errors are shown in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels {
    public class AlroraSecurityOptionsVM : TabVmBase {
        static readonly ILogger Logger = LogManager.GetLogger ("AlroraSecurityOptionsVM");

        AlroraSecurityOptionsUI m_DatabaseParams;

        public AlroraSecurityOptionsVM (TabVmBase baseVm) : base (baseVm) { }

        public override bool CanMoveNext {
            get { return Configuration.AlroraDatabaseAccount.IsConfigured; }
        }

        public override bool CanMovePrev {
            get { return true; }
        }

        public override string Title {
            get { return "Alrora Security Options"; }
        }

        public override Task<TabVmBase> GetNextTab () {
            return Task.Run<TabVmBase> (delegate {
                // VerifyKeyFile runs on the worker thread started by Task.Run, so its message box
                // is raised from that thread.
                if (VerifyKeyFile ()) {
                    Logger.Info ("Setting next tab to 'Install Tasks'.");
                    return new InstallTasksVM (this);
                }

                // Verification failed, so no next tab is produced, and the user has already seen
                // the error.
                return null;
            });
        }

        public override UserControl TabUI {
            get { return m_DatabaseParams ?? (m_DatabaseParams = new AlroraSecurityOptionsUI (this)); }
        }

        bool VerifyKeyFile () {
            try {
                // When a new key file is to be created, there is no existing file to check, so the
                // path is not inspected.
                if (BaseVm.CreateKeyFile)
                    return true;

                if (!File.Exists (BaseVm.KeyFile))
                    throw new Exception (string.Format ("File not found: {0}", BaseVm.KeyFile));

                var keyString = File.ReadAllText (BaseVm.KeyFile);

                // The file counts as valid only if its text parses as an RSA key in XML form.
                // FromXmlString throws otherwise, and the catch below handles it.
                using (var rsa = new RSACryptoServiceProvider ())
                    rsa.FromXmlString (keyString);


                return true;
            }
            catch (Exception ex) {
                MessageBox.Show (string.Format ("Key file validation failed: {0}", ex.GetExceptionChain ()), "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
        }
    }
}
