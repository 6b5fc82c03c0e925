/*
 * Window code-behind that binds to an InstallVM, creating one from an empty command line when none
 * is passed. It logs unhandled AppDomain exceptions and toggles admin mode with left
 * Ctrl+Shift+Alt+A. When the main window closes, it blanks and saves the install account password
 * unless password retention is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using ExtensionMethods = Alrora.Core.ExtensionMethods;

namespace InstallWizardControl
{
    /// <summary>
    /// Interaction logic for InstallWizardUI.xaml
    /// </summary>
    public partial class InstallWizardUI
    {
        private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("InstallWizardUI");
        private readonly InstallVM m_Vm;

        public InstallWizardUI()
        {
            InitializeComponent();
        }

        public InstallWizardUI(InstallVM vm)
            : this()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            m_Vm = vm ?? new InstallVM(null);
            DataContext = m_Vm;
            PreviewKeyDown += (o, e) =>
            {
                // Only the left-hand modifier keys count. Each key-down event while all four keys
                // are held flips the flag again.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.A))
                {
                    m_Vm.Configuration.IsAdminMode = !m_Vm.Configuration.IsAdminMode;
                }
            };

            // Without a main window, no closing handler is attached and the password is not
            // cleared.
            var window = Application.Current.MainWindow;
            if (window != null)
                window.Closing += (o, e) =>
                {
                    try
                    {
                        // Errors are swallowed so that saving can never block the window from
                        // closing.
                        if (!m_Vm.Configuration.RetainElevatedPassword)
                        {
                            m_Vm.Configuration.InstallAccount.Password = String.Empty;
                            InstallConfigurationFactory.SaveConfiguration(m_Vm.Configuration);
                        }
                    }
                    catch { }
                };
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.ErrorFormat(5555, "Unhandled Exception caught {0}", e.ExceptionObject);
        }
    }
}
